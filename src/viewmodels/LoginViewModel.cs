/*
 * Backs the login screen: it checks the entered credentials, sends the user name and an MD5 hash
 * of the password to RestService.LogIn, and on success stores the user in Constants.CurrentUser
 * and in preferences, then replaces the app's main page with a navigation stack rooted at Home.
 * The other two commands open the reset-password and sign-up pages. Validation and login failures
 * are thrown as exceptions whose message is shown in one alert.
 */
using Belvara.configuration;
using Belvara.services;
using Belvara.utils;
using Belvara.views;
using System;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Windows.Input;
using Xamarin.Forms;

namespace Belvara.viewmodels
{
    public class LoginViewModel : BaseViewModel
    {
        private RestService api;
        private string username;
        private string password;
        //Commands
        public ICommand LogInCommand { get; private set; }
        public ICommand ResetPasswordCommand { get; private set; }
        public ICommand SignInCommand { get; private set; }

        public string UserName
        {
            get
            {
                return username;
            }

            set
            {
                username = value;
                RaiseOnPropertyChange("UserName");
            }
        }
        public string Password
        {
            get
            {
                return password;
            }

            set
            {
                password = value;
                RaiseOnPropertyChange("Password");
            }
        }



        public LoginViewModel(Page page) : base(page)
        {
            LogInCommand = new Command(AttempLogin);
            ResetPasswordCommand = new Command(GoResetPassword);
            SignInCommand = new Command(GoSignIn);
            api = new RestService();
        }

        private async void AttempLogin()
        {

            try
            {
                if (!utils.Functions.IsConnectingToInternet)
                {
                    await DisplayAlert("Aviso!", "No estar conectado a internet!", "Aceptar");
                    return;
                }
                if (IsBusy)
                    return;
                IsBusy = true;
                // IsNullOrEmpty lets a value made only of spaces through to the server.
                if (string.IsNullOrEmpty(UserName))
                    throw new Exception("El usuario no puede estar vacio!");
                if (string.IsNullOrEmpty(Password))
                    throw new Exception("La contraseña no puede estar vacia!");
                // Only the MD5 hash of the password is sent; a null result means the server
                // rejected the credentials.
                Constants.CurrentUser = await api.LogIn(UserName, utils.Functions.ToMd5(Password));

                if (Constants.CurrentUser == null)
                {
                    throw new Exception("Usuario o contraseña incorrectos");
                }
                App.SaveUserToPreference(Constants.CurrentUser);
                // The new root page has its bar colored from the ColorPrimary resource, which must
                // be present in the application resources and hold a Color for this cast.
                Application.Current.MainPage = new NavigationPage(new Home(false))
                {
                    BarBackgroundColor = (Color)Application.Current.Resources["ColorPrimary"],
                    BarTextColor = Color.White
                };
                // The login page is popped without animation after the main page has been
                // replaced.
                await PopAsync(false);
            }
            catch (Exception e)
            {
                // Both the validation messages and the login failure reach the user through this
                // one alert.
                await DisplayAlert("Aviso", e.Message, "Aceptar");
            }
            IsBusy = false;

        }
        void GoResetPassword()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            // PushAsync is not awaited, so IsBusy only covers the start of the push, not the whole
            // navigation.
            PushAsync(new ResetPassword());
            IsBusy = false;

        }
        void GoSignIn()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            PushAsync(new SignIn());
            IsBusy = false;
        }
    }

}
