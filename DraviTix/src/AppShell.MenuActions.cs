/*
 * Two menu handlers on the shell gate their actions behind flags in VM.NoUsage and then navigate.
 * The login handler disables the tapped view and shows a busy popup. It offers to cancel any order
 * still in progress through the SignalR service, then looks up customer data by VM.TelNumber
 * through the REST service and pushes either an existing-customer or a new-customer page. The
 * order handler pushes the shared OrderRegist instance only when it is not already on the
 * navigation stack.
 */
using DraviTix.Util;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

namespace DraviTix
{
    public partial class AppShell : Shell
    {
        private async void Login_Tapped(object sender, EventArgs e)
        {
            // The NoLogin flag blocks the whole flow, so nothing is disabled or shown in that
            // case.
            if (VM.NoUsage.HasFlag(ENoUsage.NoLogin))
            {
                await DisplayAlert("", "죄송합니다. 로그인이 불가합니다.", "확인");
            }
            else
            {
                (sender as View).IsEnabled = false;

                // The popup stays open across every await below and is closed only at the end.
                PopupIndicator popupIndicator = new PopupIndicator();
                popupIndicator.Show();

                //그 다음 오더취소
                if (DashBoard.Instance.OrderInProgress != null)
                {
                    // Choosing "취소안함" skips cancellation and goes straight to the lookup.
                    bool isSelected = await DisplayAlert("", "현재 진행중인 오더가 있습니다. 취소하고 로그인 진행할까요?\n\n(취소없이 로그인후 동일한 오더를 재등록시 중복배차로 인한 취소비가 부과될 수 있으므로 유의하세요.)", "오더취소", "취소안함");
                    if (isSelected)
                    {
                        //오더 취소 요청 후...
                        bool isCancelSuccess = await App.SignalRService.Order_Req_ToCancel(DashBoard.Instance.OrderInProgress.SEQNO.ToString());

                        //취소가 성공하면 안내멘트 안내하고 실패하면 전화거는 팝업을 보여준다
                        if (isCancelSuccess) Common.Toast("기존에 등록하신 오더가 성공적으로 취소되었습니다.");
                        else
                        {
                            // A failed cancellation offers to open the phone dialer with the fixed
                            // number.
                            bool isselect = await DisplayAlert("", "이미 배차가 되어 오더취소가 불가능한 상태입니다. 긴급지원센터로 문의바랍니다.", "통화", "닫기");
                            if (isselect) Common.OpenPhoneDialer("1600-0000");
                        }
                    }
                }                

                //비동기로 메인 리스트를 받아와서 있으면 ExistCustomer로 보내고 없으면 NewCustomer로 보낸다.
                var iEnCustData = await App.RestService.GetMainNSubListByTelNum(VM.TelNumber);
                // Null is treated as a failed request, while an empty sequence means no matching
                // customer, so a new-customer page opens.
                if (iEnCustData != null)
                {
                    if (iEnCustData.Any()) await Navigation.PushAsync(new ExistCustomer(iEnCustData));
                    else await Navigation.PushAsync(new NewCustomer(VM.TelNumber));
                }
                else Common.Toast("일시적인 오류로 인해 데이터를 불러오지 못했습니다.");
                
                (sender as View).IsEnabled = true;
                popupIndicator.Close();
            }
        }

        private async void OrderRegistCommandClick(object sender, EventArgs e)
        {
            if (VM.NoUsage.HasFlag(ENoUsage.NoOrder))
            {
                Shell.Current.FlyoutIsPresented = false;
                await DisplayAlert("", "죄송합니다. 오더등록이 불가합니다.", "확인");
            }
            else if (!Navigation.NavigationStack.Any(page => page is OrderRegist))
            {
                try
                {
                    // The appearing event is attached before the push, so that a failed push can
                    // detach it again in the catch block.
                    OrderRegist.Instance.SetAppearingEvent();
                    await Navigation.PushAsync(OrderRegist.Instance);
                }
                catch (Exception ex)
                {
                    // Detaching keeps the handler from staying on the shared instance when the
                    // page never opened.
                    OrderRegist.Instance.RemoveAppearingEvent();
                    Crashes.TrackError(ex);
                }                
            }
        }
    }
}
