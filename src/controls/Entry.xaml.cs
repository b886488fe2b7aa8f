/*
 * Wraps the Xamarin.Forms text entry with compiled XAML loaded in its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvara.controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Entry : Xamarin.Forms.Entry
    {
        public Entry()
        {
            InitializeComponent();
        }
    }
}
