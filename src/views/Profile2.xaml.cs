/*
 * Xamarin.Forms page whose XAML bindings read from a ProfileViewModel that receives the page
 * itself.
 */
using Belvara.viewmodels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Belvara.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Profile2 : ContentPage
    {
        public Profile2()
        {
            // Set before InitializeComponent, so elements built from the XAML inherit this context
            // as they are created.
            BindingContext = new ProfileViewModel(this);
            InitializeComponent();
        }
    }
}
