/*
 * Shows a popup menu of actions for one saved card: make it the default card, delete it, or
 * cancel. The constructor builds the header label from the card and hides the set-default row when
 * the card is already the default. Show pushes the page, and each action raises its event before
 * closing the popup, so callers learn the choice only through these events.
 */
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideCardMenuView : Rg.Plugins.Popup.Pages.PopupPage
    {
        public event EventHandler OnDefaultSelected;
        public event EventHandler OnDeleteSelected;

        /// <summary>
        /// SlideCardMenu
        /// </summary>
        /// <param name="card"></param>
        public SlideCardMenuView(CardData card)
        {
            InitializeComponent();

            // Hides the set-default row when the card is already the default.
            slDefault.IsVisible = !card.IsDefault;

            // An alias takes precedence over the end number, so company "Visa" with alias "Work"
            // shows "Visa (Work)". If both are blank, the label keeps its XAML text.
            if (!string.IsNullOrWhiteSpace(card.CardAlias))
            {
                lbCardNumber.Text = card.CardCompany + " (" + card.CardAlias + ")";
            }
            else if (!string.IsNullOrWhiteSpace(card.CardEndNumber))
            {
                lbCardNumber.Text = card.CardCompany + " (" + card.CardEndNumber + ")";
            }
        }

        /// <summary>
        /// Show popup
        /// </summary>
        /// <returns></returns>
        public async Task Show()
        {
            // Completes once the push finishes, not when the user picks an option.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(this);
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        /// <summary>
        /// 취소
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            // PopAsync starts when this argument is evaluated, so closing has already begun before
            // the helper receives the task.
            await Common.PreventDoubleTapAsync(sender, Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync());
        }

        /// <summary>
        /// 기본 카드로 설정하기
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void DefaultCard_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            // Passes null event args, and subscribers run while the popup is still open.
            OnDefaultSelected?.Invoke(this, null);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

            (sender as View).IsEnabled = true;
        }

        /// <summary>
        /// 카드 삭제하기
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void DeleteCard_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            // Same order as the default path: raise the event, then close.
            OnDeleteSelected?.Invoke(this, null);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

            (sender as View).IsEnabled = true;
        }
    }
}
