/*
 * Backs the registration page. SignInCommand checks connectivity and the form fields in a fixed
 * order, builds a Representantes record with fixed values for the fields the form does not
 * collect, registers it and immediately logs in with the same credentials. On success it marks the
 * user as new and replaces the app's root page with Home inside a NavigationPage. LogInCommand
 * simply returns to the previous page.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Belvara.utils;
using Belvara.configuration;
using Belvara.views;
using Belvara.services;
using Belvara.model;

namespace Belvara.viewmodels
{
    public class SignInViewModel : BaseViewModel
    {
        string user;
        string nombres;
        string apellidos;
        string userpassword;
        string usermail;
        string userpasswordconfirmed;
        RestService api;

        public string User
        {
            set
            {
                user = value;
                RaiseOnPropertyChange("User");
            }
            get { return user; }
        }
        public string Nombres
        {
            set
            {
                nombres = value;
                RaiseOnPropertyChange("Nombres");
            }
            get { return nombres; }
        }
        public string Apellidos
        {
            set
            {
                apellidos = value;
                RaiseOnPropertyChange("Apellidos");
            }
            get { return apellidos; }
        }
        public string UserPassword
        {
            set
            {
                userpassword = value;
                RaiseOnPropertyChange("UserPassword");
            }
            get { return userpassword; }
        }
        public string UserPasswordConfirmed
        {
            set
            {
                userpasswordconfirmed = value;
                RaiseOnPropertyChange("UserPasswordConfirmed");
            }
            get { return userpasswordconfirmed; }
        }

        public string UserMail
        {
            set
            {
                usermail = value;
                RaiseOnPropertyChange("UserMail");
            }
            get { return usermail; }
        }
        public ICommand LogInCommand
        {
            private set;
            get;
        }
        public ICommand SignInCommand
        {
            private set;
            get;
        }

        public SignInViewModel(Page page) : base(page)
        {
            LogInCommand = new Command(GoLogIn);
            SignInCommand = new Command(AttempSignIn);
            api = new RestService();
        }
        /// <summary>
        /// Pops back to the page that opened registration, which is the login page.
        /// </summary>
        void GoLogIn()
        {
            PopAsync(true);
        }

        /// <summary>
        /// Connectivity is checked before the busy guard, and IsBusy is set inside the try so
        /// validation failures also reach the reset at the end.
        /// </summary>
        async void AttempSignIn()
        {
            if (Functions.IsConnectingToInternet == false)
            {
                await DisplayAlert("Aviso!", "No estar conectado a internet!", "Aceptar");
                return;
            }

            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                if (string.IsNullOrEmpty(User))
                {
                    throw new Exception("El usuario no puede estar vacio");
                }
                if (string.IsNullOrEmpty(Nombres))
                {
                    throw new Exception("El nombre no puede estar vacio!");
                }
                // Apellidos also rejects whitespace-only input; the other text checks reject only
                // null or empty values.
                if (string.IsNullOrWhiteSpace(Apellidos))
                {
                    throw new Exception("Los apellidos no pueden estar vacio!");
                }
                if (string.IsNullOrEmpty(UserPassword))
                {
                    throw new Exception("La contraseña no puede estar vacia!");
                }
                if (string.IsNullOrEmpty(UserPasswordConfirmed))
                {
                    throw new Exception("Debe de confirmar la contraseña!");
                }
                // The comparison is ordinal and case-sensitive, so passwords that differ only in
                // case do not match.
                if (UserPassword != UserPasswordConfirmed)
                {
                    throw new Exception("Las contraseñas no coinciden!");
                }
                if (string.IsNullOrEmpty(UserMail))
                {
                    throw new Exception("El email no puede estar vacio!");
                }
                if (!Functions.ValidateEmail(UserMail))
                    throw new Exception("El email no es valido!");



                // Fields the form does not ask for get fixed values; repDocumentoId is assigned
                // twice and ends up as N/A.
                Representantes data = new Representantes();
                data.repUserName = User;
                data.repNombre = Nombres;
                data.repApellidos = Apellidos;
                // Registration receives the password exactly as typed, while LogIn below is given
                // its MD5 hex digest.
                data.repUserPassword = UserPassword;
                data.repDocumentoId = "";
                data.repEmail = UserMail;
                data.repDireccion = "N/A";
                data.repTelefono = "N/A";
                data.repTipo = 5;
                data.actualizadoPor = "appuser";
                data.creadoPor = "Belvara";
                data.repDocumentoId = "N/A";
                data.RepZipCode = "N/A";
                // Both timestamps use the local clock at the moment of sign-up.
                data.fechaActualizacion = Functions.CurrentDate("yyyy-MM-dd HH:mm:ss");
                data.repFechaNacimiento = "1900-04-12T16:39:11.400Z";
                data.fechaCreacion = Functions.CurrentDate("yyyy-MM-dd HH:mm:ss");
                await api.RegistrarUsuario(data);
                // A null login result after a successful registration is turned into an error for
                // the alert.
                Constants.CurrentUser = await api.LogIn(User, Functions.ToMd5(UserPassword));
                if (Constants.CurrentUser == null)
                {
                    throw new Exception("Error validando el usuario creado");
                }
                // The new-user flag is set on the freshly logged-in user before Home is shown.
                Constants.CurrentUser.EsNuevoUsuario = true;

                // Replacing MainPage discards the old navigation stack, with bar colors taken from
                // the ColorPrimary application resource.
                Application.Current.MainPage = new NavigationPage(new Home(false)) { BarBackgroundColor = (Color)Application.Current.Resources["ColorPrimary"], BarTextColor = Color.White };
                await PopAsync(true);
            }
            catch (Exception ep)
            {
                await DisplayAlert("Aviso!", ep.Message, "Aceptar");
            }
            // Reached after success and after any caught error; the early connectivity return
            // never set IsBusy.
            IsBusy = false;
        }

    }
}
