/*
 * Shows one address in an embedded web view, showing a progress indicator while a page loads and
 * hiding it once loading ends, and steps the back button through the web view's history before
 * leaving the page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Belvara.utils;

namespace Belvara.views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class BrowserPage : ContentPage
    {
        private Belvara.controls.WebView webview;

        public BrowserPage (string title, string url)
        {
            this.Title = title;

            InitializeComponent();

            // If the address comes back null or empty, the page pops itself and webview stays
            // null, which the back handler checks.
            string uri = Functions.ValidateUrl(url);
            if (string.IsNullOrEmpty(uri)) {
                Navigation.PopAsync(false);
                return;
            }

            webview = new Belvara.controls.WebView();
            // The handlers are attached before Source is set, so the first load also shows the
            // indicator.
            webview.Navigating += Webview_Navigating;
            webview.Navigated += Webview_Navigated;
            webview.Source = new UrlWebViewSource { Url = uri };

            container.Content = webview;
        }

        protected override bool OnBackButtonPressed ()
        {
            if (webview != null && webview.CanGoBack) {
                webview.GoBack();
                // Returning true consumes the back press.
                return true;
            }

            return base.OnBackButtonPressed();
        }

        #region Private Methods

        private void Webview_Navigated(object sender, WebNavigatedEventArgs e)
        {
            progress.IsVisible = false;
            progress.IsRunning = false;
        }

        private void Webview_Navigating(object sender, WebNavigatingEventArgs e)
        {
            progress.IsVisible = true;
            progress.IsRunning = true;
        }

        #endregion
    }
}
