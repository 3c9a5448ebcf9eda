/*
 * Code-behind for a XAML-compiled content view that only loads its markup when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix.CustomView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackgroundView : ContentView
    {
        public BackgroundView ()
		{
			InitializeComponent ();
		}
    }
}
