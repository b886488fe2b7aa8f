/*
 * Backs the profile editing page for the signed-in user. The constructor starts Representante from
 * Constants.CurrentUser.Copy(), parses its birth date and begins loading countries; picking a
 * country loads its towns, and each list preselects the entry matching the user's stored id.
 * SaveCommand checks the form, hashes a new password if one was given, fills the audit fields and
 * sends the record through RestService; only after that call returns without an error does it
 * become Constants.CurrentUser and the page pops. The save and both loaders share the base IsBusy
 * flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using Belvara.model;
using Belvara.services;
using Belvara.configuration;
using Belvara.utils;
using Belvara.views;
using Xamarin.Forms.Xaml;


namespace Belvara.viewmodels
{
    public class ProfileViewModel : BaseViewModel
    {
        Representantes representante;
        /// <summary>
        /// Both password fields are optional; leaving both blank keeps the stored password
        /// untouched.
        /// </summary>
        string confirmedpassword;
        string userpassword;

        RestService api;
        public Representantes Representante
        {
            set { representante = value; RaiseOnPropertyChange("Representante"); }
            get { return representante; }
        }
        public string ConfirmedPassword
        {
            set { confirmedpassword = value; RaiseOnPropertyChange("ConfirmedPassword"); }
            get { return confirmedpassword; }
        }
        public string UserPassword
        {
            set { userpassword = value; RaiseOnPropertyChange("UserPassword"); }
            get { return userpassword; }
        }

        public ICommand SaveCommand
        {
            private set;
            get;
        }
        public ICommand QrCommand
        {
            private set;
            get;
        }

        ObservableCollection<Pais> paises;
        ObservableCollection<Pueblo> pueblos;
        Pais currentpais;
        Pueblo currentpueblo;

        public ObservableCollection<Pais> Paises { get { return paises; } set { paises = value; RaiseOnPropertyChange("Paises"); } }
        public ObservableCollection<Pueblo> Pueblos { get { return pueblos; } set { pueblos = value; RaiseOnPropertyChange("Pueblos"); } }

        /// <summary>
        /// The setter starts CargarPueblos before raising the change, so each country selection,
        /// including the automatic one in CargarPaises, fires a town request that finishes after
        /// the setter has returned.
        /// </summary>
        public Pais CurrentPais
        {
            get
            {
                return currentpais;
            }
            set
            {
                currentpais = value;
                CargarPueblos();
                RaiseOnPropertyChange("CurrentPais");
            }
        }
        public Pueblo CurrentPueblo
        {
            get
            {
                return currentpueblo;
            }
            set
            {
                currentpueblo = value;
                RaiseOnPropertyChange("CurrentPueblo");
            }
        }

        public ProfileViewModel(Page page) : base(page)
        {
            Representante = Constants.CurrentUser.Copy();
            try
            {
                // A birth date string that cannot be parsed leaves FechaNacimiento at its previous
                // value and is only logged.
                Representante.FechaNacimiento = DateTime.Parse(Representante.repFechaNacimiento);
            }
            catch (Exception ec)
            {
                Console.Write(ec.Message);
            }

            SaveCommand = new Command(GuardarCambios);
            QrCommand = new Command(GoQr);

            api = new RestService();
            // CargarPaises is async void, so the constructor returns while the countries are still
            // loading.
            CargarPaises();
        }
        void GoQr()
        {
            // The busy guard stops a second tap from pushing the QR page twice.
            if (IsBusy == true)
                return;
            IsBusy = true;
            try
            {
                PushAsync(new MyQR());
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
            }
            IsBusy = false;
        }
        /// <summary>
        /// Each validation failure throws, so a single catch shows the message in an alert; the
        /// connectivity check comes first and returns without touching IsBusy.
        /// </summary>
        async void GuardarCambios()
        {
            try
            {
                if (Functions.IsConnectingToInternet == false)
                {
                    await DisplayAlert("Aviso!", "No estar conectado a internet!", "Aceptar");
                    return;
                }
                if (IsBusy == true)
                    return;
                if (string.IsNullOrWhiteSpace(representante.repNombre))
                {
                    throw new Exception("El nombre no puede estar vacio");
                }

                if (string.IsNullOrWhiteSpace(representante.repApellidos))
                {
                    throw new Exception("Los apellidos no puede estar vacio");
                }

                if (string.IsNullOrWhiteSpace(representante.RepZipCode))
                {
                    throw new Exception("Debes indicar el codigo postar");
                }

                // Password rules: both blank leaves the password alone, exactly one blank is an
                // error, and two equal values store their MD5 hex digest.
                if (string.IsNullOrWhiteSpace(UserPassword) == false && string.IsNullOrWhiteSpace(ConfirmedPassword))
                {
                    throw new Exception("Debes de confirmar la contraseña");
                }

                if (string.IsNullOrWhiteSpace(ConfirmedPassword) == false && string.IsNullOrWhiteSpace(UserPassword))
                {
                    throw new Exception("Debes de especificar la contraseña");
                }

                if (string.IsNullOrWhiteSpace(UserPassword) == false && string.IsNullOrWhiteSpace(ConfirmedPassword) == false)
                {
                    if (UserPassword != ConfirmedPassword)
                    {
                        throw new Exception("Las contraseñas no coinciden");
                    }
                    representante.repUserPassword = Functions.ToMd5(UserPassword);
                }

                IsBusy = true;
                // Id and audit fields always come from the signed-in user, not from anything
                // edited on the page.
                representante.repId = Constants.CurrentUser.repId;
                representante.fechaActualizacion = Functions.CurrentDate();
                representante.actualizadoPor = Constants.CurrentUser.repUserName;
                // Without a selection in a list, the previously stored id is kept.
                representante.pueId = currentpueblo != null ? currentpueblo.pueId : representante.pueId;
                representante.paiId = currentpais != null ? currentpais.paiId : representante.paiId;
                try
                {
                    // Converts the picker's DateTime back into the string field the service
                    // receives.
                    representante.repFechaNacimiento = representante.FechaNacimiento.ToString("yyyy-MM-dd");
                }
                catch (Exception eu)
                {
                    Console.Write(eu.Message);
                }

                await api.ActualizarDatosUsuario(representante);
                // Reached only when ActualizarDatosUsuario does not throw; on failure the catch
                // shows the error and Constants.CurrentUser is not reassigned, though
                // representante already holds the edited values.
                Constants.CurrentUser = representante;
                await DisplayAlert("Exito", "Datos actualizados correctamente", "Aceptar");
                await PopAsync(true);


            }
            catch (Exception e)
            {
                await DisplayAlert("Aviso!", e.Message, "Aceptar");
            }
            // Runs after success and after any caught error, but not after the early returns.
            IsBusy = false;
        }
        /// <summary>
        /// Loads the country list and selects the one whose paiId matches the user's; that
        /// selection chains into CargarPueblos. Errors are passed to the base
        /// ValidateTokenException and logged, and no alert is shown.
        /// </summary>
        async void CargarPaises()
        {
            try
            {
                if (Functions.IsConnectingToInternet == false)
                {
                    return;
                }
                IsBusy = true;
                Paises = new ObservableCollection<Pais>(await api.GetPaises());
                if (paises == null)
                    return;

                foreach (Pais pais in paises)
                {
                    if (pais.paiId == representante.paiId)
                    {
                        CurrentPais = pais;
                        break;
                    }
                }
            }
            catch (Exception ec)
            {
                ValidateTokenException(ec);
                Console.Write(ec.Message);
            }
            // The towns load started from the CurrentPais setter also sets IsBusy, and this line
            // can clear it while that load is still running.
            IsBusy = false;
        }
        async void CargarPueblos()
        {
            try
            {
                if (Functions.IsConnectingToInternet == false)
                {
                    return;
                }
                IsBusy = true;
                // If CurrentPais has been set to null, reading paiId throws and the catch below
                // handles it.
                Pueblos = new ObservableCollection<Pueblo>(await api.GetPueblosFromPais(currentpais.paiId));
                if (pueblos == null)
                    return;

                foreach (Pueblo pueblo in pueblos)
                {
                    // Preselects the town whose pueId matches the user's stored value; if none
                    // matches, CurrentPueblo keeps its previous value.
                    if (pueblo.pueId == representante.pueId)
                    {
                        CurrentPueblo = pueblo;
                        break;
                    }
                }
            }
            catch (Exception ec)
            {
                ValidateTokenException(ec);
                Console.Write(ec.Message);
            }
            IsBusy = false;
        }
    }
}
