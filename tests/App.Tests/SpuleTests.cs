/*
 * Drives the drum lookup and consumption booking through the app's view models on a headless host,
 * against the shared running service. Each test logs in a fresh session, navigates with the helper
 * chain ManuellAsync, InfoAsync and VerbrauchAsync, sets view-model properties, and executes
 * commands. It then reads the realized page's texts or the service database. Journal reads the
 * booked quantities for a drum from the service's dbo schema. The flows covered are input
 * validation, signing failure and recovery, culture-independent signatures, offline booking with
 * later sync, and pickup of messages left in the old local store at login.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.Input;
using de.brasavik.qualanor.aldaria.mobile;
using de.brasavik.qualanor.aldaria.mobile.Models;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using de.brasavik.qualanor.aldaria.mobile.Views;
using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using qualanor.aldariaMaui.Services;
using ZXing.Net.Maui.Controls;

namespace App.Tests;

/// <summary>
/// Jobs "look a drum up" (by number and by barcode) and "book consumption" on the drum tab, as spulen@ (Spulenstammdaten
/// for customer 100001) with the demo drums 100000011 (500 m delivered, 320 m left) and
/// 100005013 (1000 m, 650 m left, no project).
/// </summary>
[Collection("service")]
public class SpuleTests(ServiceFixture service)
{
    [Fact]
    public async Task Drum_number_shows_its_delivery_and_an_unknown_number_the_error()
    {
        using var s = await AppSession.LoggedInAsync("spulen@aldaria.example");
        var manuell = await ManuellAsync(s);

        // An unknown number must leave the user on the manual entry page, now showing the
        // not-found text.
        manuell.Spulennummer = "999999999";
        await manuell.UebernehmenCommand.ExecuteAsync(null);
        var page = Assert.IsType<SpuleManuellPage>(s.Host.Realize());
        Assert.Contains("Zu dieser Spulennummer wurde keine Spule gefunden.", HeadlessHost.Texts(page));

        manuell.Spulennummer = "100000011";
        await manuell.UebernehmenCommand.ExecuteAsync(null);
        var texts = HeadlessHost.Texts(await InfoAsync(s)).ToList();
        // Superset allows further texts on the page. Only the listed delivery data and the booking
        // button must appear.
        Assert.Superset(new HashSet<string> { "100000011", "Holztrommel", "NYY-J 4x150", "500 m", "320 m", "Verbrauch buchen" }, texts.ToHashSet());
    }

    [Fact]
    public async Task Scanned_barcode_shows_the_drums_delivery()
    {
        using var s = await AppSession.LoggedInAsync("spulen@aldaria.example");
        // The scan command navigates to the scanner page, which is realized next so its camera
        // view can be fed a frame.
        await (await ManuellAsync(s)).ScannenCommand.ExecuteAsync(null);
        var page = Assert.IsType<SpuleScannenPage>(s.Host.Realize());
        var scanner = (SpuleScannenPageViewModel)page.BindingContext;

        // Renders a Code 128 image of the drum number. Feeding its raw pixels to the camera view
        // stands in for a camera frame.
        var pixels = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.CODE_128, Options = new() { Width = 300, Height = 100, Margin = 10 } }.Write("100005013");
        // Exactly one barcode must be decoded from the frame.
        Assert.Single(page.FindByName<CameraBarcodeReaderView>("ScannerView").HandleFrame(pixels.Pixels, pixels.Width, pixels.Height));
        // The frame starts the scan command. Awaiting its running task makes the following
        // navigation to the info page complete first.
        await scanner.ScanCommand.ExecutionTask!;

        var texts = HeadlessHost.Texts(await InfoAsync(s)).ToList();
        Assert.Superset(new HashSet<string> { "100005013", "Stahltrommel", "NA2XS2Y 1x240", "1000 m", "650 m" }, texts.ToHashSet());
    }

    [Fact]
    public async Task Consumption_is_checked_signed_stored_and_pushed()
    {
        using var s = await AppSession.LoggedInAsync("spulen@aldaria.example");
        var verbrauch = await VerbrauchAsync(s, "100000011");

        // Drum 100000011 has 320 m left. "viel" fails the number check, and "321" exceeds the
        // remaining length by 1 m. Each error text must show on the booking page, which stays
        // current.
        foreach (var (eingabe, fehler) in new[] { ("viel", "gültige Zahl"), ("321", "größer als die Restlänge") })
        {
            verbrauch.Verbrauch = eingabe;
            await verbrauch.BuchenCommand.ExecuteAsync(null);
            Assert.Contains(HeadlessHost.Texts(Assert.IsType<SpuleninfoVerbrauchPage>(s.Host.Realize())), t => t.Contains(fehler));
        }
        // Neither invalid input reaches the service.
        Assert.Empty(Journal("100000011"));

        // A booking that cannot be signed leaves the page ready for the next one.
        var privateKey = s.Host.Device.SecureStorage["privateKey"];
        // Without the stored private key, signing fails. The test expects an ArgumentNullException
        // to come out of the command, with nothing sent.
        s.Host.Device.SecureStorage.Remove("privateKey");
        verbrauch.Verbrauch = "20";
        await Assert.ThrowsAnyAsync<ArgumentNullException>(() => verbrauch.BuchenCommand.ExecuteAsync(null));
        // The key is put back, and the same view model is used again to book 20 m.
        s.Host.Device.SecureStorage["privateKey"] = privateKey;

        await verbrauch.BuchenCommand.ExecuteAsync(null);
        Assert.IsType<SpuleninfoPage>(s.Host.Realize());
        // Exactly one entry, 20, must exist. The refused and failed attempts added nothing.
        Assert.Equal([20m], Journal("100000011"));
        // The service also keeps the signed message itself, with its signature, in the mobile
        // schema.
        Assert.NotEmpty(service.Query("mobile", "SELECT SigningKey FROM aldaRia_MaterialverbrauchMessage WHERE Spulennummer = @p0", "100000011"));

        // The signed text does not depend on the device's calendar or separators.
        var message = new MaterialverbrauchMessage(Guid.NewGuid()) { Spulennummer = "100000011", Bewegungsnummer = "1", Datum = DateTimeOffset.Now, Verbrauch = 1 };
        // The reference signature is computed under the current culture.
        var signatur = await SystemTextJsonSigningKeyHelper.GetSignatureAsync(message);
        var culture = CultureInfo.CurrentCulture;
        // th-TH uses a different default calendar and different formats. An equal signature shows
        // that the signed text is built independently of the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("th-TH");
        try { Assert.Equal(signatur, await SystemTextJsonSigningKeyHelper.GetSignatureAsync(message)); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public async Task Consumption_booked_offline_goes_with_the_next_sync()
    {
        using var s = await AppSession.LoggedInAsync("spulen@aldaria.example");
        var verbrauch = await VerbrauchAsync(s, "100005013");

        // Offline, booking must raise the "Keine Internetverbindung" alert, and nothing reaches
        // the service journal.
        s.Host.Device.Online = false;
        verbrauch.Verbrauch = "30";
        await verbrauch.BuchenCommand.ExecuteAsync(null);
        Assert.Contains(s.Host.Alerts, a => a.Title == "Keine Internetverbindung");
        Assert.Empty(Journal("100005013"));

        s.Host.Device.Online = true;
        var context = s.Host.Services.GetRequiredService<AppDbContext>();
        // Back online, an explicit sync pushes the stored 30 m booking.
        await context.SynchronizeAsync();
        Assert.Equal([30m], Journal("100005013"));

        // A message the service refuses leaves the sync to be run again at the next login.
        var globalData = s.Host.Services.GetRequiredService<GlobalData>();
        // Clearing LastSyncedVersion and checking it is still null afterwards shows whether this
        // sync completed.
        globalData.LastSyncedVersion = null;
        // The message is added straight to the local store, bypassing the booking page. Its
        // signature is not produced by the signing helper.
        context.MaterialverbrauchMessage.Add(new MaterialverbrauchMessage(Guid.NewGuid()) { User_SID = Guid.Parse("00000000-0000-4000-8000-000000000002"), Spulennummer = "100005013", Bewegungsnummer = "1", Datum = DateTimeOffset.Now, Verbrauch = 1, SigningKey = Convert.ToBase64String(new byte[128]) });
        await context.SaveChangesAsync();
        await context.SynchronizeAsync();
        // Still null: the refused message kept this sync from being recorded as done.
        Assert.Null(globalData.LastSyncedVersion);
    }

    [Fact]
    public async Task Consumption_left_unsent_by_the_previous_app_version_goes_with_the_next_login()
    {
        using var s = await AppSession.LoggedInAsync("spulen@aldaria.example");
        // The round trip through Unix seconds cuts the date to whole seconds with offset zero.
        var message = new MaterialverbrauchMessage(Guid.NewGuid()) { User_SID = Guid.Parse("00000000-0000-4000-8000-000000000002"), Spulennummer = "100000012", Bewegungsnummer = "1", Datum = DateTimeOffset.FromUnixTimeSeconds(DateTimeOffset.UtcNow.ToUnixTimeSeconds()), Verbrauch = 40 };
        // Signed with SigningKeyHelper, which returns bytes, unlike the System.Text.Json helper
        // used above.
        message.SigningKey = Convert.ToBase64String((await SigningKeyHelper.GetSignatureAsync(message))!);
        using (var old = new OldDbContext())
        {
            old.Database.EnsureCreated();
            // The entity starts with Id and empty strings. SetValues then copies every property of
            // the same name from the new-format message, overwriting those strings.
            old.Add(new OldMaterialverbrauchMessage { Id = message.Id, Spulennummer = "", Bewegungsnummer = "" }).CurrentValues.SetValues(message);
            old.SaveChanges();
        }

        // The phone starts again with the old message file in its data folder and the user logs in.
        var login = (LoginPageViewModel)HeadlessHost.Start(MauiProgram.CreateMauiApp, s.DataDirectory, s.Host.Device).CurrentPage!.BindingContext;
        (login.EMail, login.Passwort) = ("spulen@aldaria.example", ServiceFixture.Password);
        await login.LoginCommand.ExecuteAsync(null);
        // The old message reaches the service during this login.
        Assert.Equal([40m], Journal("100000012"));
        // Once the login has run, syncstore.db must no longer be in the data directory.
        Assert.False(File.Exists(Path.Combine(s.DataDirectory, "syncstore.db")));
    }

    /// <summary>
    /// Returns the consumption quantities booked for the drum, converted to decimal, in the order
    /// SQLite returns them.
    /// </summary>
    List<decimal> Journal(string spulennummer)
        => service.Query("dbo", "SELECT Verbrauch FROM MaterialverbrauchJournal WHERE Spulennummer = @p0", spulennummer).Select(Convert.ToDecimal).ToList();

    /// <summary>The drum tab; waits out the entry's focus, which the page sets 500 ms after appearing through Shell.Current.</summary>
    internal static async Task<SpuleManuellPageViewModel> ManuellAsync(AppSession s)
    {
        var page = Assert.IsType<SpuleManuellPage>(await s.Host.GoToAsync("///SpuleManuellPage"));
        // A 600 ms wait outlasts the page's 500 ms focus delay before the view model is used.
        await Task.Delay(600);
        return (SpuleManuellPageViewModel)page.BindingContext;
    }

    /// <summary>The info page shown, once it has read the drum.</summary>
    internal static async Task<SpuleninfoPage> InfoAsync(AppSession s)
    {
        var page = Assert.IsType<SpuleninfoPage>(s.Host.Realize());
        // If the appearing command never started, ExecutionTask is null and the page is returned
        // at once.
        await (((SpuleninfoPageViewModel)page.BindingContext).AppearingCommand.ExecutionTask ?? Task.CompletedTask);
        return page;
    }

    /// <summary>
    /// Opens the booking page for a drum by the full user path: manual entry, info page, then
    /// "Verbrauch buchen". It waits for the booking page's appearing command before returning its
    /// view model.
    /// </summary>
    internal static async Task<SpuleninfoVerbrauchPageViewModel> VerbrauchAsync(AppSession s, string spulennummer)
    {
        var manuell = await ManuellAsync(s);
        manuell.Spulennummer = spulennummer;
        await manuell.UebernehmenCommand.ExecuteAsync(null);
        await ((SpuleninfoPageViewModel)(await InfoAsync(s)).BindingContext).VerbrauchbuchenCommand.ExecuteAsync(null);
        var verbrauch = (SpuleninfoVerbrauchPageViewModel)Assert.IsType<SpuleninfoVerbrauchPage>(s.Host.Realize()).BindingContext;
        await (verbrauch.AppearingCommand.ExecutionTask ?? Task.CompletedTask);
        return verbrauch;
    }
}
