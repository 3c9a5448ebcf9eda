/*
 * Shows a modal popup that stays open against background taps and the back button until Close is
 * awaited.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupIndicator : PopupPage
    {
        public PopupIndicator()
        {
            this.InitializeComponent();
        }
        public void Show()
        {
            // The push is not awaited, so Show returns before the popup appears.
            PopupNavigation.Instance.PushAsync(this,true);
        }
        public async Task Close()
        {
            // Pops whichever popup is topmost on the stack.
            await PopupNavigation.Instance.PopAsync(true);
        }

        protected override bool OnBackgroundClicked()
        {
            // False keeps outside taps from closing it.
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            // True marks the back press as handled.
            return true;
        }
    }
}
