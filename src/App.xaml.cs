/*
 * Starts App Center analytics and crash reporting when the app starts. It then picks the first
 * page from a user saved as JSON in the application properties under the "User" key. A stored user
 * becomes Constants.CurrentUser and opens Home; no stored user, or a read that throws, opens
 * Login. Static helpers save and remove that entry when a session begins or ends.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Belvara.configuration;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;
using Belvara.model;
using Belvara.views;

namespace Belvara
{
    public partial class App : Application
	{
		public App ()
		{
			InitializeComponent();
        }

		protected override void OnStart ()
        {
            AppCenter.Start(
              "android=<ANDROID_APP_SECRET>;" +
              "ios=<IOS_APP_SECRET>",
              typeof(Analytics), typeof(Crashes));

            /// Verificar preferencias
            CheckLogin();
        }

        protected override void OnSleep()
        {
        }

        private void CheckLogin()
        {
            Representantes user = null;
            // Any failure while reading the saved user is caught and treated as no user, so a
            // corrupt entry sends the app to Login instead of stopping startup.
            try
            {
                user = GetUserFromPreference();
            }
            catch (Exception e)
            {
                user = null;
                Console.Write(e.Message);
            }

            if (user != null)
            {
                Constants.CurrentUser = user;
                MainPage = new NavigationPage(new Home(true))
                {
                    BarBackgroundColor = (Color)Application.Current.Resources["ColorPrimary"],
                    BarTextColor = Color.White
                };
            }
            else
            {
                MainPage = new NavigationPage(new Login())
                {
                    BarBackgroundColor = (Color)Application.Current.Resources["ColorPrimary"],
                    BarTextColor = Color.White
                };
            }
        }

        protected override void OnResume ()
        {
        }

        /// <summary>
        /// Guarda el usuario en las propiedades de la aplicación
        /// </summary>
        /// <param name="user">usuario actual</param>
        public static void SaveUserToPreference(Representantes user)
        {
            var currentApp = Application.Current;
            // Properties.Add throws if "User" is already present, so any saved user must be
            // removed with RemoveUserFromPreference before a new one is saved.
            currentApp.Properties.Add("User", JsonConvert.SerializeObject(user));
            // The save is not awaited, so this method returns before the properties are written.
            currentApp.SavePropertiesAsync();
        }

        /// <summary>
        /// Obtine el objeto usuario desde las propiedades de la aplicación
        /// </summary>
        /// <returns>usuario</returns>
        private Representantes GetUserFromPreference()
        {
            var currentApp = Application.Current;
            if (currentApp.Properties.ContainsKey("User"))
            {
                // Reads back the JSON string written by SaveUserToPreference; malformed JSON
                // throws here and is handled by CheckLogin's catch.
                return JsonConvert.DeserializeObject<Representantes>(currentApp.Properties["User"].ToString());
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Elimina el usuario de las propiedades de la aplicación. Usado cuando se cierra la sesión
        /// </summary>
        /// <returns>'True' si se eliminó el usuario con exito</returns>
        public static bool RemoveUserFromPreference()
        {
            var currentApp = Application.Current;
            if (currentApp.Properties.ContainsKey("User"))
            {
                return currentApp.Properties.Remove("User");
            }
            else
            {
                return false;
            }
        }
    }
}
