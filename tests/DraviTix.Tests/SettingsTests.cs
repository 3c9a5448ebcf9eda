/*
 * Runs one member session through the customer center, the app settings and a new order. The
 * delay-alert interval is kept in Preferences, and each settings step is checked against that
 * value. The order at the end depends on the 20-minute choice made before it, because the memo
 * read back from the server must carry INT20.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>Customer center (notices, call) and app settings (dispatch-delay alert interval, version).</summary>
    public class SettingsTests
    {
        [Fact]
        public void Member_ReadsNotices_CallsCenter_AndTheDelayIntervalGoesIntoTheNextOrder()
        {
            const string tel = "01077220001";
            string code = AppRun.CreateCustomer(tel, "설정상사");
            using var run = AppRun.StartShell(tel, code);
            if (run == null)
                return;
            var device = run.Device;

            // The center: the Firestore stand-in's notices, one expanded; the call through the dialer.
            device.Run("flyout");
            device.Tap("긴급지원센터");
            run.Expect("[안내] 설 연휴 긴급지원센터 운영 시간");
            device.Tap("[공지] 카드 결제 오류 복구 완료");
            run.Expect("일부 카드의 결제 오류가 복구되었습니다.");
            run.Expect("2026-02-03");
            string popup = device.Tap("긴급지원센터 전화");
            // The first screen line ending in [누름] is found, and its index is tapped.
            // PhoneDialer.LastNumber then holds the number dialled.
            device.Run("tap " + Regex.Match(popup, @"(\d+)\. \[누름\] *$", RegexOptions.Multiline).Groups[1].Value);
            Assert.Equal("1600-0000", PhoneDialer.LastNumber);
            device.Back();

            // Settings: off, on (10), then 20 minutes; the version row.
            device.Run("flyout");
            device.Tap("앱 설정");
            // toggle_on turns the alert off, storing 0 with a toast; toggle_off turns it back on
            // at 10.
            device.Tap("toggle_on");
            Assert.Contains("배송지연 알림을 수신하지 않습니다.", device.ToastLog);
            // -1 as the default tells an unset key apart from a stored 0.
            Assert.Equal(0, Preferences.Get("interval_in_app_run_delay", -1));
            device.Tap("toggle_off");
            Assert.Equal(10, Preferences.Get("interval_in_app_run_delay", -1));
            device.Tap("10분 간격");
            device.Select("20분");
            run.Expect("20분 간격");
            Assert.Equal(20, Preferences.Get("interval_in_app_run_delay", -1));
            device.Tap("최신버전");
            Assert.Contains("최신버전입니다.", device.ToastLog);

            // The next order: a saved place as destination; its memo carries INT20.
            device.Run("flyout");
            device.Tap("거래처 관리");
            device.Tap("추가");
            // The new place gets its name and phone by entry index, then an address picked from
            // the search results.
            device.Run("type 4 가나상사");
            device.Run("type 10 01012340003");
            device.Tap("변경");
            device.Type("지번 또는 건물번호 포함된 주소입력", "세종대로 110");
            device.Tap("검색");
            device.Select("서울 중구 세종대로 110");
            device.Tap("추가");
            device.Run("flyout");
            device.Tap("오더 접수");
            device.Tap("도착지");
            device.Tap("가나상사");
            device.Tap("오더 접수");
            // Outside 08:00–22:00 the app refuses the order, so only that notice is checked.
            if (AppRun.OutOfServiceHours)
            {
                run.Expect("운영시간은 08:00~22:00 입니다.");
                return;
            }
            device.Tap("접수하기");
            // Today's orders are read straight from the server, and /@/INT20 in a memo shows the
            // 20-minute setting reached the order.
            string orders = AppRun.Call(HttpMethod.Get, "/Synetec/Order/RcptState/GetCustOrderToday_ByCustCode?nCustCode=" + code);
            Assert.Contains("/@/INT20", orders);
        }
    }
}
