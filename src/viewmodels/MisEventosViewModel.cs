/*
 * Backs the list of the user's own events or seminars: the constructor flag chooses which
 * RestService call CargarEventos makes, RefreshCommand runs it again, and selecting an item opens
 * its detail page. EmptyList is set after each load for an empty-state binding.
 */
using Belvara.model;
using Belvara.services;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace Belvara.viewmodels
{
    public class MisEventosViewModel : BaseViewModel
    {
        private List<Eventos> eventos;
        private Eventos selectedevent;
        private bool emptylist;
        private RestService api;
        /// <summary>
        /// Fixed at construction: true loads seminars and false loads events.
        /// </summary>
        bool IsSeminarios;

        public List<Eventos> Eventos
        {
            get
            {
                return eventos;
            }

            set
            {
                eventos = value;
                RaiseOnPropertyChange("Eventos");
            }
        }

        /// <summary>
        /// The last selection is kept and exposed by the getter. A null value is stored and then
        /// ignored without navigation.
        /// </summary>
        public Eventos SelectedEvent
        {
            get
            {
                return selectedevent;
            }
            set
            {
                selectedevent = value;
                if (selectedevent == null)
                    return;
                PushAsync(new views.EventosDetalle(selectedevent));
                
            }
        }


        //Commands
        public ICommand RefreshCommand { get; private set; }

        public bool EmptyList
        {
            get
            {
                return emptylist;
            }

            set
            {
                emptylist = value;
                RaiseOnPropertyChange("EmptyList");
            }
        }

        public MisEventosViewModel(Page page,bool Seminarios) : base(page)
        {
            IsSeminarios = Seminarios;
            api = new RestService();
            Eventos = new List<Eventos>();
            RefreshCommand = new Command(CargarEventos);
        }

        public async void CargarEventos()
        {
            try
            {
                // Offline, the list is cleared so old items are not shown, and an alert is raised.
                if (!utils.Functions.IsConnectingToInternet)
                {
                    Eventos = new List<Eventos>();
                    await DisplayAlert("Aviso!", "No estar conectado a internet!", "Aceptar");
                    return;
                }
                EmptyList = false;
                IsBusy = true;
                if (IsSeminarios)
                {
                    Eventos = await api.GetMisSeminarios();
                }
                else
                {
                    Eventos = await api.GetMisEventos();
                }
                // A null result and a zero-count result both count as empty.
                EmptyList = Eventos == null || Eventos.Count == 0;
            }
            catch(Exception e)
            {
                // The error alert appears only when ValidateTokenException returns true; otherwise
                // the method leaves before logging.
                if (!ValidateTokenException(e))
                    return;

                Console.Write(e.Message);
                await DisplayAlert("Aviso!", "Fallo al cargar eventos, intente mas tarde", "Aceptar");
            }
            IsBusy = false;
        }
    }
}
