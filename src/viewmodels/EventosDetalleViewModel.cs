/*
 * Backs an event detail screen: it shows one Eventos, reports whether the current user is
 * registered for it, and lets the user register or unregister through RestService. BindAsistencia
 * loads the registration state. AsistirCommand and NoAsistirCommand both end in
 * MarcarAsistenciaEvento, which posts the change, schedules or cancels a local reminder, and
 * updates AsistenciaValidada. Setting AsistenciaValidada raises notifications for the text color
 * and indicator visibility, whose getters derive from it.
 */
using Belvara.configuration;
using Belvara.enums;
using Belvara.model;
using Belvara.model.Internal;
using Belvara.services;
using Plugin.Connectivity;
using Plugin.LocalNotifications;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Belvara.viewmodels
{
    public class EventosDetalleViewModel : BaseViewModel
    {
        private Eventos evento;
        private RestService api;
        private bool asistenciavalidada;

        public Eventos Evento
        {
            get
            {
                return evento;
            }

            set
            {
                evento = value;
                RaiseOnPropertyChange("Evento");
            }
        }
        //Commands
        public ICommand AsistirCommand { get; private set; }
        public ICommand NoAsistirCommand { get; private set; }
        /// <summary>
        /// The assignments to the two dependent properties pass placeholder values only to raise
        /// their notifications; their getters read this field.
        /// </summary>
        public bool AsistenciaValidada
        {
            get
            {
                return asistenciavalidada;
            }
            set
            {
                asistenciavalidada = value;
                TextColorAsistirasAlEvento = "";
                AsistirasEventoIndicatorVisibility = true;
            }
        }

        public string TextColorAsistirasAlEvento
        {
            get
            {
                // The registered state gets the first color and the unregistered state the second;
                // the bound text color follows AsistenciaValidada.
                return AsistenciaValidada ? "#018c85" : "#616161";
            }
            set
            {
                RaiseOnPropertyChange("TextColorAsistirasAlEvento");
            }
        }

        public bool AsistirasEventoIndicatorVisibility
        {
            get
            {
                return AsistenciaValidada;
            }
            set
            {
                RaiseOnPropertyChange("AsistirasEventoIndicatorVisibility");
            }
        }


        public EventosDetalleViewModel(Page page, Eventos evento) : base(page)
        {
            Evento = evento;
            AsistirCommand = new Command(MarcarAsistenciaEnEvento);
            NoAsistirCommand = new Command(DesmarcarAsistenciaEnEvento);
            api = new RestService();
        }

        /// <summary>
        /// It does nothing when offline or busy. Items whose evenTipo is TipoEvento.Evento are
        /// checked on the server; any other type is treated as already registered without a call.
        /// </summary>
        public async void BindAsistencia()
        {
            try
            {
                if (!utils.Functions.IsConnectingToInternet)
                    return;

                if (IsBusy)
                    return;

                IsBusy = true;
                if (Evento.evenTipo==(int)TipoEvento.Evento)
                {
                    AsistenciaValidada = await api.ValidarAsistenciaEvento(evento.evenId);
                }
                else
                {
                    AsistenciaValidada = true;

                }
            }
            catch (Exception e)
            {
                // The state is reset to false only when ValidateTokenException returns true;
                // otherwise the method leaves at once.
                if (!ValidateTokenException(e))
                    return;
                Console.Write(e.Message);
                AsistenciaValidada = false;

            }
            IsBusy = false;
        }

        void MarcarAsistenciaEnEvento()
        {
            MarcarAsistenciaEvento(true);
        }

        async void DesmarcarAsistenciaEnEvento()
        {
            // The question uses "evento" or "seminario" by type, and a "No" answer leaves the
            // registration untouched.
            if (!await DisplayAlert("Aviso!", $"Esta seguro que no desea asistir a este {(Evento.evenTipo == (int)TipoEvento.Evento ? "evento?" : "seminario?")}", "Si", "No"))
                return;
            MarcarAsistenciaEvento(false);
        }
        async void MarcarAsistenciaEvento(bool asistir)
        {
            // Unregistering while not registered is ignored. Registering is allowed even when the
            // user is already registered.
            if ((!AsistenciaValidada && !asistir)||IsBusy)
                return;
            if(!utils.Functions.IsConnectingToInternet)
            {
                await DisplayAlert("Aviso!", "No estar conectado a internet!", "Aceptar");
                return;
            }
            try
            {
                IsBusy = true;
                var pon = new EventosPonchar();
                pon.evenId = Evento.evenId;
                // The request needs Constants.CurrentUser to be set, since repId is read from it.
                pon.repId = Constants.CurrentUser.repId;
                pon.evenAsistira = asistir;
                pon.evenComentario = "N/A";

                if (asistir)
                {
                    await api.EventoMarcarAsistencia(pon);
                    // The reminder fires 45 minutes before FechaInicioObj, so a 10:00 start gives
                    // a 9:15 reminder; evenId is the notification id, which lets the unregister
                    // branch cancel the same notification.
                    Plugin.LocalNotifications.CrossLocalNotifications.Current.Show("Recordatorio", evento.evenNombre, evento.evenId, evento.FechaInicioObj - TimeSpan.FromMinutes(45));
                }
                else
                {
                    await api.EventoEliminarAsistencia(Evento.evenId);
                    Plugin.LocalNotifications.CrossLocalNotifications.Current.Cancel(evento.evenId);

                }
                AsistenciaValidada = asistir;
                // After unregistering from a non-Evento item, the page is closed instead of
                // staying on the now-unregistered detail.
                if(!asistir&&Evento.evenTipo!=(int)TipoEvento.Evento)
                {
                    await PopAsync();
                }
            }
            catch(Exception e)
            {
                // When ValidateTokenException returns true, the exception message is shown as is
                // in the alert.
                if (!ValidateTokenException(e))
                    return;
                await DisplayAlert("Aviso!", e.Message, "Aceptar");

            }
            IsBusy = false;
        }
    }
}
