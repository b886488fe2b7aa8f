/*
 * An Entry subclass whose paired XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvara.controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BorderlessEntry : Xamarin.Forms.Entry
	{
		public BorderlessEntry ()
		{
			// Applies that compiled markup to this instance.
			InitializeComponent ();
		}
	}
}
