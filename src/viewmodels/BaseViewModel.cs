/*
 * Base for page view models: wraps the page it is built with to show alerts and to push and pop
 * pages, and raises PropertyChanged so bindings refresh. Session state lives in static fields
 * (DatosGenerales here, CurrentUser in Constants), which every view model sees. On a
 * TokenException, that state is cleared and the app returns to login.
 */
using Belvara.configuration;
using Belvara.model;
using Belvara.utils;
using Belvara.views;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Belvara.viewmodels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        #region OBSERVABLE PROPERTIES
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Static, so one value is shared by all view models; LogOut resets it to null.
        /// </summary>
        public static Generales DatosGenerales;

        bool isbusy;
        public bool IsBusy
        {
            get { return isbusy; }
            set
            {
                isbusy = value;
                RaiseOnPropertyChange("IsBusy");
            }
        }
        public string AppVersionDescription
        {
            get { return "Belvara v" + Functions.AppVersion(); }
        }
        public string CurrentUserName
        {
            get
            {
                // With no signed-in user, bindings get an empty string instead of a null
                // dereference.
                if(Constants.CurrentUser == null)
                {
                    return "";
                }
                return Constants.CurrentUser.repNombreCompleto;
            }
        }

        #endregion

        INavigation Navigation { get;  set; }
        Page page { get; set; }

        public BaseViewModel(Page page)
        {
            // Navigation is read from the page once, here; a null page throws at this line.
            Navigation=page.Navigation;
            this.page = page;
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return page.DisplayAlert(title, message, cancel);
        }
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return page.DisplayAlert(title, message, accept, cancel);
        }

        #region METHODOS PARA NAVEGAR ENTRE PANTALLAS
        public Task PushAsync(Page page)
        {
            return Navigation.PushAsync(page);
        }
        public Task PushModalAsync(Page page)
        {
            return Navigation.PushModalAsync(page);
        }
        /// <summary>
        /// Pops without animation unless asked otherwise.
        /// </summary>
        public Task PopAsync(bool animate=false)
        {
            return Navigation.PopAsync(animate);
        }
        public Task PopModalAsync(bool animate)
        {
            return Navigation.PopModalAsync(animate);
        }
        #endregion
        #region METHODOS DE NOTIFICACION DE CAMBIOS EN LAS PROPIEDADES
        public void RaiseOnPropertyChange([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the null-conditional skips the call, so raising is harmless
            // before binding.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool ValidateTokenException(Exception e)
        {
            // Exact type match: a subclass of TokenException falls through and returns true, with
            // nothing logged out.
            if (e.GetType() == typeof(TokenException))
            {
                Constants.InvalidToken = true;
                LogOut();
                return false;
            }
            return true;
        }

        protected void LogOut()
        {
            // Clears the session first, then replaces MainPage with a new stack rooted at Login,
            // dropping every page pushed before.
            Constants.CurrentUser = null;
            DatosGenerales = null;
            App.RemoveUserFromPreference();
            Application.Current.MainPage = new NavigationPage(new Login());
        }

        #endregion
    }
}
