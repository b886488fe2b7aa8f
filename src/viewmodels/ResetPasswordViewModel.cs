using System;
using System.Windows.Input;
using Belvara.utils;
using Belvara.configuration;
using Xamarin.Forms;

namespace Belvara.viewmodels
{
    public class ResetPasswordViewModel : BaseViewModel
    {
        string mail;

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
        }
        void AttempRecoveryPassword()
        {
            try
            {
                if (Functions.IsConnectingToInternet == false)
                {
                    DisplayAlert("Aviso!", "No estar conectado a internet!", "Aceptar");
                    return;
                }
                if (String.IsNullOrEmpty(Mail))
                {
                    throw new Exception("El email no debe de estar vacio!");
                }

                if (!Functions.ValidateEmail(Mail))
                    throw new Exception("El email no es valido!");

                IsBusy = true;



            }
            catch (Exception ex)
            {
                DisplayAlert("Aviso", ex.Message, "Aceptar");
            }
            finally
            {
                IsBusy = false;
            }

        }
    }
}
