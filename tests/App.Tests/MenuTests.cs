/*
 * Tests the overview tiles and the flyout menu of a logged-in app, plus the forced update of an
 * outdated one. OpenAsync is the shared helper, also used by other test classes, that opens a menu
 * entry by its displayed title. Because titles follow the chosen language, the settings test
 * switches back to German after each English step so later lookups still match. Rows a test
 * inserts at the service are removed in a finally block so other tests sharing the service do not
 * see them.
 */
using de.brasavik.qualanor.aldaria.mobile;
using de.brasavik.qualanor.aldaria.mobile.Models;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using de.brasavik.qualanor.aldaria.mobile.Views;
using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Maui.ListView;

namespace App.Tests;

/// <summary>Jobs of the overview and the menu: tiles, settings, imprint, privacy, and the update page of an old app.</summary>
[Collection("service")]
public class MenuTests(ServiceFixture service)
{
    /// <summary>Opens the menu entry with the given (German) title, as a tap in the flyout does.</summary>
    public static async Task<Page> OpenAsync(AppSession session, string title)
    {
        // First throws if no shell item has the title; the leading "//" makes the route absolute,
        // so the shell switches to that item rather than pushing a page.
        var item = ((Shell)session.Host.Window.Page!).Items.First(x => x.Title == title);
        return (await session.Host.GoToAsync("//" + item.Route))!;
    }

    [Fact]
    public async Task Overview_settings_imprint_and_privacy()
    {
        using var session = await AppSession.LoggedInAsync("demo@aldaria.example");
        var host = session.Host;

        // A tile opens its section.
        var uebersicht = Assert.IsType<UebersichtPage>(host.CurrentPage);
        var tiles = ((UebersichtPageViewModel)uebersicht.BindingContext).Items;
        // Five tiles is the normal state; the offline test below shows a notice tile at index 0
        // while data wait to be sent.
        Assert.Equal(5, tiles.Count);
        var list = uebersicht.GetVisualTreeDescendants().OfType<SfListView>().Single();
        list.Tap(tiles.First(x => x.Route == "ProjektePage"));
        // Tap only starts the tap command; awaiting its ExecutionTask waits until navigation has
        // finished, and Realize then returns the page actually shown.
        await ((CommunityToolkit.Mvvm.Input.IAsyncRelayCommand)list.TapCommand!).ExecutionTask!;
        Assert.IsType<ProjektePage>(host.Realize());

        // Settings: English at once, and back.
        var einstellungen = await OpenAsync(session, "Einstellungen");
        var vm = (EinstellungenPageViewModel)einstellungen.BindingContext;
        // Selecting a language takes effect at once, with no save step: the page title and the
        // shell's item titles change immediately.
        vm.SpracheSelected = vm.SprachenListe.Single(x => x.Code == "en");
        Assert.Equal("Settings", einstellungen.Title);
        Assert.Contains("Book material consumption", ((Shell)host.Window.Page!).Items.Select(x => x.Title));
        var picker = einstellungen.GetVisualTreeDescendants().OfType<Picker>().Single();
        // The picker lists the language names in the current language, here English.
        Assert.Equal(["German", "English"], picker.Items);
        Assert.Same(vm.SpracheSelected, picker.SelectedItem);
        vm.SpracheSelected = vm.SprachenListe.Single(x => x.Code == "de");
        Assert.Contains("Offline-Daten synchronisieren", HeadlessHost.Texts(einstellungen));

        // The offline sync fetches what the service has new.
        service.Query("mobile", "INSERT INTO aldaRia_Artikel (Id, QUALANORType, Typ, Durchmesser, Deleted) VALUES ('artikel-QK0900', 'QK0900', 'Testtrommel', 900, 0)");
        // The try/finally removes the inserted article even when the sync throws.
        try
        {
            await vm.OfflineSyncCommand.ExecuteAsync(null);
        }
        finally
        {
            service.Query("mobile", "DELETE FROM aldaRia_Artikel WHERE Id = 'artikel-QK0900'");
        }
        using (var scope = host.Services.CreateScope())
            Assert.Contains(scope.ServiceProvider.GetRequiredService<AppDbContext>().Artikel.ToList(), x => x.Id == "artikel-QK0900");

        // Camera: after two refusals the system asks no more, the switch offers the settings.
        host.Device.PermissionAnswers["Camera"] = PermissionStatus.Denied;
        // One true answer is queued for the alert that offers the system settings.
        host.Device.AlertAnswers.Enqueue(true);
        // With the camera denied, the system is asked on the first two attempts only; the third
        // shows the alert, which opens the settings once, and the switch stays off.
        for (var i = 0; i < 3; i++)
            await vm.KameraSwitchCommand.ExecuteAsync(true);
        Assert.Equal(2, host.Device.PermissionRequests.Count(x => x == "Camera"));
        Assert.Equal(1, host.Device.SettingsShown);
        Assert.False(vm.Kamera);

        // Imprint, and the privacy link of the current language.
        var impressum = await OpenAsync(session, "Impressum");
        Assert.Contains("Impressum", HeadlessHost.Texts(impressum));
        Assert.Contains(HeadlessHost.Texts(impressum), x => x.StartsWith("renviZo ist die App"));
        var shell = (AppShellViewModel)host.Window.Page!.BindingContext;
        await shell.OpenDatenschutzCommand.ExecuteAsync(null);
        vm.SpracheSelected = vm.SprachenListe.Single(x => x.Code == "en");
        await shell.OpenDatenschutzCommand.ExecuteAsync(null);
        vm.SpracheSelected = vm.SprachenListe.Single(x => x.Code == "de");
        // The privacy link follows the language at the time of the call, so the two opened URIs
        // differ and appear in call order.
        Assert.Equal(["https://www.qualanor.de/datenschutz", "https://www.qualanor.de/en/privacy"], host.OpenedUris.Select(x => x.ToString()));
    }

    [Fact]
    public async Task Data_stored_offline_is_sent_by_the_overviews_tile()
    {
        using var session = await AppSession.LoggedInAsync("demo@aldaria.example");
        var host = session.Host;
        // A random suffix makes the note unique, so the final query finds only this test's release
        // even if earlier runs left rows behind.
        var bemerkung = "Kachel " + Guid.NewGuid().ToString("N")[..8];
        var verbrauch = await SpuleTests.VerbrauchAsync(session, "100005014");
        // The consumption of 7 is booked while offline, so it is only stored on the device.
        host.Device.Online = false;
        verbrauch.Verbrauch = "7";
        await verbrauch.BuchenCommand.ExecuteAsync(null);
        host.Device.Online = true;
        await FreimeldungTests.NummerAsync(session, "100005013");
        var abschliessen = await FreimeldungTests.BisAbschliessenAsync(session, bemerkung, standort: false);
        // Going offline just before saving leaves the completed release stored on the device as
        // well.
        host.Device.Online = false;
        await abschliessen.SpeichernCommand.ExecuteAsync(null);

        var uebersicht = Assert.IsType<UebersichtPage>(host.CurrentPage);
        var vm = (UebersichtPageViewModel)uebersicht.BindingContext;
        Assert.Equal("Es gibt Freimeldungen und Materialverbräuche, die noch nicht übermittelt wurden. Tippen Sie hier, um sie zu übertragen.", vm.Items[0].Text);
        var list = uebersicht.GetVisualTreeDescendants().OfType<SfListView>().Single();
        list.Tap(vm.Items[0]);
        await ((CommunityToolkit.Mvvm.Input.IAsyncRelayCommand)list.TapCommand!).ExecutionTask!;
        // Tapped while offline, the notice tile only alerts that a connection is needed and sends
        // nothing.
        Assert.Equal("Zum Übertragen der Daten ist eine Internetverbindung erforderlich.", host.Alerts.Last().Message);

        host.Device.Online = true;
        list.Tap(vm.Items[0]);
        await ((CommunityToolkit.Mvvm.Input.IAsyncRelayCommand)list.TapCommand!).ExecutionTask!;
        Assert.Equal("Daten übertragen", host.Alerts.Last().Title);
        // After a successful send the notice tile is gone and the normal five tiles remain.
        Assert.Equal(5, vm.Items.Count);
        // The list must be exactly one row of 7 for this drum; values are converted with
        // Convert.ToDecimal because Query yields untyped objects.
        Assert.Equal([7m], service.Query("dbo", "SELECT Verbrauch FROM MaterialverbrauchJournal WHERE Spulennummer = @p0", "100005014").Select(Convert.ToDecimal));
        Assert.Single(service.Query("ralranor", "SELECT ID FROM FreimeldungAbholdaten WHERE Bemerkung = @p0", bemerkung));
    }

    [Fact]
    public async Task An_app_older_than_the_minimum_version_shows_the_update_page()
    {
        using var session = new AppSession(new HeadlessDevice { AppVersion = new Version(0, 9) });
        // The version check runs after start, so the page is polled up to 100 times at 50 ms,
        // about five seconds, before the type assertion.
        for (var i = 0; i < 100 && session.Host.CurrentPage is not UpdatePage; i++)
            await Task.Delay(50);
        var page = Assert.IsType<UpdatePage>(session.Host.CurrentPage);
        Assert.True(de.brasavik.qualanor.aldaria.mobile.App.LockUpdatePage);
        var vm = (UpdatePageViewModel)page.BindingContext;
        // AppearingCommand may not have started yet; a null ExecutionTask is then treated as
        // already completed.
        await (vm.AppearingCommand.ExecutionTask ?? Task.CompletedTask);
        Assert.Equal(["Neue Version verfügbar", "Bitte installieren Sie die neueste Version von aldaRia, um die App weiter zu nutzen.", "App aktualisieren"], HeadlessHost.Texts(page));

        await vm.OpenStoreCommand.ExecuteAsync(null);
        // Exactly one URI may be opened, and it must point at the app's store listing.
        Assert.StartsWith("https://play.google.com/store/apps/details?id=", Assert.Single(session.Host.OpenedUris).ToString());
    }
}
