/*
 * Drives the main screen: a tabbed search over events or companies, a filter panel, a side drawer
 * menu and QR check-in. Changing CurrentTabFilter adjusts SearchArgs for the tab and calls
 * BuscarEventos, which fetches either Empresas by name or Eventos by SearchArgs and recomputes
 * EmptyList. Picking a drawer item through SelectedMenuItem opens a page, logs out or starts the
 * scanner, then invokes the OnCloseDrawer callback given to the constructor. Scanned QR text flows
 * from GoScanQr to PoncharEvento, which parses it as an event id and posts an attendance punch.
 * IsBusy from BaseViewModel keeps these actions from overlapping.
 */
using Belvara.configuration;
using Belvara.enums;
using Belvara.model;
using Belvara.model.Internal;
using Belvara.services;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using MenuItem = Belvara.model.Internal.MenuItem;

namespace Belvara.viewmodels
{
    public class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared search criteria: the tab logic, FiltrarFechas and EndDate write into it, and
        /// BuscarEventos sends it, so it must exist before any of them run.
        /// </summary>
        private EventosBuscarArgs searchargs;
        private List<Eventos> eventos;
        private List<Empresa> empresas;
        private bool emptylist;
        private bool filtrarfechas;
        private HomeTab currenttabfilter;
        private RestService api;
        private MenuItem selectedmenuitem;
        private bool showingfilter;


        public EventosBuscarArgs SearchArgs
        {
            get
            {
                return searchargs;
            }

            set
            {
                searchargs = value;
                RaiseOnPropertyChange("SearchArgs");
            }
        }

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
        public List<Empresa> Empresas
        {
            get
            {
                return empresas;
            }

            set
            {
                empresas = value;
                RaiseOnPropertyChange("Empresas");
            }
        }

        public ObservableCollection<MenuItem> MenuSource { get; private set; }

        /// <summary>
        /// The setter also assigns EmptyEvenListOrEmpresa, but only to raise that property's
        /// notification; its getter combines EmptyList with IsEmpresa.
        /// </summary>
        public bool EmptyList
        {
            get
            {
                return emptylist;
            }

            set
            {
                emptylist = value;
                EmptyEvenListOrEmpresa = value;
                RaiseOnPropertyChange("EmptyList");
            }
        }
        /// <summary>
        /// True when the list is empty or the Empresas tab is active; the setter ignores its value
        /// and only notifies.
        /// </summary>
        public bool EmptyEvenListOrEmpresa
        {
            get
            {
                return EmptyList || IsEmpresa;
            }
            set
            {
                RaiseOnPropertyChange("EmptyEvenListOrEmpresa");
            }
        }

        /// <summary>
        /// The flag is copied into SearchArgs.EnableDates, so the next search uses or ignores the
        /// date range to match.
        /// </summary>
        public bool FiltrarFechas
        {
            get
            {
                return filtrarfechas;
            }

            set
            {
                filtrarfechas = value;
                SearchArgs.EnableDates = value;
                RaiseOnPropertyChange("FiltrarFechas");
            }
        }

        /// <summary>
        /// Derived from CurrentTabFilter; assigning any value changes nothing and only raises
        /// notifications for this property and EmptyEvenListOrEmpresa.
        /// </summary>
        public bool IsEmpresa
        {
            get
            {
                return CurrentTabFilter == HomeTab.Empresas;
            }

            set
            {
                EmptyEvenListOrEmpresa = value;
                RaiseOnPropertyChange("IsEmpresa");
            }
        }

        /// <summary>
        /// An end date earlier than SearchArgs.StartDate is rejected with an alert, and the setter
        /// returns without storing or notifying. With a start on the 10th, picking the 8th leaves
        /// the previous end date in place.
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                return SearchArgs.EndDate;
            }

            set
            {
                if (value.CompareTo(SearchArgs.StartDate) < 0)
                {
                    DisplayAlert("Aviso!", "La fecha final no puede ser menor a la fecha de inicio!", "Aceptar");
                    return;
                }
                SearchArgs.EndDate = value;
                RaiseOnPropertyChange("EndDate");
            }
        }

        //Commands
        public ICommand ShowFiltersCommand { get; private set; }
        public ICommand GoCheckIn { get; private set; }
        public ICommand SearchCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }
        public ICommand GoNotificacionesCommand { get; private set; }

        #region Filter Tabs
        /// <summary>
        /// The Empresas tab gets the supplier prompt; every other value, including any tab not
        /// listed, falls to default and gets the event prompt.
        /// </summary>
        public string FilterPlaceHolder
        {
            get
            {
                switch (CurrentTabFilter)
                {
                    case HomeTab.Empresas:
                        return "Nombre del suplidor";
                    default:
                    case HomeTab.Cerca:
                    case HomeTab.Todos:
                        return "Nombre o lugar del evento";
                }
            }

            set
            {
                RaiseOnPropertyChange("FilterPlaceHolder");
            }
        }

        /// <summary>
        /// The new tab is stored first, so IsEmpresa and FilterPlaceHolder already read it when
        /// their notifications fire. The false and empty assignments only trigger those
        /// notifications. The list is then reloaded for the tab.
        /// </summary>
        public HomeTab CurrentTabFilter
        {
            get
            {
                return currenttabfilter;
            }

            set
            {
                currenttabfilter = value;
                IsEmpresa = false;
                FilterPlaceHolder = "";
                ReloadListByFilterTab();
                RaiseOnPropertyChange("CurrentTabFilter");
            }
        }
        #endregion
        /// <summary>
        /// Setting an item runs its menu action right after the notification, so binding the
        /// drawer's selection here is enough to act on a tap.
        /// </summary>
        public MenuItem SelectedMenuItem
        {
            get
            {
                return selectedmenuitem;
            }

            set
            {
                selectedmenuitem = value;
                RaiseOnPropertyChange("SelectedMenuItem");
                OnOptionMenuItemSelected();
            }
        }
        /// <summary>
        /// Write-only: a null value, such as a cleared selection, is ignored; any other event opens
        /// its detail page.
        /// </summary>
        public Eventos SelectedEvent
        {
            set
            {
                if (value == null)
                    return;
                PushAsync(new views.EventosDetalle(value));
            }
        }
        public bool ShowingFilters {
            get
            {
                return showingfilter;
            }
            set
            {
                showingfilter = value;
                RaiseOnPropertyChange("ShowingFilters");
            }
        }
        /// <summary>
        /// Write-only, like SelectedEvent: null is ignored and a company opens its detail page.
        /// </summary>
        public Empresa SelectedEmpresa {
            set
            {
                if (value == null)
                    return;
                PushAsync(new views.EmpresaDetalle(value));
            }
        }



        /// <summary>
        /// Supplied by the owning page and invoked after each menu selection that gets past the
        /// early checks; it may be null, hence the ?. call.
        /// </summary>
        Action OnCloseDrawer;
        /// <summary>
        /// Both SearchCommand and RefreshCommand run BuscarEventos. SearchArgs is created here
        /// before any binding can reach FiltrarFechas or EndDate, which read it.
        /// </summary>
        public HomeViewModel(Page page,Action OnCloseDrawer) : base(page)
        {
            this.OnCloseDrawer = OnCloseDrawer;
            Eventos = new List<Eventos>();
            Empresas = new List<Empresa>();
            SearchArgs = new EventosBuscarArgs();
            ShowFiltersCommand = new Command(ShowHideFilters);
            GoCheckIn = new Command(GoScanQr);
            SearchCommand = new Command(BuscarEventos);
            RefreshCommand = new Command(BuscarEventos);
            GoNotificacionesCommand = new Command(GoNotificaciones);
            
            api = new RestService();
            OnCreateMenuSource();
        }

        /// <summary>
        /// Flips the filter panel between shown and hidden; BuscarEventos also calls it to close
        /// the panel after a search.
        /// </summary>
        void ShowHideFilters()
        {
            if (ShowingFilters)
            {
                ShowingFilters = false;
                return;
            }
            ShowingFilters = true;
        }
        void GoNotificaciones()
        {
        }
        /// <summary>
        /// The scanner reads QR codes only, uses the rear camera, and tries inverted
        /// (light-on-dark) codes and a harder decode. IsBusy is released once the page push starts;
        /// the scan result arrives later through the handler.
        /// </summary>
        public void GoScanQr()
        {
            if (!utils.Functions.IsConnectingToInternet)
            {
                DisplayAlert("Aviso!", "No estar conectado a internet!", "Aceptar");
                return;
            }
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                var options = new MobileBarcodeScanningOptions
                {
                    TryHarder = true,
                    AutoRotate = false,
                    TryInverted = true,
                    UseFrontCameraIfAvailable = false,
                    PossibleFormats = new List<BarcodeFormat>() { ZXing.BarcodeFormat.QR_CODE }
                };

                var scannerPage = new ZXingScannerPage(options)
                {
                    Title = "Belvara"
                };

                // The handler stops the camera, strips every '*' from the text (so "*123*" becomes
                // "123"), and passes the result to PoncharEvento. Null text is passed on as null
                // and then fails the integer parse there.
                scannerPage.OnScanResult += (result) =>
                {
                    scannerPage.IsScanning = false;
                    var ret = result.Text;
                    if (result.Text != null)
                    {
                        ret = result.Text.Replace("*", "");
                    }
                    PoncharEvento(ret);
                };
                PushAsync(scannerPage);
            }
            catch (Exception e)
            {
                ValidateTokenException(e);
                Console.Write(e.Message);
            }
            IsBusy = false;

        }

        /// <summary>
        /// Separators have no title or icon and use their own negative ItemIds, -1 and -2, so each
        /// entry in the collection has a different id.
        /// </summary>
        void OnCreateMenuSource()
        {
            MenuSource = new ObservableCollection<MenuItem>()
            {
                new MenuItem(){Title="Cuenta",Icon="ic_account_circle_black_24dp",ItemId=(int)MenuItemId.Cuenta},
                new MenuItem(){Title="Mi Plan",Icon="ic_date_range_black_24dp",ItemId=(int)MenuItemId.MiPlan},
                new MenuItem(){Title="Mis Seminarios",Icon="ic_local_activity_black_24dp",ItemId=(int)MenuItemId.MisSeminarios},
                new MenuItem(){Title="Check in",Icon="ic_crop_free_black_24dp",ItemId=(int)MenuItemId.Checkin},
                new MenuItem(){IsSeparator=true,ItemId=-1},
                new MenuItem(){Title="Ofertas",Icon="ic_local_offer_black_24dp",ItemId=(int)MenuItemId.Ofertas},
                new MenuItem(){Title="Quienes somos",Icon="ic_supervisor_account_black_24dp",ItemId=(int)MenuItemId.QuienesSomos},
                new MenuItem(){Title="Acerca de esta App",Icon="ic_label_black_24dp",ItemId=(int)MenuItemId.AcercaDeApp},
                new MenuItem(){IsSeparator=true,ItemId=-2},
                new MenuItem(){Title="Cerrar sesión",Icon="ic_lock_black_24dp",ItemId=(int)MenuItemId.CerrarSesion},
            };
        }
        //Checking user
        public async void VerifyUser()
        {
            // The stored credentials are sent to LogIn again, and Constants.CurrentUser is
            // replaced with the result. The user is logged out when offline, when there is no
            // current user, when LogIn returns null, or on any exception.
            try
            {
                if(utils.Functions.IsConnectingToInternet&& Constants.CurrentUser!=null)
                {
                    Constants.CurrentUser = await api.LogIn(Constants.CurrentUser.repUserName,Constants.CurrentUser.repUserPassword);
                    if(Constants.CurrentUser==null)
                    {
                        LogOut();
                        return;
                    }
                }
                else
                {
                    LogOut();
                }
            }
            catch(Exception e)
            {
                Console.Write(e.Message);
                LogOut();
            }
        }

        //Methods
        async void OnOptionMenuItemSelected()
        {

            // The null check also covers the moment the selection is cleared.
            if (SelectedMenuItem == null||IsBusy)
                return;
            // Log out works offline; every other item needs a connection first.
            if (SelectedMenuItem.ItemId != (int)MenuItemId.CerrarSesion && !utils.Functions.IsConnectingToInternet)
            {
                await DisplayAlert("Aviso!", "No estas conectado a internet!", "Aceptar");
                return;
            }

            IsBusy = true;
            try
            {
                switch ((MenuItemId)SelectedMenuItem.ItemId)
                {
                    case MenuItemId.CerrarSesion:
                        LogOut();
                        // The current page is popped without animation after logging out.
                        await PopAsync(false);
                        break;
                    case MenuItemId.MiPlan:
                        await PushAsync(new views.MisEventos(false));
                        break;
                    case MenuItemId.Checkin:
                        // IsBusy is released before the call because GoScanQr returns at once
                        // while IsBusy is true.
                        IsBusy = false;
                        GoScanQr();
                        break;
                    case MenuItemId.Cuenta:
                        await PushAsync(new views.Profile2());
                        break;
                    case MenuItemId.AcercaDeApp:
                        // A non-blank link3 opens in the in-app browser; otherwise the built-in
                        // about page is shown. Ofertas and QuienesSomos, below, do nothing when
                        // their link is blank.
                        if (!string.IsNullOrWhiteSpace(DatosGenerales.link3))
                        {
                            await PushAsync(new views.BrowserPage("Acerca de esta app", DatosGenerales.link3));
                        }
                        else
                            await PushAsync(new views.AboutPage());
                        break;
                    case MenuItemId.MisSeminarios:
                        await PushAsync(new views.MisEventos(true));
                        break;
                    case MenuItemId.Ofertas:
                        if (!string.IsNullOrWhiteSpace(DatosGenerales.link1))
                        {
                            await PushAsync(new views.BrowserPage("Ofertas", DatosGenerales.link1));
                        }
                        break;
                    case MenuItemId.QuienesSomos:
                        if (!string.IsNullOrWhiteSpace(DatosGenerales.link2))
                        {
                            await PushAsync(new views.BrowserPage("Quienes somos", DatosGenerales.link2));
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
            }

            IsBusy = false;

            // The drawer closes after each handled selection, including one that threw, but not
            // after the busy or offline early returns.
            OnCloseDrawer?.Invoke();
        }
        /// <summary>
        /// The work runs on the main thread through Device.BeginInvokeOnMainThread, so the page pop
        /// and the alerts happen there. The scanner page is popped before any check, so it closes
        /// even when the punch fails.
        /// </summary>
        void PoncharEvento(string evenId)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await PopAsync();
                    if (!utils.Functions.IsConnectingToInternet)
                    {
                        await DisplayAlert("Aviso!", "No estar conectado a internet!", "Aceptar");
                        return;
                    }
                    if (IsBusy)
                        return;
                    IsBusy = true;
                    // Text that is not an integer becomes an exception, so its message is shown
                    // through the same alert path as server failures.
                    if (!int.TryParse(evenId, out int id))
                        throw new Exception("No se encontro el evento para esta fecha");

                    var pon = new EventosPonchar();
                    pon.repId = Constants.CurrentUser.repId;
                    pon.evenAsistira = true;
                    pon.evenPonchado = true;
                    // The punch marks the user as both attending and checked in for the scanned
                    // event.
                    pon.evenId = id;



                    // A false result is turned into an exception below, so server rejection and
                    // thrown errors end in the same catch.
                    var result = await api.EventoPonchar(pon);

                    if (result)
                    {
                        await DisplayAlert("Exito", "Asistencia marcada correctamente", "Aceptar");
                    }
                    else
                    {
                        throw new Exception("Error marcando asistencia en el evento, por favor intente de nuevo.");
                    }

                }
                catch (Exception e)
                {
                    // When ValidateTokenException returns false, no alert is shown and the method
                    // leaves after releasing IsBusy.
                    if (!ValidateTokenException(e))
                    {
                        IsBusy = false;
                        return;
                    }
                    Console.Write(e.Message);
                    await DisplayAlert("Aviso!", e.Message, "Aceptar");
                }
                IsBusy = false;
            });
        }
        async void BuscarEventos()
        {
            try
            {
                // Offline, both lists are cleared so stale results are not shown, and an alert is
                // raised.
                if(!utils.Functions.IsConnectingToInternet)
                {
                    Empresas = new List<Empresa>();
                    Eventos = new List<Eventos>();
                    await DisplayAlert("Aviso!", "No estar conectado a internet!", "Aceptar");
                    return;
                }
                IsBusy = true;
                EmptyList = false;
                // The Empresas tab searches companies using only SearchArgs.evenNombre as the
                // name; the other tabs send the whole SearchArgs to the event search.
                if (IsEmpresa)
                {
                    Empresas = await api.GetEmpresas(SearchArgs.evenNombre);
                }
                else
                {
                    Eventos = await api.GetEventos(SearchArgs);
                }
                // Only the list for the active tab counts. On the Empresas tab with zero
                // companies, EmptyList is true even if Eventos still holds results from an earlier
                // tab.
                EmptyList = (((Eventos == null || Eventos.Count == 0) && !IsEmpresa) || (IsEmpresa && (Empresas == null || Empresas.Count == 0)));
                // A successful search closes the filter panel if it is open.
                if (ShowingFilters)
                { ShowHideFilters(); }
            }
            catch(Exception e)
            {
                if (ValidateTokenException(e))
                    await DisplayAlert("Aviso!", e.Message, "Aceptar");
                Console.Write(e.Message);
            }
            IsBusy = false;
            
        }

        void ReloadListByFilterTab()
        {
            switch(CurrentTabFilter)
            {
                case HomeTab.Cerca:
                    SearchArgs.StartDate = DateTime.Now;
                    SearchArgs.EndDate = DateTime.Now.AddDays(5);
                    SearchArgs.FilterNear = true;
                    break;
                case HomeTab.Todos:
                    SearchArgs.FilterNear = false;
                    break;
                case HomeTab.Empresas:
                    SearchArgs.evenNombre = "";
                    break;
            }
            BuscarEventos();
        }
    }

}
