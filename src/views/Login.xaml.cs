/*
 * Login page whose appearance makes it the only page on the navigation stack and shows a
 * session-expired alert once when the shared invalid-token flag is set.
 */
using System.Diagnostics.Contracts;
using System.Linq;
using Belvara.viewmodels;
using Belvara.configuration;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvara.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        public Login()
        {
            BindingContext = new LoginViewModel(this);
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Copied to a list so that removing pages does not change the collection being looped
            // over.
            var list = Navigation.NavigationStack.ToList();
            foreach (var page in list)
            {
                if (page != this)
                {
                    Navigation.RemovePage(page);
                }
            }

            if (Constants.InvalidToken)
            {
                // The flag is cleared first so the alert appears once per expiry.
                Constants.InvalidToken = false;
                DisplayAlert("Aviso", "La sesión expiró, por motivos de seguridad debes logearse nuevamente!",
                    "Aceptar");
            }
        }
    }
}
