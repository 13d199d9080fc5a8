namespace de.brasavik.qualanor.aldaria.mobile.Views;

using de.brasavik.qualanor.aldaria.mobile.ViewModels;

using System.Diagnostics.CodeAnalysis;

using ZXing.Net.Maui;

/// <summary>
/// class <c>SpuleMultiScannenPage</c> implements the page to scan multiple bobbins
/// </summary>
[ExcludeFromCodeCoverage]
public partial class SpuleMultiScannenPage : ContentPage
{
    /// <summary>
    /// constructor <c>SpuleMultiScannenPage</c> initializes the page content
    /// </summary>
    public SpuleMultiScannenPage(SpuleMultiScannenPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        ScannerView.Options = new() { Formats = BarcodeFormat.Code128 | BarcodeFormat.Itf, Multiple = false, TryHarder = true };
    }

    /// <summary>
    /// method <c>OnAppearing</c> overrides the base method to start the barcode scanner
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        ScannerView.IsDetecting = true;
    }

    /// <summary>
    /// method <c>OnDisappearing</c> overrides the base method to stop the barcode scanner
    /// </summary>
    protected override void OnDisappearing()
    {
        ScannerView.IsDetecting = false;
        base.OnDisappearing();
    }

    /// <summary>
    /// method <c>OnBackButtonPressed</c> overrides the base method to allow back operation
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        ((SpuleMultiScannenPageViewModel)BindingContext).CancelCommand.Execute("");
        // Returning true consumes the back press; leaving the page is up to the cancel command.
        return true;
    }

    /// <summary>
    /// method <c>ScannerView_BarcodesDetected</c> is the event handler for the scan event
    /// </summary>
    private async void ScannerView_BarcodesDetected(object sender, BarcodeDetectionEventArgs e)
    {
        if (sender is ICameraBarcodeReaderView barcodeView)
        {
            // Pause detection while the scan command runs, so a barcode still in view is not
            // handed over again before the previous scan is processed.
            barcodeView.IsDetecting = false;
            if (BindingContext is SpuleMultiScannenPageViewModel viewModel)
            {
                // Only the first result is passed; null when there is no result list.
                await viewModel.ScanCommand.ExecuteAsync(e.Results?[0]);
            }
            // Resume scanning for the next bobbin once the command has finished.
            barcodeView.IsDetecting = true;
        }
    }
}
