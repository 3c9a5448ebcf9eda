/*
 * Builds a XAML content view whose two labels show the main and warning texts given at
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix.CustomView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupWarnView : ContentView
    {
        public PopupWarnView(string mainText, string warnText)
        {
            // Must run first: it creates the named labels from XAML, which are null until then.
            InitializeComponent();
            lbMainText.Text = mainText;
            lbWarnText.Text = warnText;
        }
    }
}
