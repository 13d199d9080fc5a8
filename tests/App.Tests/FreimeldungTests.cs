/*
 * Drives the headless app through the Freimeldung wizard as a user would, then checks what reached
 * the service's databases. Each test logs in through AppSession and captures drums by scanning
 * generated Code 128 images, typing numbers or picking plastic drum types. The helpers then walk
 * the steps: each one navigates or runs a page command and takes the new page's view model through
 * Vm, which waits for that page's Appearing command so its data is loaded before the test reads
 * it. Assertions query the service fixture by the random remark each test writes into its
 * Freimeldung, which tells one test's rows apart from another's.
 */
using CommunityToolkit.Mvvm.Input;
using de.brasavik.qualanor.aldaria.mobile.Services.LanguageService;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Devices.Sensors;
using ZXing.Net.Maui.Controls;

namespace App.Tests;

/// <summary>Jobs of the Freimeldung wizard: capture the drums, walk the steps, complete online and offline.</summary>
[Collection("service")]
public class FreimeldungTests(ServiceFixture service)
{
    /// <summary>The shown page's view model, once its Appearing command has finished.</summary>
    static async Task<T> Vm<T>(AppSession s)
    {
        var vm = s.Host.CurrentPage!.BindingContext;
        // Reflection is used because each view model declares its own AppearingCommand. When that
        // command is an async relay command that has started, its task is awaited so data loaded
        // on appearing is in place. A page without the property, or whose command has not run, is
        // returned without waiting.
        if (vm.GetType().GetProperty("AppearingCommand")?.GetValue(vm) is IAsyncRelayCommand { ExecutionTask: { } task }) await task;
        // Fails the test if the shown page has another view model; this is how every helper checks
        // where navigation landed.
        return Assert.IsType<T>(vm);
    }

    static async Task<FreimeldungErfassenPageViewModel> ErfassenAsync(AppSession s)
    {
        // The triple-slash absolute route makes the wizard's first page the shown page from
        // anywhere in the app, so every helper starts from there.
        await s.Host.GoToAsync("///FreimeldungErfassenPage");
        return await Vm<FreimeldungErfassenPageViewModel>(s);
    }

    static async Task<SpuleMultiAuswahlPageViewModel> AuswahlAsync(AppSession s)
    {
        await (await ErfassenAsync(s)).ManuelleEingabeCommand.ExecuteAsync(null);
        return await Vm<SpuleMultiAuswahlPageViewModel>(s);
    }

    internal static async Task NummerAsync(AppSession s, string nummer)
    {
        // Each call goes through the first page, the drum selection and the numeric entry page,
        // and the drums add to those already captured rather than replacing them.
        await (await AuswahlAsync(s)).NumerischCommand.ExecuteAsync(null);
        var manuell = await Vm<SpuleMultiManuellPageViewModel>(s);
        manuell.Spulennummer = nummer;
        await manuell.UebernehmenCommand.ExecuteAsync(null);
        Assert.Equal("", manuell.ErrorMessage);
    }

    /// <summary>Opens the scanner from the first step and hands its camera view one Code 128 image per drum number.</summary>
    static async Task ScannenAsync(AppSession s, params string[] nummern)
    {
        await (await ErfassenAsync(s)).ScannenCommand.ExecuteAsync(null);
        var scannen = await Vm<SpuleMultiScannenPageViewModel>(s);
        var view = s.Host.CurrentPage!.FindByName<CameraBarcodeReaderView>("ScannerView");
        foreach (var nummer in nummern)
        {
            // Each number is drawn as a Code 128 image 400 by 120 pixels with a 20-pixel margin,
            // which the view decodes as if it were a camera frame.
            var bild = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.CODE_128, Options = new() { Width = 400, Height = 120, Margin = 20 } }.Write(nummer);
            Assert.Single(view.HandleFrame(bild.Pixels, bild.Width, bild.Height));
            // Awaits the scan command's task when one is running, so the drum is added before the
            // error message and count are checked.
            if (scannen.ScanCommand.ExecutionTask is { } scan) await scan;
            Assert.Equal("", scannen.ErrorMessage);
        }
        // With two numbers passed, for example, the page must show a count of two before Fertig is
        // run.
        Assert.Equal(nummern.Length, scannen.AnzahlSpulen);
        await scannen.FertigCommand.ExecuteAsync(null);
    }

    static async Task KunststoffAsync(AppSession s, string type, string stueckzahl)
    {
        await (await AuswahlAsync(s)).KunststoffspuleCommand.ExecuteAsync(null);
        var kunststoff = await Vm<SpuleMultiKunststoffPageViewModel>(s);
        // Single fails the test unless exactly one offered article has the given type.
        kunststoff.Artikel = kunststoff.ArtikelItems.Single(x => x.QUALANORType == type);
        kunststoff.Stueckzahl = stueckzahl;
        await kunststoff.UebernehmenCommand.ExecuteAsync(null);
        Assert.Equal("", kunststoff.ErrorMessage);
    }

    /// <summary>From the captured drums through the customer step to the pickup address page.</summary>
    static async Task<FreimeldungAbholanschriftPageViewModel> AnschriftAsync(AppSession s)
    {
        await (await ErfassenAsync(s)).WeiterCommand.ExecuteAsync(null);
        await (await Vm<FreimeldungAuftraggeberAnsprechpartnerPageViewModel>(s)).WeiterCommand.ExecuteAsync(null);
        return await Vm<FreimeldungAbholanschriftPageViewModel>(s);
    }

    /// <summary>From the captured drums through customer, address (saved, or from the position and to be saved), times and remarks to the last step.</summary>
    internal static async Task<FreimeldungAbschliessenPageViewModel> BisAbschliessenAsync(AppSession s, string bemerkung, bool standort)
    {
        var anschrift = await AnschriftAsync(s);
        if (standort)
        {
            // The position command fills the address from the device's location. The company name
            // is then typed, and saving is switched on so the address is stored for later use.
            await anschrift.StandortCommand.ExecuteAsync(null);
            (anschrift.Firma1, anschrift.AbholadresseSpeichern) = ("Baustelle Nord", true);
        }
        else
        {
            anschrift.AbholadresseSelected = anschrift.Abholadressen.Single(x => x.Bezeichnung == "Lager Köln");
            // Choosing a saved address may start an address sync. It is awaited so WeiterCommand
            // works on the finished selection.
            if (anschrift.SyncAdressenCommand.ExecutionTask is { } sync) await sync;
        }
        await anschrift.WeiterCommand.ExecuteAsync(null);
        Assert.Equal("", anschrift.ErrorMessage);
        var zeiten = await Vm<FreimeldungAbholzeitenPageViewModel>(s);
        (zeiten.MoDoVon, zeiten.MoDoBis, zeiten.FrVon, zeiten.FrBis) = (new(7, 0, 0), new(16, 0, 0), new(7, 30, 0), new(12, 0, 0));
        (zeiten.Ladehilfen, zeiten.Kran) = (true, true);
        await zeiten.WeiterCommand.ExecuteAsync(null);
        var optional = await Vm<FreimeldungOptionaleAngabenPageViewModel>(s);
        (optional.Bemerkungen, optional.SpaetesterAbholtermin) = (bemerkung, DateTime.Today.AddDays(30));
        await optional.FreimeldungAbschließenButtonCommand.ExecuteAsync(null);
        return await Vm<FreimeldungAbschliessenPageViewModel>(s);
    }

    /// <summary>
    /// Each position is flattened to number/type/quantity, with an empty number for a plastic drum
    /// line, and sorted by that text. A plastic line such as /QK1000/30 therefore sorts first,
    /// because a slash comes before any digit.
    /// </summary>
    List<object?> Positionen(string bemerkung) => service.Query("ralranor",
        "SELECT COALESCE(p.Spulennummer, '') || '/' || p.QUALANORType || '/' || p.Menge FROM FreimeldungPosition p JOIN Freimeldung f ON p.Freimeldung_ID = f.ID " +
        "JOIN FreimeldungAbholdaten a ON f.Abholdaten_ID = a.ID WHERE a.Bemerkung = @p0 ORDER BY 1", bemerkung);

    [Fact]
    public async Task A_complete_Freimeldung_reaches_the_service_and_the_main_database()
    {
        using var s = await AppSession.LoggedInAsync("freimeldung@aldaria.example");
        // Eight hex digits of a new Guid make the remark unique to this run.
        var bemerkung = "Job1 " + Guid.NewGuid().ToString("N")[..8];
        await ScannenAsync(s, "100000011", "100005013");
        await NummerAsync(s, "100000012");
        await KunststoffAsync(s, "QK1000", "30");
        var abschliessen = await BisAbschliessenAsync(s, bemerkung, standort: false);
        // Numbered drums appear one per line in capture order, and a plastic line reads as count x
        // type.
        Assert.Equal("100000011\n100005013\n100000012\n30x QK1000", abschliessen.Spulen);
        await abschliessen.AbschickenCommand.ExecuteAsync(null);

        Assert.Equal("Freimeldung abgeschlossen", s.Host.Alerts.Last().Title);
        Assert.IsType<UebersichtPageViewModel>(s.Host.CurrentPage!.BindingContext);
        Assert.Equal("100001", Assert.Single(service.Query("mobile", "SELECT Kundennummer FROM aldaRia_FreimeldungMessage WHERE AbholdatenBemerkung = @p0", bemerkung)));
        // Each numbered drum is one position of quantity 1. Their types were never entered in the
        // app, yet 100005013 is stored as QK1400 and the other two as QK1000.
        Assert.Equal(["/QK1000/30", "100000011/QK1000/1", "100000012/QK1000/1", "100005013/QK1400/1"], Positionen(bemerkung));
        // Both loading aids set on the times page end up in a single row reading Gabelstapler,
        // Kran.
        Assert.Equal("Muster Kabelbau GmbH|50667|Köln|DE|Max Lager|Demo Freimeldung|Gabelstapler, Kran", Assert.Single(service.Query("ralranor",
            "SELECT a.AdresseName || '|' || a.PLZ || '|' || a.Ort || '|' || a.LKZ || '|' || a.AnsprechpartnerName || '|' || m.Name || '|' || l.Ladehilfe FROM Freimeldung f " +
            "JOIN FreimeldungAbholdaten a ON f.Abholdaten_ID = a.ID JOIN FreimeldungFreimelder m ON f.Freimelder_ID = m.ID JOIN FreimeldungLadehilfe l ON l.Abholdaten_ID = a.ID " +
            "WHERE a.Bemerkung = @p0", bemerkung)));
        // The saved address was only chosen and not marked to be saved, so no new pickup address
        // row carries the remark.
        Assert.Empty(service.Query("dbo", "SELECT ID FROM Abholadresse WHERE Bemerkung = @p0", bemerkung));
        // After sending, the captured drums are cleared, so the next wizard starts empty.
        Assert.Null((await ErfassenAsync(s)).GlobalData.FreimeldungSpulen);
    }

    /// <summary>
    /// Validation texts are compared with a leading dash, the form in which they appear in
    /// ErrorMessage; alert messages have the dash added before comparing.
    /// </summary>
    static string Text(string key) => "- " + LocalizationResourceManager.GetString(key);

    [Fact]
    public async Task The_wizards_checks_show_their_texts_and_keep_the_page()
    {
        using var s = await AppSession.LoggedInAsync("freimeldung@aldaria.example");
        // Deleting a plastic drum line leaves a numbered drum of the same type and count.
        await NummerAsync(s, "100000012");
        await KunststoffAsync(s, "QK1000", "1");
        var erfassen = await ErfassenAsync(s);
        erfassen.DeleteSpuleCommand.Execute(erfassen.Spulen.Single(x => x.Bezeichnung == "1x QK1000"));
        Assert.Equal("100000012", Assert.Single(erfassen.GlobalData.FreimeldungSpulen!).Spulennummer);
        // Deleting the last drum leaves the list empty, so the next Weiter checks a wizard with no
        // drums.
        erfassen.DeleteSpuleCommand.Execute(erfassen.Spulen.Single());

        await (await ErfassenAsync(s)).WeiterCommand.ExecuteAsync(null);
        await KunststoffAsync(s, "QK1000", "24");
        await (await ErfassenAsync(s)).WeiterCommand.ExecuteAsync(null);
        // Two alerts are expected in all, one for going on with no drums and one for 24 QK1000
        // drums alone, and both carry the plastic drum text.
        Assert.All(s.Host.Alerts, x => Assert.Equal(Text("FreimeldungErfassen_Validation_Kunststoffspulen"), "- " + x.Message));
        Assert.Equal(2, s.Host.Alerts.Count);
        Assert.IsType<FreimeldungErfassenPageViewModel>(s.Host.CurrentPage!.BindingContext);
        // Adding one QK1400 lets the same Weiter pass.
        await KunststoffAsync(s, "QK1400", "1");
        await (await ErfassenAsync(s)).WeiterCommand.ExecuteAsync(null);

        var auftraggeber = await Vm<FreimeldungAuftraggeberAnsprechpartnerPageViewModel>(s);
        // An address without a domain is rejected and the page stays; with a complete address the
        // step goes on.
        auftraggeber.AnsprechpartnerEmail = "kein.mail@";
        await auftraggeber.WeiterCommand.ExecuteAsync(null);
        Assert.Equal(Text("FreimeldungAuftraggeberAnsprechpartner_Validation_AnsprechpartnerEmailUngueltig"), auftraggeber.ErrorMessage);
        Assert.Same(auftraggeber, s.Host.CurrentPage!.BindingContext);
        auftraggeber.AnsprechpartnerEmail = "lager@muster-kabelbau.example";
        await auftraggeber.WeiterCommand.ExecuteAsync(null);

        var anschrift = await Vm<FreimeldungAbholanschriftPageViewModel>(s);
        (anschrift.Firma1, anschrift.Strasse, anschrift.PLZ) = ("Muster Kabelbau GmbH", "Industriestraße 12", "50667");
        // Entering postcode 50667 fills the place and the country by itself. With 99999 both stay
        // empty, so both required messages appear, country first, joined by a newline.
        Assert.Equal(("Köln", "DE"), (anschrift.LocalOrt, anschrift.Land?.Item_ID));
        anschrift.PLZ = "99999";
        await anschrift.WeiterCommand.ExecuteAsync(null);
        Assert.Equal(Text("FreimeldungAbholanschrift_Validation_LandErforderlich") + "\n" + Text("FreimeldungAbholanschrift_Validation_OrtErforderlich"), anschrift.ErrorMessage);
        Assert.Same(anschrift, s.Host.CurrentPage!.BindingContext);
        anschrift.PLZ = "50667";
        await anschrift.WeiterCommand.ExecuteAsync(null);

        // A saved address chosen under another postcode goes on with its id and stays chosen when the page opens again.
        anschrift = await AnschriftAsync(s);
        // The chosen saved address lies under 50667 while the typed postcode is 10115; choosing it
        // must still carry its id forward.
        anschrift.PLZ = "10115";
        anschrift.AbholadresseSelected = anschrift.Abholadressen.Single(x => x.Bezeichnung == "Lager Köln");
        if (anschrift.SyncAdressenCommand.ExecutionTask is { } sync) await sync;
        await anschrift.WeiterCommand.ExecuteAsync(null);
        Assert.NotNull(anschrift.GlobalData.FreimeldungAbholadresse!.AbholadresseId);
        anschrift = await AnschriftAsync(s);
        if (anschrift.SyncAdressenCommand.ExecutionTask is { } resync) await resync;
        Assert.Contains(anschrift.AbholadresseSelected, anschrift.Abholadressen);
        await anschrift.WeiterCommand.ExecuteAsync(null);

        var zeiten = await Vm<FreimeldungAbholzeitenPageViewModel>(s);
        (zeiten.MoDoVon, zeiten.MoDoBis, zeiten.FrVon, zeiten.FrBis) = (new(7, 0, 0), new(16, 0, 0), new(7, 0, 0), new(12, 0, 0));
        await zeiten.WeiterCommand.ExecuteAsync(null);
        var optional = await Vm<FreimeldungOptionaleAngabenPageViewModel>(s);
        // A latest pickup date 20 days ahead is rejected as too early and 21 days passes, so the
        // limit is 21 days from today.
        optional.SpaetesterAbholtermin = DateTime.Today.AddDays(20);
        await optional.FreimeldungAbschließenButtonCommand.ExecuteAsync(null);
        Assert.Equal(Text("FreimeldungOptionaleAngaben_Validation_AbholterminZuFrueh"), optional.ErrorMessage);
        Assert.Same(optional, s.Host.CurrentPage!.BindingContext);
        optional.SpaetesterAbholtermin = DateTime.Today.AddDays(21);
        await optional.FreimeldungAbschließenButtonCommand.ExecuteAsync(null);
        Assert.IsType<FreimeldungAbschliessenPageViewModel>(s.Host.CurrentPage!.BindingContext);
    }

    [Fact]
    public async Task Completed_offline_the_message_waits_for_the_next_sync()
    {
        // The device places the phone in Berlin, and its one placemark supplies the street, house
        // number, postcode, place and country that the position command puts into the address.
        var device = new HeadlessDevice
        {
            Location = new Location(52.5318, 13.3845),
            Placemarks = [new Placemark { Thoroughfare = "Invalidenstraße", SubThoroughfare = "117", PostalCode = "10115", Locality = "Berlin", CountryCode = "DE" }]
        };
        using var s = await AppSession.LoggedInAsync("demo@aldaria.example", device);
        var bemerkung = "Job3 " + Guid.NewGuid().ToString("N")[..8];
        await NummerAsync(s, "100000012");
        var abschliessen = await BisAbschliessenAsync(s, bemerkung, standort: true);
        // Going offline only after the wizard is filled makes sending fail on the last page, which
        // then offers saving instead.
        device.Online = false;
        await abschliessen.AbschickenCommand.ExecuteAsync(null);
        Assert.True(abschliessen.KeineInternetverbindung);
        await abschliessen.SpeichernCommand.ExecuteAsync(null);
        Assert.IsType<UebersichtPageViewModel>(s.Host.CurrentPage!.BindingContext);
        // Saved offline, the message has not reached the service yet.
        Assert.Empty(service.Query("mobile", "SELECT Id FROM aldaRia_FreimeldungMessage WHERE AbholdatenBemerkung = @p0", bemerkung));

        device.Online = true;
        // The settings page's offline sync, resolved from the app's services, sends the stored
        // message once the device is online again.
        await s.Host.Services.GetRequiredService<EinstellungenPageViewModel>().OfflineSyncCommand.ExecuteAsync(null);
        Assert.Equal("Baustelle Nord|Invalidenstraße|117|10115|Berlin|DE", Assert.Single(service.Query("ralranor",
            "SELECT AdresseName || '|' || Strasse || '|' || Hausnummer || '|' || PLZ || '|' || Ort || '|' || LKZ FROM FreimeldungAbholdaten WHERE Bemerkung = @p0", bemerkung)));

        // The address was to be saved: the next Freimeldung's pickup address page offers it.
        await NummerAsync(s, "100000012");
        // The address marked to be saved on the offline Freimeldung is offered after the sync,
        // with the street taken from the placemark.
        Assert.Contains((await AnschriftAsync(s)).Abholadressen, x => x.Bezeichnung == "Baustelle Nord" && x.Strasse == "Invalidenstraße");
    }
}
