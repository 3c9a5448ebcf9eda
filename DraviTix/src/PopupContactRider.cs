/*
 * A popup page for one order that lets the user close it, dial the order's 기사전화 number, or type
 * and send a message through App.RestService. Show pushes the page onto the popup navigation
 * stack, and the constructor stores the order that the call and send handlers read. A successful
 * send closes the popup and shows a toast, while a failed one shows a toast and leaves it open.
 */
using DraviTix.CustomRenderer;
using DraviTix.MarkupExtension;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DraviTix.Util;
using DraviTix.Util.JsonModel;
using Xamarin.Essentials;

namespace DraviTix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupContactRider : PopupPage
	{
		OrderInfoData m_order = null;
		public PopupContactRider (OrderInfoData order)
		{
			InitializeComponent ();
			m_order = order;
		}

		public async Task Show()
        {
			await PopupNavigation.Instance.PushAsync(this);
        }

        #region -- Slide Override --

		// ### Overrided methods which can prevent closing a popup page ###

		// Invoked when a hardware back button is pressed
		protected override bool OnBackButtonPressed ()
		{
			// Return true if you don't want to close this popup page when a back button is pressed
			return base.OnBackButtonPressed();
		}

		// Invoked when background is clicked
		protected override bool OnBackgroundClicked ()
		{
			// Returning false keeps the popup open when the area outside it is tapped.
			return false;
		}

		#endregion

		private async void CloseButton_Clicked (object sender, EventArgs e)
        {
			await Common.PreventDoubleTapAsync(sender, PopupNavigation.Instance.PopAsync(true));
		}

		private void CallButton_Clicked (object sender, EventArgs e)
        {
			Common.OpenPhoneDialer(m_order.기사전화);
		}

		private async void MessageButton_Clicked (object sender, EventArgs e)
        {
			slMessageArea.IsVisible = true;
			// Focus is delayed briefly so that it runs after the message area has been made
			// visible.
			await Task.Delay(100);
			edMessage.Focus();
		}

		private async void SendButton_Clicked (object sender, EventArgs e)
        {
			(sender as View).IsEnabled = false;
			// The button stays disabled while this request is awaited, which blocks repeat sends,
			// and it is enabled again on both outcomes. The text sent to 기사코드 is the two
			// ToSingleDong names joined by " > ", then a fixed label, a line break and the editor
			// text.
			if (await App.RestService.SendPdaMessage(m_order.기사코드.ToString(), m_order.출발지동명.ToSingleDong() + " > " + m_order.도착지동명.ToSingleDong() + " 고객 메세지 :\n" + edMessage.Text))
			{
				await PopupNavigation.Instance.PopAsync(true);
				Common.Toast("기사님에게 메세지를 전송하였습니다.", EToastDuration.SHORT);
			}
			else
            {
				Common.Toast("메세지 전송을 실패하였습니다.", EToastDuration.SHORT);

			}
			(sender as View).IsEnabled = true;
		}
	}
}
