/*
 * Code-behind for a page that only loads its content defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvara.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
        }
    }
}
