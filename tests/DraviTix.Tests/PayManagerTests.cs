using System.Net.Http;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>Payment cards (결제수단 관리): registration through the billing stand-in, default card, delete.</summary>
    public class PayManagerTests
    {
        /// <summary>Fills the open PopupCardRegist (entries 7-10 are the card number) and taps register.</summary>
        static string Register(AppRun run, string number, string month, string alias)
        {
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
            using var run = new AppRun(tel, code);
            if (AppRun.InMaintenanceWindow)
            {
                run.Expect("서버점검 시간입니다.");
                return;
            }
            var device = run.Device;
            device.Run("flyout");
            device.Tap("결제수단 관리");
            run.Expect("등록된 카드가 없습니다.");

            device.Tap("카드 추가");
            Register(run, "1234567890123456", "13", "회사카드");
            Assert.Contains("유효기간 앞2자리 확인바랍니다.", device.ToastLog);
            Register(run, "1234567890123456", "12", "회사카드");
            run.Expect("카드등록 에러");
            device.Answer("확인");
            device.Back();
            run.Expect("등록된 카드가 없습니다.");

            AppRun.Call(HttpMethod.Post, "/iamport/_test/approve");
            try
            {
                device.Tap("카드 추가");
                Register(run, "1234567890123456", "12", "회사카드");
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
            Assert.Equal("77200001-01", Xamarin.Essentials.Preferences.Get("card_default", null));

            device.Select("회사카드");
            device.Tap("카드 삭제하기");
            device.Answer("예");
            string screen = device.ReadScreen();
            Assert.DoesNotContain("회사카드", screen);
            Assert.Contains("개인카드", screen);
        }
    }
}
