namespace de.brasavik.qualanor.aldaria.mobile.Views;

using de.brasavik.qualanor.aldaria.mobile.Utilities;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using System;
using ZXing.Net.Maui;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SpuleMultiScannenStandortPage : ContentPage
{
    public SpuleMultiScannenStandortPage(SpuleMultiScannenStandortPageViewModel model)
    {
        InitializeComponent();
        BindingContext = model;

        // Only Code128 and ITF barcodes are decoded; other symbologies raise no event.
        ScannerView.Options = new BarcodeReaderOptions
        {
            Formats = BarcodeFormat.Code128 | BarcodeFormat.Itf,
            Multiple = false,
            TryHarder = true
        };

        // Directly assign the event handler for SizeChanged
        ScannerView.SizeChanged += ScannerView_SizeChanged;
    }

    private void ScannerView_SizeChanged(object sender, EventArgs e)
    {
        // Force re-draw of the scanner overlay; detection stays off while a barcode is processed
        var detecting = ScannerView.IsDetecting;
        ScannerView.IsEnabled = false;
        ScannerView.IsDetecting = false;

        ScannerView.IsEnabled = true;
        ScannerView.IsDetecting = detecting;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Ensure scanning is restarted when the page is displayed again
        ScannerView.IsDetecting = true;
    }

    protected override void OnDisappearing()
    {
        // Make sure scanning is stopped when navigating away
        ScannerView.IsDetecting = false;

        base.OnDisappearing();
    }

    /// <summary>
    /// BindingContext must be the view model here, or the cast throws.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        ((SpuleMultiScannenStandortPageViewModel)this.BindingContext).CancelCommand.Execute("");

        // Returning true consumes the back press, leaving navigation to CancelCommand.
        return true;
    }

    /// <summary>
    /// Detection stays off while the await runs, so barcodes seen during processing raise no
    /// further scans.
    /// </summary>
    private async void ScannerView_BarcodesDetected(object sender, BarcodeDetectionEventArgs e)
    {
        if (sender is ICameraBarcodeReaderView barcodeView)
        {
            // Stop the scanning if a barcode is found to lock it and prevent duplicate detection
            barcodeView.IsDetecting = false;

            if (BindingContext is SpuleMultiScannenStandortPageViewModel vm)
            {
                // Only the first result is passed on; a null Results passes null to the command.
                await vm.ScanCommand.ExecuteAsync(e.Results?[0]);
            }

            // Start the scanning again, if the barcode could not be decoded correctly or should be scanned again
            barcodeView.IsDetecting = true;
        }
    }
}
