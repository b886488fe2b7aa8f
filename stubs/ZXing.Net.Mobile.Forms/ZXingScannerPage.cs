// Stand-in for ZXing.Net.Mobile.Forms' scanner page. The camera is a device: ReadFromCamera takes
// what it read and hands it on as the real page does.
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool? TryHarder { get; set; }
        public bool? TryInverted { get; set; }
        public bool AutoRotate { get; set; }
        public bool? UseFrontCameraIfAvailable { get; set; }
        public List<BarcodeFormat> PossibleFormats { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        public ZXingScannerPage(MobileBarcodeScanningOptions options = null)
        {
            Options = options;
        }

        public MobileBarcodeScanningOptions Options { get; }

        public bool IsScanning { get; set; } = true;

        public event ScanResultDelegate OnScanResult;

        public void ReadFromCamera(Result result)
        {
            if (IsScanning)
                OnScanResult?.Invoke(result);
        }
    }
}
