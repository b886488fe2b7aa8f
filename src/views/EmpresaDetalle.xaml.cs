/*
 * Code-behind for a page that shows one Empresa: it creates an EmpresaDetalleViewModel as binding
 * context, reloads its events whenever the page appears, and passes website taps to the view model
 * and back taps to the navigation stack.
 */
using System;
using Belvara.viewmodels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvara.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmpresaDetalle : ContentPage
    {
        public EmpresaDetalle(model.Empresa empresa)
        {
            NavigationPage.SetBackButtonTitle(this, "Empresa");

            if (Device.RuntimePlatform == Device.Android)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            // The view model is set before InitializeComponent runs, so the XAML bindings find
            // their context already in place.
            BindingContext = new EmpresaDetalleViewModel(this, empresa);
            InitializeComponent();
        }


        protected override void OnAppearing()
        {
            if (BindingContext is EmpresaDetalleViewModel vm)
            {
                // This runs on every appearance, including a return from a pushed page, so the
                // events are reloaded each time.
                vm.CargarEventos();
            }

            base.OnAppearing();
        }

        private void OpenEmpWebSite(object sender, EventArgs args)
        {
            if (BindingContext is EmpresaDetalleViewModel vm)
            {
                vm.OpenEmpWebSite();
            }
        }

        void OnListItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // Clearing the selection below raises this handler again with null, and this return
            // ends that second call.
            if (args.SelectedItem == null) return;

            ((ListView)sender).SelectedItem = null;
        }

        public void OnBackPressed(object sender, EventArgs args)
        {
            Navigation.PopAsync(true);
        }
    }
}
