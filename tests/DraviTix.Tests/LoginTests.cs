using System.Net.Http;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>Login: a phone with no profile registers as a new customer; a phone with two picks one of them.</summary>
    public class LoginTests
    {
        const string ListByTel = "/Synetec/CustomerMng/CustomerMng/GetMainNSubListByTelNum?sTelNum=";

        [Fact]
        public void NewPhone_Registers_ThenTwoProfilesAreListed_AndTheChosenOneLogsIn()
        {
            const string tel = "01066100001";
            using var run = AppRun.StartShell(tel);
            if (run == null)
                return;
            var device = run.Device;
            device.Run("flyout");
            device.Tap("로그인");
            // The header tap pushes the page under the open flyout; closing it shows the page.
            device.Run("flyout");
            run.Expect("(NewCustomer)");

            device.Tap("신규등록");
            Assert.Contains("고객명을 입력해주세요.", device.ToastLog);
            device.Type("고객명을 입력해주세요", "가나상사");
            device.Tap("신규등록");
            Assert.Contains("주소를 입력해주세요.", device.ToastLog);

            device.Tap("변경");
            device.Type("지번 또는 건물번호 포함된 주소입력", "역삼동");
            device.Tap("검색");
            run.Expect("지번 또는 건물번호 포함된 주소를 입력해주세요.");
            device.Answer("확인");
            device.Type("역삼동", "테헤란로 152");
            device.Tap("검색");
            device.Select("서울 강남구 테헤란로 152");
            run.Expect("서울 강남구 역삼동 737");
            device.Tap("신규등록");
            device.Answer("예");
            run.Expect("(DashBoard)");
            Assert.Contains("신규가입 고객님! 환영합니다!", device.ToastLog);
            string list = AppRun.Call(HttpMethod.Get, ListByTel + tel);
            Assert.Contains("\"s고객명\":\"가나상사\"", list);
            Assert.Matches("\"S고객아이디\":\"m\\d+\"", list);

            // A second profile of the same phone: after logging out both are offered.
            AppRun.CreateCustomer(tel, "다라상회");
            device.Run("flyout");
            device.Tap("btn_logout");
            device.Answer("예");
            Assert.Contains("로그아웃 되었습니다.", device.ToastLog);
            device.Run("flyout");
            device.Tap("로그인");
            device.Run("flyout");
            run.Expect("2건의 고객정보가 있습니다.");
            run.Expect("가나상사");
            device.Select("다라상회");
            device.Tap("사용하기");
            Assert.Contains("로그인 되었습니다.", device.ToastLog);
            device.Run("flyout");
            run.Expect("다라상회");
        }
    }
}
