/*
 * Exercises the flyout's user section against a phone with two profiles: editing a profile,
 * switching between them, logging out, and deleting one. Profiles and orders are seeded through
 * AppRun's HTTP calls. The stored customer row is read back through the GetMainInfoByCustCode
 * endpoint, so each UI step is checked against what the server kept. OpenMyInfo opens the page by
 * tapping the header text, so callers must pass exactly what the header shows at that point.
 */
using System;
using System.Net.Http;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>My info (flyout user section): edit, switch profile, log out, delete the account.</summary>
    public class MyInfoTests
    {
        /// <summary>
        /// Customer-info query; the customer code is appended to it.
        /// </summary>
        const string MainInfo = "/Synetec/CustomerMng/CustomerMng/GetMainInfoByCustCode?nCustCode=";

        /// <summary>Opens MyInfoPage from the flyout's user section showing <paramref name="name"/>.</summary>
        static void OpenMyInfo(AppRun run, string name)
        {
            run.Device.Run("flyout");
            run.Device.Tap(name);
            // The header tap pushes the page under the open flyout; closing it shows the page.
            run.Device.Run("flyout");
            run.Expect("(MyInfoPage)");
        }

        [Fact]
        public void Member_EditsContact_SwitchesProfile_LogsOut_AndDeletesTheAccount()
        {
            const string tel = "01066100011";
            // Both profiles share one phone. extra appends the URL-escaped department and contact
            // as query parameters.
            string first = AppRun.CreateCustomer(tel, "마바상사", extra: "&sDept=" + Uri.EscapeDataString("총무팀") + "&sCharge=" + Uri.EscapeDataString("박사원"));
            string second = AppRun.CreateCustomer(tel, "사아상회", extra: "&sDept=" + Uri.EscapeDataString("영업팀"));
            // Both profiles get account number 710, tying them to one company; the test expects
            // that company's department list to offer 영업팀.
            AppRun.Call(HttpMethod.Post, "/callcenter/customer/" + first, "{\"거래처번호\":710}");
            AppRun.Call(HttpMethod.Post, "/callcenter/customer/" + second, "{\"거래처번호\":710}");
            using var run = AppRun.StartShell(tel, first);
            if (run == null)
                return;
            var device = run.Device;

            // Edit: the department from the company's list; a company member needs a contact.
            OpenMyInfo(run, "마바상사 박사원");
            device.Tap("회원 정보 수정");
            device.Tap("부서검색");
            run.Expect("(PopupDeptList)");
            device.Select("영업팀");
            // Replacing the contact with a single space leaves it blank, which a company member
            // cannot save.
            device.Type("박사원", " ");
            device.Tap("저장");
            Assert.Contains("담당자 정보 필수 입력입니다.", device.ToastLog);
            device.Type(" ", "김대리");
            device.Tap("저장");
            Assert.Contains("고객 정보가 수정되었습니다.", device.ToastLog);
            string stored = AppRun.Call(HttpMethod.Get, MainInfo + first);
            // The edited contact is stored under 담당직위, and the chosen department under 부서명.
            Assert.Contains("\"담당직위\":\"김대리\"", stored);
            Assert.Contains("\"부서명\":\"영업팀\"", stored);

            // Switch to the phone's other profile.
            OpenMyInfo(run, "마바상사 김대리");
            device.Tap("업무 프로필 변경");
            // Of the phone's two profiles, only the one not in use is offered.
            run.Expect("1건의 고객정보가 있습니다.");
            device.Select("사아상회");
            device.Tap("전환하기");
            Assert.Contains("업무 프로필이 변경되었습니다.", device.ToastLog);
            device.Run("flyout");
            run.Expect("사아상회");

            // Log out: the guest shell.
            device.Run("flyout");
            OpenMyInfo(run, "사아상회");
            device.Tap("로그아웃");
            device.Answer("예");
            Assert.Contains("로그아웃 되었습니다.", device.ToastLog);
            device.Run("flyout");
            // After logout the flyout shows the guest shell's login button.
            run.Expect("[누름] 로그인");

            // Log in with the first profile again and delete it.
            device.Tap("로그인");
            device.Run("flyout");
            device.Select("마바상사");
            device.Tap("사용하기");
            OpenMyInfo(run, "마바상사 김대리");
            device.Tap("회원탈퇴");
            device.Type("탈퇴 사유", "이사");
            device.Tap("탈퇴하기");
            device.Answer("예");
            Assert.Contains("탈퇴 요청이 정상적으로 처리되었습니다.", device.ToastLog);
            stored = AppRun.Call(HttpMethod.Get, MainInfo + first);
            // Deletion marks the profile unused and stores the reason in 메모 with the "탈퇴사유:"
            // prefix.
            Assert.Contains("\"사용여부\":\"N\"", stored);
            Assert.Contains("\"메모\":\"탈퇴사유:이사\"", stored);

            device.Run("flyout");
            device.Tap("로그인");
            device.Run("flyout");
            // The deleted profile is no longer offered at login; only the other one is listed.
            string screen = run.Expect("1건의 고객정보가 있습니다.");
            Assert.Contains("사아상회", screen);
            Assert.DoesNotContain("마바상사", screen);
        }

        [Fact]
        public void DeleteAccount_WithAnOrderInProgress_IsRefused()
        {
            const string tel = "01066100021";
            string code = AppRun.CreateCustomer(tel, "자차상사");
            // A raw order row dated today in yyyyMMdd with 상태 "10" counts as an order in progress
            // for this customer.
            AppRun.Call(HttpMethod.Post, "/Synetec/Order/RcptState/InsertOrderTodayByPureTable",
                $"[{{\"고객코드\":{code},\"전화번호\":\"{tel}\",\"상태\":\"10\",\"오더일자\":\"{DateTime.Now:yyyyMMdd}\"}}]");
            using var run = AppRun.StartShell(tel, code);
            if (run == null)
                return;
            OpenMyInfo(run, "자차상사");
            run.Device.Tap("회원탈퇴");
            run.Device.Tap("탈퇴하기");
            run.Device.Answer("예");
            run.Expect("진행중인 오더가 있습니다. 오더 완료후에 탈퇴신청 부탁드립니다.");
            // The refused deletion leaves the profile's 사용여부 at Y.
            Assert.Contains("\"사용여부\":\"Y\"", AppRun.Call(HttpMethod.Get, MainInfo + code));
        }
    }
}
