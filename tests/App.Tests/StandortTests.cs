/*
 * Tests the location tab's multi-scanner on a headless device with a fixed position, a matching
 * placemark and the location permission. Each test counts the drum's rows in the service's mobile
 * location-message table first, scans Code 128 frames, and compares the counts afterwards. It also
 * checks the resulting address in the main data. Error texts are compared through the app's
 * localization resources, so the assertions hold in any UI language. The cases are an online scan
 * with duplicate and invalid drums, refused permission, and offline scans synced later.
 */
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using de.brasavik.qualanor.aldaria.mobile.Views;
using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Devices.Sensors;
using ZXing;
using ZXing.Common;
using ZXing.Net.Maui.Controls;

namespace App.Tests;

/// <summary>Job "report drums' location": from the location tab scan drums at the device's position.</summary>
[Collection("service")]
public class StandortTests(ServiceFixture service)
{
    const string Benutzer = "spulen@aldaria.example";
    /// <summary>
    /// Looks up the same localized text the app shows, so the test does not depend on the UI
    /// language.
    /// </summary>
    static string T(string key) => LocalizationResourceManager.GetString(key);

    /// <summary>A phone in Köln (Domkloster 4) with the location permission granted.</summary>
    static HeadlessDevice Phone()
    {
        var device = new HeadlessDevice { Location = new Location(50.9413, 6.9583) };
        // The placemark gives the address the app shows and sends for the device's coordinates.
        device.Placemarks.Add(new Placemark { Thoroughfare = "Domkloster", SubThoroughfare = "4", PostalCode = "50667", Locality = "Köln", CountryCode = "DE", CountryName = "Deutschland", Location = device.Location });
        device.Permissions["LocationWhenInUse"] = PermissionStatus.Granted;
        return device;
    }

    /// <summary>Opens the location tab and from there the scanner.</summary>
    static async Task<SpuleMultiScannenStandortPage> OpenScannerAsync(AppSession s)
    {
        // Navigates by absolute route to the location tab, whose scan command opens the scanner.
        var tab = (await s.Host.GoToAsync("//StandortPage"))!;
        await ((StandortPageViewModel)tab.BindingContext).ScanCommand.ExecuteAsync(null);
        return Assert.IsType<SpuleMultiScannenStandortPage>(s.Host.CurrentPage);
    }

    /// <summary>Holds a Code 128 barcode of the drum number in front of the camera and waits for the scan.</summary>
    static async Task ScanAsync(SpuleMultiScannenStandortPage page, string spulennummer)
    {
        var pixels = new BarcodeWriterPixelData { Format = BarcodeFormat.CODE_128, Options = new EncodingOptions { Width = 400, Height = 120, Margin = 20 } }.Write(spulennummer);
        var kamera = page.FindByName<CameraBarcodeReaderView>("ScannerView");
        // NotEmpty rather than Single: the frame only has to yield some detection.
        Assert.NotEmpty(kamera.HandleFrame(pixels.Pixels, pixels.Width, pixels.Height));
        await ((SpuleMultiScannenStandortPageViewModel)page.BindingContext).ScanCommand.ExecutionTask!;
        // The page detects again once the scan is handled.
        for (var i = 0; !kamera.IsDetecting && i < 500; i++) await Task.Delay(10);
    }

    /// <summary>
    /// COUNT(*) yields one row, whose value SQLite returns as a 64-bit integer, hence the cast to
    /// long.
    /// </summary>
    long Messages(string spulennummer) => (long)service.Query("mobile", "SELECT COUNT(*) FROM aldaRia_SpuleStandortMessage WHERE Spulennummer = @p0", spulennummer)[0]!;

    [Fact]
    public async Task Scanned_drums_get_the_devices_address_and_coordinates_in_the_main_database()
    {
        string[] spulen = ["100000011", "100000012"];
        // The counts are taken before login, so rows left by earlier tests on the same drums do
        // not matter.
        var vorher = spulen.Select(Messages).ToList();
        using var s = await AppSession.LoggedInAsync(Benutzer, Phone());
        var page = await OpenScannerAsync(s);
        var vm = (SpuleMultiScannenStandortPageViewModel)page.BindingContext;
        Assert.Equal("Domkloster 4, 50667 Köln", vm.Standort);
        // The finish button stays hidden until at least one drum has been scanned.
        Assert.False(vm.ShowFertig);

        foreach (var spule in spulen) await ScanAsync(page, spule);
        // Scanning the first drum again must show the already-scanned error and must not add a
        // message.
        await ScanAsync(page, spulen[0]);

        Assert.Equal(T("SpuleMultiScannen_Error_SpulebreitserfasstStandort"), vm.ErrorMessage);
        // This number is not a valid drum, so only the two drums are counted.
        await ScanAsync(page, "300000001");
        Assert.Equal(T("SpuleMultiScannen_Error_KeineGueltigeSpuleText"), vm.ErrorMessage);
        Assert.Equal(2, vm.AnzahlSpulen);
        Assert.True(vm.ShowFertig);
        for (var i = 0; i < spulen.Length; i++)
        {
            // Each drum gets exactly one new message, even though the first one was scanned twice.
            Assert.Equal(vorher[i] + 1, Messages(spulen[i]));
            // Joins the address fields and coordinates of each location row of the drum. Rows are
            // ordered by Datum descending, so FirstOrDefault takes the newest.
            var standort = service.Query("dbo", "SELECT a.Strasse || ' ' || a.Hausnummer || ', ' || a.PLZ || ' ' || a.Ort || ', ' || a.Land_ID || ', ' || a.Breitengrad || ', ' || a.Laengengrad FROM SpulenlieferungStandort s JOIN Adresse a ON a.ID = s.Adresse_ID WHERE s.Spulennummer = @p0 ORDER BY s.Datum DESC", spulen[i]);
            Assert.Equal("Domkloster 4, 50667 Köln, DE, 50.9413, 6.9583", standort.FirstOrDefault());
        }

        await vm.FertigCommand.ExecuteAsync(null);
        Assert.IsType<StandortPage>(s.Host.CurrentPage);
    }

    [Fact]
    public async Task Without_location_permission_nothing_is_sent_and_after_two_refusals_the_settings_are_offered()
    {
        const string spule = "100005013";
        var vorher = Messages(spule);
        var device = Phone();
        using var s = await AppSession.LoggedInAsync(Benutzer, device);
        var page = await OpenScannerAsync(s);
        var vm = (SpuleMultiScannenStandortPageViewModel)page.BindingContext;

        // The user withdraws the permission and refuses it when asked again.
        device.Permissions["LocationWhenInUse"] = device.PermissionAnswers["LocationWhenInUse"] = PermissionStatus.Denied;
        // Two refusals only show the error text on the page. No dialog appears yet.
        for (var i = 0; i < 2; i++) await ScanAsync(page, spule);
        Assert.Contains(T("Standort_Error_StandortermittlungKeineBerechtigung"), HeadlessHost.Texts(page));
        Assert.Empty(s.Host.Alerts);

        // The queued answer accepts the next dialog.
        device.AlertAnswers.Enqueue(true);
        // The third refused scan brings up the settings dialog. Accepting it opens the device
        // settings once.
        await ScanAsync(page, spule);
        var hinweis = Assert.Single(s.Host.Alerts);
        Assert.Equal((T("Dialog_StandortBerechtigung_Titel"), T("Dialog_ZuDenEinstellungen")), (hinweis.Title, hinweis.Accept));
        Assert.Equal(1, device.SettingsShown);
        // No drum is counted and no message is sent while the permission is missing.
        Assert.Equal(0, vm.AnzahlSpulen);
        Assert.Equal(vorher, Messages(spule));
    }

    [Fact]
    public async Task Offline_the_messages_wait_and_go_with_the_next_sync()
    {
        string[] spulen = ["100000011", "100005013"];
        var vorher = spulen.Select(Messages).ToList();
        var device = Phone();
        using var s = await AppSession.LoggedInAsync(Benutzer, device);
        var page = await OpenScannerAsync(s);
        var vm = (SpuleMultiScannenStandortPageViewModel)page.BindingContext;

        device.Online = false;
        // Offline, the scans are still counted on the page, but no message reaches the service.
        foreach (var spule in spulen) await ScanAsync(page, spule);
        Assert.Equal(2, vm.AnzahlSpulen);
        Assert.Equal(vorher, spulen.Select(Messages));

        device.Online = true;
        // The settings page's offline sync pushes the waiting messages. Each drum then gains
        // exactly one message.
        await s.Host.Services.GetRequiredService<EinstellungenPageViewModel>().OfflineSyncCommand.ExecuteAsync(null);
        Assert.Equal(vorher.Select(x => x + 1), spulen.Select(Messages));
    }
}
