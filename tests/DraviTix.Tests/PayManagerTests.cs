/*
 * Tests the payment-card screen through PopupCardRegist while a test route switches the billing
 * server between approve and decline, so a registration can be made to fail or succeed. Register
 * fills the form once 카드 추가 has opened it. The first test covers the month check, the billing
 * error, choosing the default and a delete blocked by an unfinished card order. The second covers
 * cards left on the billing side being recovered after a new install.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>Payment cards (결제수단 관리): registration through the billing stand-in, default card, delete.</summary>
    public class PayManagerTests
    {
        /// <summary>Fills the open PopupCardRegist (entries 7-10 are the card number) and taps register.</summary>
        static string Register(AppRun run, string number, string month, string alias)
        {
            // The 16 digits are typed in four groups of four, entry 7 getting digits 0-3 and entry
            // 10 digits 12-15. A number shorter than 16 characters makes Substring throw.
            for (int i = 0; i < 4; i++)
                run.Device.Run($"type {7 + i} {number.Substring(i * 4, 4)}");
            run.Device.Type("MM", month);
            run.Device.Type("YY", "30");
            run.Device.Type("생년월일", "900101");
            run.Device.Type("본인 외 카드는 주사용자를 입력해주세요.", alias);
            return run.Device.Tap("카드 등록하기");
        }

        [Fact]
        public void Member_RegistersTwoCards_WhenBillingApproves_SetsDefault_AndDeletes()
        {
            const string tel = "01077200001";
            string code = AppRun.CreateCustomer(tel, "결제상사");
            using var run = AppRun.StartShell(tel, code);
            if (run == null)
                return;
            var device = run.Device;
            device.Run("flyout");
            device.Tap("결제수단 관리");
            run.Expect("등록된 카드가 없습니다.");

            device.Tap("카드 추가");
            Register(run, "1234567890123456", "13", "회사카드");
            // A month of 13 is rejected with a toast about the month's two digits, and the form
            // stays open for the next Register.
            Assert.Contains("유효기간 앞2자리 확인바랍니다.", device.ToastLog);
            Register(run, "1234567890123456", "12", "회사카드");
            // With billing still declining, a valid form ends in the 카드등록 에러 dialog, and the list
            // stays empty afterwards.
            run.Expect("카드등록 에러");
            device.Answer("확인");
            device.Back();
            run.Expect("등록된 카드가 없습니다.");

            // Approval lasts only for the two registrations. The finally restores decline even if
            // a step fails.
            AppRun.Call(HttpMethod.Post, "/iamport/_test/approve");
            try
            {
                device.Tap("카드 추가");
                Register(run, "1234567890123456", "12", "회사카드");
                // The first card becomes the default on its own; the second is only listed.
                run.Expect("회사카드 / 기본");
                device.Tap("카드 추가");
                Register(run, "9876543210987654", "11", "개인카드");
                run.Expect("개인카드");
            }
            finally
            {
                AppRun.Call(HttpMethod.Post, "/iamport/_test/decline");
            }

            device.Select("개인카드");
            device.Tap("기본 결제카드로 설정하기");
            run.Expect("개인카드 / 기본");
            // The stored default matches the phone's last eight digits with -01 for the second
            // card. The order below names -00, the first card.
            Assert.Equal("77200001-01", Xamarin.Essentials.Preferences.Get("card_default", null));

            // An unfinished card order paid with the card blocks its delete; cancelled, it no longer does.
            string seq = JObject.Parse(AppRun.Call(HttpMethod.Post, "/Synetec/Order/RcptState/InsertOrderTodayByPureTable",
                $"[{{\"고객코드\":{code},\"요금구분\":\"6\",\"상태\":\"10\",\"오더일자\":\"{DateTime.Now:yyyyMMdd}\",\"오더메모\":\"t/@/INT10/@/77200001-00\"}}]")).Value<string>("sMessage");
            // The raw order has status "10", pay "6" and a memo ending in 77200001-00, which ties
            // it to 회사카드, so this delete must be blocked.
            device.Select("회사카드");
            device.Tap("카드 삭제하기");
            device.Answer("예");
            run.Expect("삭제하실 카드와 연관된 오더가 있습니다.");
            device.Answer("확인");
            // Cancelling the order on the server lifts the block for the second delete.
            AppRun.Call(HttpMethod.Post, $"/callcenter/order/{seq}/cancel");
            device.Select("회사카드");
            device.Tap("카드 삭제하기");
            device.Answer("예");
            string screen = device.ReadScreen();
            Assert.DoesNotContain("회사카드", screen);
            Assert.Contains("개인카드", screen);
        }
    
        [Fact]
        public void CardsLeftOnTheBillingService_AreRecoveredByTheirLastDigits_AndTheSameCardIsADuplicate()
        {
            const string tel = "01077200002";
            string code = AppRun.CreateCustomer(tel, "복구상사");
            // The first AppRun is disposed at the end of this block, so the second one starts
            // without its stored default card.
            using (var first = new AppRun(tel, code))
            {
                // Inside the maintenance window, only the maintenance notice is checked and the
                // test ends.
                if (AppRun.InMaintenanceWindow)
                {
                    first.Expect("서버점검 시간입니다.");
                    return;
                }
                first.Device.Run("flyout");
                first.Device.Tap("결제수단 관리");
                AppRun.Call(HttpMethod.Post, "/iamport/_test/approve");
                try
                {
                    first.Device.Tap("카드 추가");
                    Register(first, "1111222233334444", "12", "옛카드");
                    first.Expect("옛카드 / 기본");
                }
                finally
                {
                    AppRun.Call(HttpMethod.Post, "/iamport/_test/decline");
                }
            }

            // A new install knows no default card: the list is empty until the recovery.
            using var run = new AppRun(tel, code);
            var device = run.Device;
            device.Run("flyout");
            device.Tap("결제수단 관리");
            run.Expect("등록된 카드가 없습니다.");
            device.Tap("카드 추가");
            Register(run, "1111222233334444", "12", "옛카드");
            // The same number, still on the billing side, is found again, and the app asks for its
            // last digits.
            run.Expect("기존에 사용했던 카드정보 1건이 발견되었습니다.");
            device.Run("answer 2 9999");
            // A wrong answer of 9999 costs one attempt and reports two left.
            Assert.Contains("인증이 실패하였습니다. 2회 남았습니다.", device.ToastLog);
            device.Run("answer 2 4444");
            // 4444, the last four digits of the registered number, restores the card.
            Assert.Contains("기존 카드정보가 복구되었습니다.", device.ToastLog);
            // The new registration then counts as a duplicate of the restored card, which is
            // listed as default again.
            run.Expect("카드등록 중복");
            device.Answer("확인");
            run.Expect("옛카드 / 기본");
        }
    }
}
