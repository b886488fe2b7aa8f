/*
 * Binds the page to a SignInViewModel handed the page itself, before InitializeComponent builds
 * the XAML views.
 */
using Belvara.viewmodels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvara.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignIn : ContentPage
    {
        public SignIn()
        {
            BindingContext = new SignInViewModel(this);
            InitializeComponent();
        }
    }
}
