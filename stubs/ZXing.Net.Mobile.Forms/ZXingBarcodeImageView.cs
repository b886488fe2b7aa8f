// Stand-in for ZXing.Net.Mobile.Forms' barcode view: it encodes the value for real with ZXing.Net
// into Matrix; there is no renderer to draw it.
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        string barcodeValue;

        public BarcodeFormat BarcodeFormat { get; set; }

        public EncodingOptions BarcodeOptions { get; set; } = new EncodingOptions();

        public BitMatrix Matrix { get; private set; }

        public string BarcodeValue
        {
            get { return barcodeValue; }
            set
            {
                barcodeValue = value;
                Matrix = new BarcodeWriterGeneric { Format = BarcodeFormat, Options = BarcodeOptions }.Encode(value);
            }
        }
    }
}
