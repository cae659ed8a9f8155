// Stands in for CameraScanner.Maui's CameraView, its detection event and UseCameraScanner().
// There is no camera here. CameraEnabled, TorchOn and PauseScanning are bindable properties that
// only hold their values. The host holds a code before the camera with CameraView.Present(code):
// every live camera view (attached to a window, CameraEnabled true, PauseScanning false, visible)
// raises OnDetectionFinished with that code, on the caller's thread.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace CameraScanner.Maui
{
    /// <summary>Symbologies the stand-in reports; Present() guesses one from the code.</summary>
    public enum BarcodeFormats
    {
        Code128,
        Ean8,
        Ean13,
        Upca,
        QRCode
    }

    /// <summary>One detected code.</summary>
    public class BarcodeResult
    {
        public BarcodeResult(string displayValue, BarcodeFormats barcodeFormat)
        {
            DisplayValue = displayValue;
            BarcodeFormat = barcodeFormat;
        }

        public string DisplayValue { get; }

        public BarcodeFormats BarcodeFormat { get; }
    }

    public class OnDetectionFinishedEventArg : EventArgs
    {
        public OnDetectionFinishedEventArg(BarcodeResult[] barcodeResults)
        {
            BarcodeResults = barcodeResults;
        }

        public BarcodeResult[] BarcodeResults { get; }
    }

    public class CameraView : View
    {
        private static readonly object Gate = new();
        private static readonly List<WeakReference<CameraView>> Views = new();

        public static readonly BindableProperty CameraEnabledProperty = BindableProperty.Create(
            nameof(CameraEnabled), typeof(bool), typeof(CameraView), false);

        public static readonly BindableProperty TorchOnProperty = BindableProperty.Create(
            nameof(TorchOn), typeof(bool), typeof(CameraView), false);

        public static readonly BindableProperty PauseScanningProperty = BindableProperty.Create(
            nameof(PauseScanning), typeof(bool), typeof(CameraView), false);

        public CameraView()
        {
            lock (Gate)
            {
                Views.RemoveAll(w => !w.TryGetTarget(out _));
                Views.Add(new WeakReference<CameraView>(this));
            }
        }

        public bool CameraEnabled
        {
            get => (bool)GetValue(CameraEnabledProperty);
            set => SetValue(CameraEnabledProperty, value);
        }

        public bool TorchOn
        {
            get => (bool)GetValue(TorchOnProperty);
            set => SetValue(TorchOnProperty, value);
        }

        public bool PauseScanning
        {
            get => (bool)GetValue(PauseScanningProperty);
            set => SetValue(PauseScanningProperty, value);
        }

        public event EventHandler<OnDetectionFinishedEventArg>? OnDetectionFinished;

        /// <summary>
        /// True when the camera would be scanning: enabled, not paused, visible, and on screen,
        /// i.e. its parent chain reaches a window (a page shown in the app or a popup on it).
        /// </summary>
        public bool IsScanning => CameraEnabled && !PauseScanning && IsVisible && IsOnScreen(this);

        /// <summary>
        /// Host side: holds a code before the camera. Every live, scanning camera view raises
        /// OnDetectionFinished with it. Returns how many views saw the code (0: no camera open).
        /// </summary>
        public static int Present(string code, BarcodeFormats? format = null)
        {
            ArgumentNullException.ThrowIfNull(code);
            List<CameraView> live = new();
            lock (Gate)
            {
                Views.RemoveAll(w => !w.TryGetTarget(out _));
                foreach (WeakReference<CameraView> reference in Views)
                {
                    if (reference.TryGetTarget(out CameraView? view))
                    {
                        live.Add(view);
                    }
                }
            }

            BarcodeFormats symbology = format ?? GuessFormat(code);
            int seen = 0;
            foreach (CameraView view in live)
            {
                // Checked again per view: an earlier view's handler may have closed this one.
                if (!view.IsScanning)
                {
                    continue;
                }

                seen++;
                OnDetectionFinishedEventArg args = new(new[] { new BarcodeResult(code, symbology) });
                view.OnDetectionFinished?.Invoke(view, args);
            }

            return seen;
        }

        private static BarcodeFormats GuessFormat(string code)
        {
            if (code.Length > 0 && code.All(char.IsAsciiDigit))
            {
                switch (code.Length)
                {
                    case 8:
                        return BarcodeFormats.Ean8;
                    case 12:
                        return BarcodeFormats.Upca;
                    case 13:
                        return BarcodeFormats.Ean13;
                    default:
                        return BarcodeFormats.Code128;
                }
            }

            return BarcodeFormats.QRCode;
        }

        private static bool IsOnScreen(Element element)
        {
            Element? current = element;
            while (current is not null)
            {
                if (current is Window)
                {
                    return true;
                }

                current = current.Parent;
            }

            return false;
        }
    }

    public static class CameraScannerExtensions
    {
        public static MauiAppBuilder UseCameraScanner(this MauiAppBuilder builder) => builder;
    }
}
