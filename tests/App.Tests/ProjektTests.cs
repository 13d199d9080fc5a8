/*
 * Tests project details by driving the project list, the details page, the multi-scan page and the
 * manual entry through their view models, and by reading the service's main database. OpenAsync
 * navigates to a project and waits for each page's loading command, so assertions run on loaded
 * data. ScanAsync renders a real CODE_128 barcode and feeds its pixels to the scanner view as a
 * camera frame. SpulenDesProjekts reads the drums linked to the project in the Projekt constant,
 * which the assertions compare with the default project opened by OpenAsync.
 */
using CommunityToolkit.Mvvm.Input;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using de.brasavik.qualanor.aldaria.mobile.Views;
using MauiHost;
using Syncfusion.Maui.ListView;
using ZXing.Net.Maui.Controls;

namespace App.Tests;

/// <summary>Jobs of the project details: open a demo project, add drums by scanning, remove a drum.</summary>
[Collection("service")]
public class ProjektTests(ServiceFixture service)
{
    /// <summary>
    /// Compared against lower(Projekt_ID), so this constant must stay in lower case.
    /// </summary>
    const string Projekt = "00000000-0000-4000-8000-000000000401";

    /// <summary>
    /// Waits for the list's loading command if it is running, otherwise runs it; Single throws
    /// unless exactly one project has the name. The drum count is handed to the optional callback
    /// before the project is opened.
    /// </summary>
    static async Task<ProjekteDetailsPageViewModel> OpenAsync(AppSession s, string bezeichnung = "Umspannwerk Nord", Action<int?>? spulenCount = null)
    {
        await s.Host.GoToAsync("//ProjektePage");
        var projekte = (ProjektePageViewModel)s.Host.CurrentPage!.BindingContext;
        await (projekte.AppearingCommand.ExecutionTask ?? projekte.AppearingCommand.ExecuteAsync(null));
        var projekt = projekte.ProjektItems.Single(x => x.Bezeichnung == bezeichnung);
        spulenCount?.Invoke(projekt.SpulenCount);
        s.Host.CurrentPage.FindByName<SfListView>("ProjekteListe").Tap(projekt);
        await projekte.ItemTappedCommand.ExecutionTask!;
        // The tap only starts navigation; Realize returns the details page it produced, and its
        // loading command is awaited before returning.
        var details = (ProjekteDetailsPageViewModel)s.Host.Realize()!.BindingContext;
        await details.AppearingCommand.ExecutionTask!;
        return details;
    }

    /// <summary>
    /// Sorted by number so the result compares directly with the details page's list after Order().
    /// </summary>
    List<string?> SpulenDesProjekts() => service.Query("dbo", "SELECT Spulennummer FROM ProjektSpule WHERE lower(Projekt_ID) = @p0 ORDER BY Spulennummer", Projekt)
        .Select(x => x as string).ToList();

    static async Task ScanAsync(SpuleMultiScannenPage page, string nummer)
    {
        var view = page.FindByName<CameraBarcodeReaderView>("ScannerView");
        var vm = (SpuleMultiScannenPageViewModel)page.BindingContext;
        // Frames are only read while the view is detecting, so this waits up to 200 × 10 ms for it
        // to start.
        for (var i = 0; !view.IsDetecting && i < 200; i++) await Task.Delay(10);
        var bild = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.CODE_128, Options = new() { Width = 300, Height = 80, Margin = 10 } }.Write(nummer);
        // Single requires exactly one decoded barcode, whose value must equal the number rendered
        // into the image.
        Assert.Equal(nummer, Assert.Single(view.HandleFrame(bild.Pixels, bild.Width, bild.Height)).Value);
        await vm.ScanCommand.ExecutionTask!;
    }

    [Fact]
    public async Task A_project_shows_its_master_data_and_drums_with_delivered_and_remaining_length()
    {
        using var s = await AppSession.LoggedInAsync("demo@aldaria.example");
        await OpenAsync(s, "Netzausbau Süd");
        var texts = HeadlessHost.Texts(s.Host.CurrentPage!).ToList();
        foreach (var text in new[] { "Projektdetails", "Projektstammdaten", "P-2024-002", "Netzausbau Süd", "Beispiel Netze AG", "Erika Muster", "100005014", "N2XS2Y 3x1x150", "LL 750 m", "RL 750 m" })
            Assert.Contains(text, texts);
    }

    [Fact]
    public async Task Scanned_drums_are_added_to_the_project_and_a_drum_of_another_customer_is_refused()
    {
        using var s = await AppSession.LoggedInAsync("demo@aldaria.example");
        var details = await OpenAsync(s);
        await details.SpulenHinzufuegenCommand.ExecuteAsync(null);
        var page = (SpuleMultiScannenPage)s.Host.Realize()!;
        var scanner = (SpuleMultiScannenPageViewModel)page.BindingContext;

        await ScanAsync(page, "100005014");
        Assert.Equal("Sie haben keine Berechtigung für diese Spule.", scanner.ErrorMessage);
        await ScanAsync(page, "100000012");
        await ScanAsync(page, "100005013");
        await ScanAsync(page, "100005013");
        Assert.Equal("Diese Spule ist bereits dem Projekt zugeordnet.", scanner.ErrorMessage);
        // Of the four scans, the first was refused and the fourth was a duplicate, which leaves
        // two drums.
        Assert.Equal(2, scanner.AnzahlSpulen);

        // Typed in, a drum the project's customer has no delivery of is refused like a scanned one.
        await scanner.ManuelleEingabeCommand.ExecuteAsync(null);
        var manuell = (SpuleMultiManuellPageViewModel)s.Host.Realize()!.BindingContext;
        manuell.Spulennummer = "100009999";
        await manuell.UebernehmenCommand.ExecuteAsync(null);
        Assert.Equal("Zu dieser Spulennummer wurde keine Spule gefunden.", manuell.ErrorMessage);
        await manuell.AbbrechenCommand.ExecuteAsync(null);
        // Cancelling the manual entry must return to the same scanner view model, keeping the
        // drums already scanned.
        Assert.Same(scanner, s.Host.Realize()!.BindingContext);

        await scanner.FertigCommand.ExecuteAsync(null);
        Assert.Same(details, s.Host.Realize()!.BindingContext);
        await details.AppearingCommand.ExecutionTask!;
        // Subset, not equality, because the project may already hold drums from demo data or
        // earlier tests.
        Assert.Subset(SpulenDesProjekts().ToHashSet(), new HashSet<string?> { "100000012", "100005013" });
        Assert.DoesNotContain("100005014", SpulenDesProjekts());
        var texts = HeadlessHost.Texts(s.Host.CurrentPage!).ToList();
        Assert.Contains("100000012", texts);
        Assert.Contains("RL 650 m", texts);
        Assert.DoesNotContain("100005014", texts);

        // Reopened, the project lists and counts the drums the main database holds for it; the drum info names the
        // project, and a drum on it is refused when scanned again.
        int? spulenCount = null;
        // The callback stores the list's drum count, which must match the count of rows in the
        // main database.
        details = await OpenAsync(s, spulenCount: x => spulenCount = x);
        Assert.Equal(SpulenDesProjekts(), details.ProjektSpulen.Select(x => x.Spulennummer).Order());
        Assert.Equal(SpulenDesProjekts().Count, spulenCount);
        await details.SpulenHinzufuegenCommand.ExecuteAsync(null);
        page = (SpuleMultiScannenPage)s.Host.Realize()!;
        await ScanAsync(page, "100000012");
        Assert.Equal("Diese Spule ist bereits dem Projekt zugeordnet.", ((SpuleMultiScannenPageViewModel)page.BindingContext).ErrorMessage);
        // With the drum now on the project, the manual entry opens its info page, which must name
        // the project.
        var nummer = await SpuleTests.ManuellAsync(s);
        nummer.Spulennummer = "100000012";
        await nummer.UebernehmenCommand.ExecuteAsync(null);
        Assert.Contains("Umspannwerk Nord", HeadlessHost.Texts(await SpuleTests.InfoAsync(s)));
    }

    [Fact]
    public async Task A_drum_is_removed_only_after_the_confirmation()
    {
        using var s = await AppSession.LoggedInAsync("projektverwaltung@aldaria.example");
        var details = await OpenAsync(s);
        var liste = s.Host.CurrentPage!.FindByName<SfListView>("ProjektSpulenListe");
        // The delete button is found by its command parameter, the project drum with this number.
        var loeschen = liste.GetVisualTreeDescendants().OfType<ImageButton>().Single(x => (x.CommandParameter as de.brasavik.qualanor.aldaria.mobile.Models.ProjektSpule)?.Spulennummer == "100000011");

        // The false answer declines the confirmation, so the drum must stay both in the database
        // and in the list.
        s.Host.Device.AlertAnswers.Enqueue(false);
        // Execute only starts the command; its ExecutionTask is awaited before checking.
        loeschen.Command.Execute(loeschen.CommandParameter);
        await details.ItemDeleteCommand.ExecutionTask!;
        Assert.Equal("Möchten Sie die Spule wirklich aus dem Projekt löschen?", s.Host.Alerts.Last().Message);
        Assert.Contains("100000011", SpulenDesProjekts());
        Assert.Contains(details.ProjektSpulen, x => x.Spulennummer == "100000011");

        s.Host.Device.AlertAnswers.Enqueue(true);
        loeschen.Command.Execute(loeschen.CommandParameter);
        await details.ItemDeleteCommand.ExecutionTask!;
        Assert.DoesNotContain("100000011", SpulenDesProjekts());
        Assert.DoesNotContain("100000011", HeadlessHost.Texts(s.Host.CurrentPage!));
    }

    [Fact]
    public async Task Without_the_project_right_for_the_customer_the_service_refuses_the_drums_with_its_text()
    {
        using var s = await AppSession.LoggedInAsync("projektverwaltung@aldaria.example");
        var details = await OpenAsync(s);
        await details.SpulenHinzufuegenCommand.ExecuteAsync(null);
        var page = (SpuleMultiScannenPage)s.Host.Realize()!;
        // A delivery of a new drum to customer 100001 is inserted so the scanner accepts it as
        // that customer's drum.
        service.Query("dbo", "INSERT INTO SpulenlieferungPlusMaterialBezeichnungKunde (Spulennummer, Bewegungsnummer, KundennummerKunde, Lieferdatum, Status) VALUES ('100000099', '1', '100001', '2024-01-15', 'Leihzeit')");
        await ScanAsync(page, "100000099");
        const string Recht = "00000000-0000-4000-8000-000000000113";
        // The right is moved to another customer only after the scan, so the refusal comes from
        // the service on Fertig; the finally block restores it.
        service.Query("dbo", "UPDATE UserCredits SET Kundennummer = '100002' WHERE lower(ID) = @p0", Recht);
        try
        {
            await ((SpuleMultiScannenPageViewModel)page.BindingContext).FertigCommand.ExecuteAsync(null);
            s.Host.Realize();
            await details.AppearingCommand.ExecutionTask!;
        }
        finally { service.Query("dbo", "UPDATE UserCredits SET Kundennummer = '100001' WHERE lower(ID) = @p0", Recht); }
        // The service's own refusal text must reach the details page and be shown there.
        Assert.Equal("Für das Hinzufügen von Spulen zu einem Projekt benötigt der Benutzer entsprechende Rechte.", details.ErrorMessage);
        Assert.Contains(details.ErrorMessage, HeadlessHost.Texts(s.Host.CurrentPage!));
        Assert.DoesNotContain(details.ProjektSpulen, x => x.Spulennummer == "100000099");
    }
}
