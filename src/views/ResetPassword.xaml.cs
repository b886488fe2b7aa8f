/*
 * Binds the page to a ResetPasswordViewModel handed the page itself, before InitializeComponent
 * builds the XAML views.
 */
using Belvara.viewmodels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvara.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPassword : ContentPage
    {
        public ResetPassword()
        {
            BindingContext = new ResetPasswordViewModel(this);
            InitializeComponent();
        }
    }
}
