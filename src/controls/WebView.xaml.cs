/*
 * Subclasses the Xamarin.Forms web view, adding only an empty parameterless constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvara.controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebView : Xamarin.Forms.WebView
    {
        public WebView()
        {

        }
    }
}
