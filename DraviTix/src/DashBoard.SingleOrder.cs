/*
 * Handles the single-order button by refusing when usage flags forbid orders, otherwise opening
 * the shared order-registration page.
 */
using System;

using Xamarin.Forms;

using Common_QuickStd;


namespace DraviTix
{
    public partial class DashBoard : ContentPage
    {
        async void way_single_order_Clicked(object sender, EventArgs e)
        {
            // Returning here happens before the button is disabled, so it stays enabled.
            if (AppShell.Instance.VM.NoUsage.HasFlag(ENoUsage.NoOrder))
            {
                await DisplayAlert("", "죄송합니다. 오더등록이 불가합니다.", "확인");
                return;
            }

            (sender as View).IsEnabled = false;

            try
            {
                OrderRegist.Instance.SetAppearingEvent();
                await Navigation.PushAsync(OrderRegist.Instance);
            } catch (Exception)
            {
                // If navigation throws, the appearing handler attached just above is detached, and
                // the button is re-enabled either way.
                OrderRegist.Instance.RemoveAppearingEvent();
            }

            (sender as View).IsEnabled = true;
        }
    }
}
