/*
 * Runs the home page: the constructor builds a HomeViewModel, binds it, loads the XAML and sets
 * the list templates, then can ask the view model to verify the user. SetPage drives a three-tab
 * header (0, 1, 2): it restyles the tab buttons and indicators and gives the view model the
 * matching HomeTab filter. CurrentPage remembers the tab, so OnAppearing can apply it again and
 * show a one-time welcome to a new user.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Belvara.enums;
using Belvara.configuration;
using Belvara.viewmodels;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Belvara.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home : MasterDetailPage
    {
        /// <summary>
        /// Index of the selected tab, 0 to 2; it starts at 0, so the first appearance selects the
        /// first tab.
        /// </summary>
        private int CurrentPage;

        public Home(bool verifyUser)
        {
            NavigationPage.SetBackButtonTitle(this, "Inicio");
            try
            {
                // The view model gets the page and CloseDrawer as a callback for hiding the
                // drawer.
                HomeViewModel model = new HomeViewModel(this, CloseDrawer);
                BindingContext = model;
                InitializeComponent();
                navigationDrawerList.ItemTemplate = new DataTemplate(CreateNavigationDrawerItemCell);
                eventList.ItemTemplate = new DataTemplate(CreateEventCell);
                empresaList.ItemTemplate = EmpresaTemplate;
            }
            catch (Exception ex)
            {
                // A failure here is only written to the console; the page may then have no view
                // model, and SetPage returns early in that case.
                System.Console.Write(ex.Message);
            }

            if (verifyUser)
            {
                // VerifyUser runs only when the construction above produced the view model.
                if (BindingContext is HomeViewModel viewModel)
                {
                    viewModel.VerifyUser();
                }
            }
        }

        private void CloseDrawer()
        {
            IsPresented = false;
        }

        protected override void OnAppearing()
        {
            // Applies the remembered tab again each time the page shows, which also resets the
            // view model's filter.
            SetPage(CurrentPage);
            base.OnAppearing();

            if (Constants.CurrentUser == null)
            {
                return;
            }

            if (Constants.CurrentUser.EsNuevoUsuario)
            {
                // The flag is cleared before the alert, so the welcome shows only once for this
                // user object.
                Constants.CurrentUser.EsNuevoUsuario = false;
                Application.Current.MainPage.DisplayAlert("Hola!", "Bienvenido a Belvara " +
                                                           Constants.CurrentUser.repNombre, "Aceptar");
            }
        }

        void OnListItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // Clearing SelectedItem raises this event again with null, and this check stops that
            // second pass.
            if (args.SelectedItem == null)
                return;

            (sender as ListView).SelectedItem = null;
        }
        
        void FirstTabSelected(object sender, EventArgs e)
        {
            // Tapping the current tab does nothing, so the search text is not cleared.
            if (CurrentPage == 0)
                return;
            
            SetPage(0);
        }
        
        void SecondTabSelected(object sender, EventArgs e)
        {
            if (CurrentPage == 1)
                return;
            
            SetPage(1);
        }

        void ThirdTabSelected(object sender, EventArgs e)
        {
            if (CurrentPage == 2)
                return;

            SetPage(2);
        }

        void SetPage(int pos)
        {
            HomeViewModel homeModel = BindingContext as HomeViewModel;

            if (homeModel == null)
            {
                return;
            }

            // The search box is cleared when entering or leaving tab 2 (2 to 0, or 0 to 2), but
            // not when going from 0 to 1.
            if (pos == 2 || CurrentPage == 2)
            {
                editBuscar.Text = "";
            }
            
            CurrentPage = pos;

            // All tabs are greyed and their indicators hidden before the switch highlights one; a
            // pos outside 0 to 2 highlights none and leaves the filter unchanged.
            BtnTodos.TextColor = Color.FromHex("#9E9E9E");
            BtnCerca.TextColor = Color.FromHex("#9E9E9E");
            BtnEmpresas.TextColor = Color.FromHex("#9E9E9E");

            TodosIndicator.IsVisible = false;
            CercaIndicator.IsVisible = false;
            EmpresasIndicator.IsVisible = false;

            switch (pos)
            {
                case 0:
                    BtnTodos.TextColor = Color.White;
                    TodosIndicator.IsVisible = true;
                    homeModel.CurrentTabFilter = HomeTab.Todos;
                    break;
                case 1:
                    BtnCerca.TextColor = Color.White;
                    CercaIndicator.IsVisible = true;
                    homeModel.CurrentTabFilter = HomeTab.Cerca;
                    break;
                case 2:
                    BtnEmpresas.TextColor = Color.White;
                    EmpresasIndicator.IsVisible = true;
                    homeModel.CurrentTabFilter = HomeTab.Empresas;
                    break;
            }
        }
    }
}
