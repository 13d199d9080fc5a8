/*
 * Camera page that reads Code 128 or ITF barcodes and passes the first result of each detection to
 * the view model's scan command, switching detection off while that command runs.
 */
namespace de.brasavik.qualanor.aldaria.mobile.Views;

using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using ZXing.Net.Maui;

public partial class SpuleScannenPage : ContentPage
{
    public SpuleScannenPage(SpuleScannenPageViewModel model)
    {
        InitializeComponent();
        BindingContext = model;

        // Konfiguriere ZXing-Optionen
        ScannerView.Options = new BarcodeReaderOptions
        {
            Formats = BarcodeFormat.Code128 | BarcodeFormat.Itf,
            Multiple = false,
            TryHarder = true,
        };
    }

    private async void ScannerView_BarcodesDetected(object sender, BarcodeDetectionEventArgs e)
    {
        // Detection is paused and resumed only when the event comes from a camera reader view.
        if (sender is ICameraBarcodeReaderView barcodeView)
        {
            // Stoppe die Erkennung, um doppelte Erkennungen zu vermeiden
            barcodeView.IsDetecting = false;

            if (BindingContext is SpuleScannenPageViewModel viewModel)
            {
                // Detection resumes only after this awaited command completes.
                await viewModel.ScanCommand.ExecuteAsync(e.Results?[0]);
            }

            // Starte die Erkennung wieder
            barcodeView.IsDetecting = true;
        }
    }
}
