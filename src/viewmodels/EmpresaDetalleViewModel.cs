/*
 * Backs a detail screen for one Empresa: it keeps the company passed to the constructor, loads
 * that company's events from RestService into Eventos, opens the company web site in an in-app
 * browser page, and opens an event's detail page when one is selected. The constructor only sets
 * an empty list, so the view must call CargarEventos to fill it. IsBusy, from BaseViewModel, makes
 * selection and web-site opening ignore taps that arrive while one of them is running.
 */
using Belvara.model;
using Belvara.services;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Belvara.viewmodels
{
    public class EmpresaDetalleViewModel : BaseViewModel
    {
        private List<Eventos> eventos;
        private RestService api;
        /// <summary>
        /// The setter raises change notification, so a bound list refreshes whenever a whole new
        /// list is assigned, as CargarEventos does.
        /// </summary>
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
        /// Write-only: a list bound to this pushes the event detail page on selection, and ignores
        /// null (a cleared selection) and taps while busy.
        /// </summary>
        public Eventos SelectedEvent
        {
            set
            {
                if (value == null || IsBusy)
                {
                    return;
                }

                IsBusy = true;
                try
                {
                    // PushAsync is not awaited, so IsBusy is cleared as soon as the push starts,
                    // not when the new page is shown.
                    PushAsync(new views.EventosDetalle(value));
                }
                catch (Exception e)
                {
                    Console.Write(e.Message);
                }
                IsBusy = false;
            }
        }

        public Empresa Empresa { get; private set; }
        /// <summary>
        /// Computed from Eventos, so a null or zero-count list reads as empty; the setter ignores
        /// its value and only raises the notification so bindings re-read the computed result.
        /// </summary>
        public bool EmptyList
        {
            get
            {
                return Eventos == null || Eventos.Count == 0;
            }
            set
            {
                RaiseOnPropertyChange("EmptyList");
            }
        }

        public EmpresaDetalleViewModel(Page page, Empresa empresa) : base(page)
        {
            Empresa = empresa;
            Eventos = new List<Eventos>();
            api = new RestService();
        }


        public void OpenEmpWebSite()
        {
            if (IsBusy || string.IsNullOrWhiteSpace(Empresa.empWebSite))
                return;

            IsBusy = true;

            try
            {
                var url = Empresa.empWebSite;
                if (!url.Contains("http://") && !url.Contains("https://"))
                    url = "http://" + Empresa.empWebSite;

                PushAsync(new views.BrowserPage("Belvara", url));
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
                DisplayAlert("Aviso!", "Error abriendo el sitio web de la empresa, por favor intente mas tarde", "Aceptar");
            }
            IsBusy = false;
        }

        /// <summary>
        /// Offline, it only shows an alert; otherwise it fetches the events for Empresa.empId. On
        /// failure the alert appears only when ValidateTokenException returns true, and the message
        /// is always written to the console.
        /// </summary>
        public async void CargarEventos()
        {
            try
            {
                if (!utils.Functions.IsConnectingToInternet)
                {
                    await DisplayAlert("Aviso!", "No estar conectado a internet!", "Aceptar");
                    return;
                }
                IsBusy = true;
                // Assigning EmptyList does not store anything; it only makes bindings re-read the
                // computed value.
                EmptyList = false;
                Eventos = await api.GetEventosByEmpresa(Empresa.empId);
                EmptyList = false;
            }
            catch (Exception e)
            {
                if (ValidateTokenException(e))
                    await DisplayAlert("Aviso!", "Fallo al cargar eventos, intente mas tarde", "Aceptar");
                Console.Write(e.Message);
            }
            IsBusy = false;
        }
    }
}
