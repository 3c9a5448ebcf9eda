/*
 * Code-behind for a Xamarin.Forms page with build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : ContentPage
    {
        public LoadingPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
