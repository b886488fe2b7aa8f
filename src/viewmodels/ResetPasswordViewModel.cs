/*
 * Backs the password recovery page: RecoveryCommand checks connectivity, requires a non-empty,
 * well-formed email and asks RestService to send recovery instructions, then pops the page. Every
 * failure ends in an alert, and IsBusy is cleared on every exit.
 */
using System;
using System.Windows.Input;
using Belvara.utils;
using Belvara.configuration;
using Belvara.services;
using Xamarin.Forms;

namespace Belvara.viewmodels
{
    public class ResetPasswordViewModel : BaseViewModel
    {
        string mail;
        RestService api;

        public string Mail
        {
            set
            {
                mail = value;
                RaiseOnPropertyChange("Mail");
            }
            get { return mail; }
        }

        public ICommand RecoveryCommand
        {
            private set;
            get;
        }

        public ResetPasswordViewModel(Page page) : base(page)
        {
            RecoveryCommand = new Command(AttempRecoveryPassword);
            api = new RestService();
        }
        async void AttempRecoveryPassword()
        {
            try
            {
                if (Functions.IsConnectingToInternet == false)
                {
                    // This alert is not awaited, so the method returns at once; the finally block
                    // still clears IsBusy.
                    DisplayAlert("Aviso!", "No estar conectado a internet!", "Aceptar");
                    return;
                }
                // The empty check runs before the pattern test so the user sees a separate message
                // for a blank field.
                if (String.IsNullOrEmpty(Mail))
                {
                    throw new Exception("El email no debe de estar vacio!");
                }

                if (!Functions.ValidateEmail(Mail))
                    throw new Exception("El email no es valido!");

                IsBusy = true;
                // The confirmation alert and the pop happen only if this request completes without
                // throwing.
                await api.RecuperarContrasena(Mail);
                await DisplayAlert("Aviso", "Te enviamos un email con las instrucciones para recuperar tu contraseña", "Aceptar");
                await PopAsync(true);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Aviso", ex.Message, "Aceptar");
            }
            finally
            {
                IsBusy = false;
            }

        }
    }
}
