/*
 * A page that shows either seminars or a plan, depending on the constructor flag, which also sets
 * its title and is passed to its view model. Events reload each time the page appears, and list
 * selection is cleared after every tap.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Belvara.viewmodels;
using Belvara.model;

namespace Belvara.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MisEventos : ContentPage
    {
        public MisEventos(Boolean Seminarios)
        {
            Title = Seminarios ? "Mis Seminarios" : "Mi Plan";
            NavigationPage.SetBackButtonTitle(this, Title);
            // The view model is assigned before InitializeComponent, so XAML bindings resolve
            // against it.
            BindingContext = new MisEventosViewModel(this,Seminarios);
            InitializeComponent();
        }

        void OnListItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // Clearing the selection below fires this handler again with null, and this guard ends
            // that second call.
            if (args.SelectedItem == null)
            {
                return;
            }
            eventList.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (BindingContext is MisEventosViewModel viewModel)
            {               
                // Reloads on every appearance, including returning from a pushed page.
                viewModel.CargarEventos();
            }
        }
    }
}
