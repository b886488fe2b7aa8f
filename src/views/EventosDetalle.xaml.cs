/*
 * Shows one event's details, with a view model built from the page and the event as binding
 * context. Handlers open the event's coordinates in the platform map app and leave the page.
 */
using System;
using Belvara.model;
using Belvara.viewmodels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvara.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventosDetalle : ContentPage
    {
        public EventosDetalle(Eventos evento)
        {
            var vm = new EventosDetalleViewModel(this,evento);
            BindingContext = vm;
            if (Device.RuntimePlatform == Device.Android)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            // The binding context is set before the XAML is built, and BindAsistencia runs only
            // after the page's elements exist.
            InitializeComponent();
            vm.BindAsistencia();
        }

        void GoMaps(object sender, EventArgs args)
        {
            var vm = BindingContext as EventosDetalleViewModel;
            // Does nothing when either coordinate is blank.
            if (vm == null || vm.Evento == null || string.IsNullOrWhiteSpace(vm.Evento.EvenLatitud) || string.IsNullOrWhiteSpace(vm.Evento.EvenLongitud))
                return;

            // Platforms other than iOS and Android open nothing.
            switch (Device.RuntimePlatform)
            { 
                case Device.iOS:
                    Device.OpenUri(new Uri("http://maps.apple.com/?daddr=" + vm.Evento.EvenLatitud + "," + vm.Evento.EvenLongitud));
                    break;
                case Device.Android:
                    // The geo URI gives the coordinates twice, the second time as a query followed
                    // by the place name in parentheses.
                    Device.OpenUri(new Uri(string.Format("geo:{0},{1}?q={0},{1} ({2})", vm.Evento.EvenLatitud, vm.Evento.EvenLongitud, vm.Evento.evenLugar)));
                    break;
            }
        }

        public void OnBackPressed(object sender, EventArgs args)
		{
			// Pops this page with animation.
			Navigation.PopAsync(true);
		}

    }
}
