using Belvara.configuration;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvara.views
{
    /// <summary>
    /// Clase para la vista de el QR propio
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyQR : ContentPage
    {
        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public MyQR()
        {
            InitializeComponent();
            // Runs after InitializeComponent creates BarCodeView; 300 matches the view size
            // requested in the XAML.
            this.BarCodeView.BarcodeOptions.Height = 300;
            this.BarCodeView.BarcodeOptions.Width = 300;
            // Constants.CurrentUser must be set before this page is built; the QR encodes only the
            // rep id as text.
            this.BarCodeView.BarcodeValue = Constants.CurrentUser.repId.ToString();
        }
    }
}
