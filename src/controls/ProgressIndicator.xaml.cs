/*
 * Exposes a bindable IsRunning flag on a content view and forwards each change to the progressbar
 * element declared in its XAML, so callers bind to the wrapper rather than the inner control.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvara.controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressIndicator : ContentView
    {
        /// <summary>
        /// Defaults to OneWay, so a binding on IsRunning carries its source's value into this
        /// control.
        /// </summary>
        public static readonly BindableProperty IsRunningProperty =
            BindableProperty.Create("IsRunning", typeof(bool), typeof(ProgressIndicator), false, BindingMode.OneWay);

        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }

        public ProgressIndicator()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only IsRunning changes are forwarded; the inner control is never read back, so
            // setting it directly is overwritten on the next change here.
            if (propertyName == IsRunningProperty.PropertyName)
            {
                progressbar.IsRunning = IsRunning;
            }
        }
    }
}
