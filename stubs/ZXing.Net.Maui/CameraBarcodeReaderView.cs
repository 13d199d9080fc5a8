// Stand-in for ZXing.Net.Maui's CameraBarcodeReaderView (not served here): there is no camera, so the host hands the
// view frames (HandleFrame); it decodes them with ZXing.Net under its Options and, while IsDetecting, raises
// BarcodesDetected as the real view does for camera frames.
using ZXing;
using ZXing.Common;

namespace ZXing.Net.Maui
{
    [Flags]
    public enum BarcodeFormat { Code128 = 1, Itf = 2 }

    public class BarcodeReaderOptions
    {
        public BarcodeFormat Formats { get; set; } = BarcodeFormat.Code128 | BarcodeFormat.Itf;
        public bool Multiple { get; set; }
        public bool TryHarder { get; set; }
    }

    public record BarcodeResult(string Value, BarcodeFormat Format);

    public class BarcodeDetectionEventArgs : EventArgs
    {
        public BarcodeDetectionEventArgs(BarcodeResult[] results) => Results = results;
        public BarcodeResult[] Results { get; }
    }

    public interface ICameraBarcodeReaderView : IView
    {
        BarcodeReaderOptions Options { get; }
        bool IsDetecting { get; set; }
        bool IsTorchOn { get; set; }
    }
}

namespace ZXing.Net.Maui.Controls
{
    public class CameraBarcodeReaderView : View, ICameraBarcodeReaderView
    {
        public static readonly BindableProperty OptionsProperty = BindableProperty.Create(nameof(Options), typeof(BarcodeReaderOptions), typeof(CameraBarcodeReaderView), defaultValueCreator: _ => new BarcodeReaderOptions());
        public static readonly BindableProperty IsDetectingProperty = BindableProperty.Create(nameof(IsDetecting), typeof(bool), typeof(CameraBarcodeReaderView), true);
        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(CameraBarcodeReaderView), false);
        public BarcodeReaderOptions Options { get => (BarcodeReaderOptions)GetValue(OptionsProperty); set => SetValue(OptionsProperty, value); }
        public bool IsDetecting { get => (bool)GetValue(IsDetectingProperty); set => SetValue(IsDetectingProperty, value); }
        /// <summary>
        /// Switching the torch has no effect here, unlike the real view, which turns the camera
        /// light on and off.
        /// </summary>
        public bool IsTorchOn { get => (bool)GetValue(IsTorchOnProperty); set => SetValue(IsTorchOnProperty, value); }

        public event EventHandler<BarcodeDetectionEventArgs>? BarcodesDetected;

        /// <summary>A camera frame as RGBA32 pixels. Returns what was found; nothing while not detecting.</summary>
        public BarcodeResult[] HandleFrame(byte[] rgba32, int width, int height)
        {
            if (!IsDetecting) return [];
            var reader = new BarcodeReaderGeneric
            {
                Options = new DecodingOptions
                {
                    TryHarder = Options.TryHarder,
                    PossibleFormats = Map.Where(m => Options.Formats.HasFlag(m.Key)).Select(m => m.Value).ToList()
                }
            };
            var source = new RGBLuminanceSource(rgba32, width, height, RGBLuminanceSource.BitmapFormat.RGBA32);
            var found = Options.Multiple ? reader.DecodeMultiple(source) : reader.Decode(source) is { } one ? [one] : null;
            var results = found?.Select(r => new BarcodeResult(r.Text, Map.First(m => m.Value == r.BarcodeFormat).Key)).ToArray() ?? [];
            if (results.Length > 0) BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs(results));
            return results;
        }

        static readonly Dictionary<BarcodeFormat, ZXing.BarcodeFormat> Map = new()
        {
            [BarcodeFormat.Code128] = ZXing.BarcodeFormat.CODE_128,
            [BarcodeFormat.Itf] = ZXing.BarcodeFormat.ITF,
        };
    }

    public static class AppHostBuilderExtensions
    {
        /// <summary>Registration call of the real library; there is no camera handler to register headless.</summary>
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
    }
}
