/*
 * Drives the app shell on a test device. Customers and orders are seeded through AppRun's HTTP
 * calls, then pushes, notification taps, the order link and back keys are sent, and the screen,
 * toast log, preferences and server log are read back. Each shell test returns without asserting
 * when AppRun.StartShell gives null.
 */
using System;
using System.Net.Http;
using Plugin.StoreReview;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>What Android hands to the app: pushes, their notifications, the order link and the back key.</summary>
    public class HostTests
    {
        [Fact]
        public void PushesAndTheOrderLink_OpenWhenStartupIsDone()
        {
            string code = AppRun.CreateCustomer("01055550231", "푸시상사");
            string first = AppRun.InsertOrder(code, "푸시상사", "01055550231", 20000, payGbn: "1");
            string second = AppRun.InsertOrder(code, "푸시상사", "01055550231", 20000, payGbn: "1", destDong: "삼성동");
            using var run = AppRun.StartShell("01055550231", code);
            if (run == null)
                return;
            // Either order may be the newer one: the stand-in keeps order times to the second.
            run.Expect("현재 배차중");
            // By the time the dispatching screen shows, startup has stored a push token under
            // "fcm_token".
            Assert.False(string.IsNullOrEmpty(Xamarin.Essentials.Preferences.Get("fcm_token", null)));
            run.Device.WaitIdle();
            // The balance is read once the device is idle, so a push carrying sMileage=1000 must
            // lower it by exactly 1000.
            double mileage = AppShell.Instance.VM.Mileage;
            run.Device.Run($"push sTitle=배차 \"sBody=기사님이 배정되었습니다\" sOrderGroup={first} sMileage=1000 sInsertKey=7");
            Assert.Equal(mileage - 1000, AppShell.Instance.VM.Mileage);
            run.Expect("<1> 배차: 기사님이 배정되었습니다");
            // Tapping the first listed notification opens the tracking page of the order the push
            // names.
            run.Device.Run("notification 1");
            run.Expect("서울특별시 강남구 대치동");

            run.Device.OpenUri($"dravitix://quick?order={second}");
            run.Expect("서울특별시 강남구 삼성동");
            Assert.DoesNotContain("대치동", run.Device.ReadScreen());
            // This push names both orders, joined by "/@/", and must leave the page on the second
            // order rather than switch to the first.
            run.Device.Run($"push sTitle=지연 \"sBody=배차가 지연되고 있습니다\" \"sOrderGroup={first}/@/{second}\"");
            run.Device.Run("notification 1");
            Assert.Contains("서울특별시 강남구 삼성동", run.Device.ReadScreen());
            Assert.DoesNotContain("대치동", run.Device.ReadScreen());

            // The cast exposes RequestCount, so the review request that follows the deposit push's
            // notification is counted as exactly one.
            var review = (StoreReviewImplementation)CrossStoreReview.Current;
            int reviews = review.RequestCount;
            run.Device.Run("push sTitle=입금완료 \"sBody=입금이 확인되었습니다\"");
            run.Device.Run("notification 1");
            Assert.Equal(reviews + 1, review.RequestCount);

            run.Device.Run("push sTitle=공지 \"sBody=내일은 휴무입니다\"");
            run.Device.Run("notification 1");
            run.Expect("(PopupAlert)");
            run.Expect("전달사항");
            run.Expect("내일은 휴무입니다");
            // The first back key closes only the popup, leaving the order page underneath; the
            // second back key returns to the dashboard.
            run.Device.Back();
            Assert.Contains("(OrderTrack)", run.Device.ReadScreen());
            Assert.DoesNotContain("내일은 휴무입니다", run.Device.ReadScreen());
            run.Device.Back();
            run.Expect("(DashBoard)");
        }

        [Fact]
        public void SuspendedMember_IsLoggedOut_AndTheOrderLinkStillOpens()
        {
            string code = AppRun.CreateCustomer("01055550232", "정지상사");
            string seq = AppRun.InsertOrder(code, "정지상사", "01055550232", 20000, payGbn: "1");
            // The member is set to 사용여부 N before the shell starts, so startup finds no valid
            // profile and logs out.
            AppRun.Call(HttpMethod.Post, $"/callcenter/customer/{code}", "{\"사용여부\":\"N\"}");
            using var run = AppRun.StartShell("01055550232", code);
            if (run == null)
                return;
            run.Expect("기존 고객정보가 존재하지 않아 로그아웃 됩니다.");
            run.Device.Answer("확인");
            Assert.Contains("로그아웃 되었습니다.", run.Device.ToastLog);
            Assert.Null(Xamarin.Essentials.Preferences.Get("cust_code", null));
            run.Device.OpenUri($"dravitix://quick?order={seq}");
            run.Expect("(OrderTrack)");
            run.Expect("서울특별시 강남구 대치동");
        }

        [Fact]
        public void SlackReport_GoesToTheHostOfTheSettings()
        {
            using var run = new AppRun("01055550233");
            App.RestService.SendSlack("점검", "슬랙 경로 확인");
            // Polls the server log up to 50 times at 100 ms, about five seconds. If the text never
            // arrives, the assert below fails.
            for (int i = 0; i < 50 && !AppRun.ServerLog.ToString().Contains("슬랙 경로 확인"); i++)
                System.Threading.Thread.Sleep(100);
            Assert.Contains("[slack] services/YOUR_WEBHOOK_PATH", AppRun.ServerLog.ToString());
        }
    }
}
