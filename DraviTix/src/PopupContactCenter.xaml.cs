/*
 * A popup page that callers display by awaiting Show, which pushes it onto the shared popup stack;
 * tapping outside does not close it, the close button pops it, and the call button opens the
 * dialer.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DraviTix.Util;

namespace DraviTix
{
    public partial class PopupContactCenter : PopupPage
    {
        #region Initialize

        public PopupContactCenter()
        {
            InitializeComponent();
        }

        public async Task Show()
        {
            await PopupNavigation.Instance.PushAsync(this);
        }

        #endregion Initialize


        #region Override Methods

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Returning false stops a tap on the background from closing the popup.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        #endregion Override Methods


        #region Control Events

        private async void CloseButton_Clicked(object sender, EventArgs e)
        {
            // PopAsync starts when this argument is evaluated, and its task goes with the sender
            // to the double-tap guard.
            await Common.PreventDoubleTapAsync(sender, PopupNavigation.Instance.PopAsync());
        }

        private void CallButton_Clicked(object sender, EventArgs e)
        {
            // 콜센터로 전화 연결
            Common.OpenPhoneDialer("1600-0000");
        }

        #endregion Control Events
    }
}
