using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Belvara.viewmodels;

namespace Belvara.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home : MasterDetailPage
    {
        public Home()
        {
            InitializeComponent();
        }

        public ViewModelMenu SelectedMenuItem
        {
            // The page's BindingContext doubles as this property, so setting it rebinds the entire
            // XAML tree, not just the menu.
            get { return BindingContext as ViewModelMenu; }
            set { BindingContext = value; }
        }

        /// <summary>
        /// Clearing the selection right away lets the same row fire ItemSelected again on a second
        /// tap; both the menu and event lists share this handler.
        /// </summary>
        void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// The three tab handlers write the same full set of indicator, colour and list-visibility
        /// values, so each tab can be chosen from any state. A new tab control must be added to all
        /// three.
        /// </summary>
        private void FirstTabSelected(object sender, EventArgs e)
        {
            eventList.IsVisible = true;
            BtnTodos.BackgroundColor = Color.Transparent;
            TodosIndicator.IsVisible = true;
            CercaIndicator.IsVisible = false;
            EmpresasIndicator.IsVisible = false;
            BtnEmpresas.BackgroundColor = Color.Transparent;
            BtnCerca.BackgroundColor = Color.Transparent;
            navigationDrawerList.IsVisible = false;
            BtnTodos.TextColor = Color.White;
            BtnCerca.TextColor = Color.FromHex("#9e9e9e");
            BtnEmpresas.TextColor = Color.FromHex("#9e9e9e");
        }

        private void SecondTabSelected(object sender, EventArgs e)
        {
            eventList.IsVisible = false;
            BtnTodos.BackgroundColor = Color.Transparent;
            TodosIndicator.IsVisible = false;
            CercaIndicator.IsVisible = true;
            EmpresasIndicator.IsVisible = false;
            BtnEmpresas.BackgroundColor = Color.Transparent;
            BtnCerca.BackgroundColor = Color.Transparent;
            navigationDrawerList.IsVisible = false;
            BtnTodos.TextColor = Color.FromHex("#9e9e9e");
            BtnCerca.TextColor = Color.White;
            BtnEmpresas.TextColor = Color.FromHex("#9e9e9e");
        }

        private void ThirdTabSelected(object sender, EventArgs e)
        {
            // Showing the drawer menu list here and hiding it on the other two tabs ties the side
            // menu's visibility to the selected tab.
            navigationDrawerList.IsVisible = true;
            eventList.IsVisible = false;
            BtnTodos.BackgroundColor = Color.Transparent;
            TodosIndicator.IsVisible = false;
            CercaIndicator.IsVisible = false;
            EmpresasIndicator.IsVisible = true;
            BtnEmpresas.BackgroundColor = Color.Transparent;
            BtnCerca.BackgroundColor = Color.Transparent;
            BtnTodos.TextColor = Color.FromHex("#9e9e9e");
            BtnCerca.TextColor = Color.FromHex("#9e9e9e");
            BtnEmpresas.TextColor = Color.White;
        }
    }
}
