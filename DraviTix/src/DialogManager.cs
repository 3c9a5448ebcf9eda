using System.Threading.Tasks;

namespace DraviTix
{
    /// <summary>
    /// Shows and hides the one wait overlay (PopupIndicator) of the app.
    /// </summary>
    public class DialogManager
    {
        static DialogManager instance;
        PopupIndicator waitPopup;

        public static DialogManager GetInstance() => instance ?? (instance = new DialogManager());

        /// <summary>
        /// Shows the wait overlay unless it is already shown.
        /// </summary>
        public Task showWait()
        {
            if (waitPopup == null)
            {
                waitPopup = new PopupIndicator();
                waitPopup.Show();
            }
            return Task.CompletedTask;
        }

        public async void hideDialog()
        {
            var popup = waitPopup;
            waitPopup = null;
            if (popup != null)
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(popup);
        }
    }
}
