/*
 * Runs the account withdrawal flow from a single button handler. It asks for confirmation and
 * refuses to continue while any of today's orders is in a status other than "30". It then saves a
 * record marked unused, either directly for a main member or after deleting the sub-member entry.
 * Next it deletes every registered card, reporting failures through SendSlack without stopping.
 * Finally it clears local card state, broadcasts "UserDeleted" and returns to the root page.
 */
using DraviTix.CustomView;
using DraviTix.CustomRenderer;
using DraviTix.ETC;
using DraviTix.MarkupExtension;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteAccount : ContentPage
    {
        public DeleteAccount()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tapped control is disabled for the whole flow so repeated taps cannot start parallel
        /// withdrawals. Every early return re-enables it and hides the indicator.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            bool r = await DisplayAlert("확인", "마일리지등 회원정보가 지워집니다.\n정말로 탈퇴하시겠어요?", "예", "아니요");
            // Declining the confirmation leaves the account untouched.
            if (!r)
            {
                (sender as View).IsEnabled = true;
                return;
            }

            indicator.IsVisible = true;

            // 미완료 오더 확인
            var results = await App.RestService.GetCustOrderToday(Preferences.Get("cust_code", null));
            // A null result stops the flow only when the error code is NETWORK_ERROR. Any other
            // null result falls through and the withdrawal proceeds as if there were no open
            // orders.
            if (results == null)
            {
                if (App.RestService.eResultCode == EResultCode.NETWORK_ERROR)
                {
                    indicator.IsVisible = false;
                    (sender as View).IsEnabled = true;

                    Common.Toast("통신오류로 인해 상태를 확인할 수 없습니다. 잠시후에 다시 확인바랍니다.", EToastDuration.SHORT);
                    return;
                }
            }
            else if (results.Any(o => o.상태 != "30"))
            {
                indicator.IsVisible = false;
                (sender as View).IsEnabled = true;
                await DisplayAlert("", "진행중인 오더가 있습니다. 오더 완료후에 탈퇴신청 부탁드립니다.", "확인");
                return;
            }

            // 고객정보 삭제
            CustTelData cust = new CustTelData()
            {
                S사용여부 = "N"
                ,
                N고객코드 = Int32.Parse(Preferences.Get("cust_code", "0"))
                ,
                S고객명 = Preferences.Get("cust_name", null)
                                     ,
                S전화번호 = Preferences.Get("tel_number", null)
                                     ,
                S기준동명 = Preferences.Get("dong", null)
                                     ,
                S부서명 = "탈퇴고객"
                                     ,
                S담당직위 = Preferences.Get("charge_name", null)
                                     ,
                S상세위치 = Preferences.Get("sido", null) + " " + Preferences.Get("gungu", null) + " " + Preferences.Get("dong", null) + " " + Preferences.Get("ri", null) + " / " + Preferences.Get("location", null)
                                     ,
                NLON = (int)Preferences.Get("lon", 0.0)
                                     ,
                NLAT = (int)Preferences.Get("lat", 0.0)
                                     ,
                S시도명 = Preferences.Get("sido", null)
                                     ,
                S군구명 = Preferences.Get("gungu", null)
                                     ,
                S동명 = Preferences.Get("dong", null)
                                     ,
                S리명 = Preferences.Get("ri", null)
                                     ,
                N거래처코드 = 0
                                     ,
                S거래구분 = ((int)AppShell.Instance.VM.PayType).ToString()
                                     ,
                S메인적요 = Preferences.Get("jukyo", null)
                                     ,
                S메모 = "탈퇴사유:" + (string.IsNullOrWhiteSpace(edReason.Text) ? "없음" : edReason.Text.Trim())
            };
            // Main members are saved directly, and a null response aborts before any card is
            // touched.
            if (!AppShell.Instance.VM.IsSubMember)
            {
                var eResult = await App.RestService.SaveMainInfo(cust);

                if (eResult == null)
                {
                    indicator.IsVisible = false;
                    await DisplayAlert("에러", "연결 오류로 인해 요청이 실패했습니다.", "확인");
                    (sender as View).IsEnabled = true;
                    return;
                }
            }
            else
            {
                // Sub-members first have their sub entry removed. Only if that succeeds is the
                // record saved with customer code and N종속순번 zeroed. The result of that second save
                // is not checked.
                bool r2 = await App.RestService.DeleteSubInfo(AppShell.Instance.VM.SubMemberCode);
                if (r2)
                {
                    cust.N고객코드 = 0;
                    cust.N종속순번 = 0;

                    await App.RestService.SaveMainInfo(cust);
                }
                else
                {
                    indicator.IsVisible = false;
                    await DisplayAlert("에러", "연결 오류로 인해 요청이 실패했습니다.", "확인");
                    (sender as View).IsEnabled = true;
                    return;
                }
            }


            // 카드정보 삭제는 실패해도 계속 진행함. 암튼 문제시 슬랙으로 알려줌.
            List<string> failedCards = new List<string>();

            // 카드정보 컬 : 실패시 skip
            var myCardList = await App.RestService.GetCardList();

            if (myCardList != null)
            {
                // Each card deletion is awaited in turn. A failed key is collected and the loop
                // moves on, so one failure never stops the remaining deletions.
                foreach (var item in myCardList)
                {
                    bool r1 = await App.RestService.DeleteCardInfo(item.CardKey);

                    if (r1 == false)
                    {
                        failedCards.Add(item.CardKey);
                        continue;    // 실패해도 결과에 상관하지 않는다.
                    }
                }
            }
            else
            {
                // A null card list means the cards could not be read at all. This is reported
                // separately, and withdrawal still continues.
                App.RestService.SendSlack("카드삭제 에러"
                    , "탈퇴 신청한 고객(" + AppShell.Instance.VM.TelNumber.Remove(0, 3) + ") -> API 오류로 인해 카드정보 확인 실패"
                    , "Button_Clicked"
                    , "<SLACK_WEBHOOK_URL>");
            }

            // All failed card keys go out in one comma-joined report rather than one message per
            // card.
            if (failedCards.Count > 0)
            {
                App.RestService.SendSlack("카드삭제 실패"
                    , "탈퇴 신청한 고객(" + AppShell.Instance.VM.TelNumber.Remove(0, 3) + ") -> 기존 카드정보 삭제 실패: " + string.Join(",", failedCards)
                    , "Button_Clicked"
                    , "<SLACK_WEBHOOK_URL>");
            }

            // 사용자 ID 등 데이터 삭제
            Preferences.Remove("card_default");

            // Clears the in-memory card cache alongside the removed "card_default" preference, so
            // no stale card remains visible after withdrawal.
            AppShell.Instance.VM.MyCardList?.Clear();    // 캐시 삭제            
            indicator.IsVisible = false;
            // Subscribers are notified before the navigation stack is popped to the root page.
            MessagingCenter.Send(this, "UserDeleted");
            await Navigation.PopToRootAsync();
            (sender as View).IsEnabled = true;
        }
    }
}
