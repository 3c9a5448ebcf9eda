using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Android.StandIn;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>The start: first launch with SMS verification, the startup checks and the shell.</summary>
    public class StartTests
    {
        [Fact]
        public void FirstLaunch_VerifiesThePhoneBySms_AndTheNextStartOpensTheShell()
        {
            // The data folder is kept after the first run is disposed, so the second start reuses
            // it and finds the number that was already verified.
            string data;
            using (var run = new AppRun())
            {
                data = run.Device.DataFolder;
                run.Expect("(PermissionPage)");
                run.Device.Tap("확인");
                run.Expect("휴대폰번호 인증");
                // A number that is too short is refused with a toast before any code is requested.
                run.Device.Type("휴대폰번호 입력", "010-5555");
                run.Device.Tap("인증번호 받기");
                Assert.Contains("휴대폰번호를 정확히 입력바랍니다.", run.Device.ToastLog);

                run.Device.Type("휴대폰번호 입력", "010-5555-0101");
                run.Device.Tap("인증번호 받기");
                run.Expect("(인증번호 입력)");
                string code = OtpCode("+821055550101");
                // The wrong code only has to differ from the real one: if the sent code is
                // "000000", "111111" is typed instead.
                string wrong = code == "000000" ? "111111" : "000000";
                run.Device.Type("인증번호 입력", wrong);
                run.Device.Tap("인증요청");
                run.Expect("인증번호가 틀립니다.");
                // The error alert has to be dismissed before the code field can be typed into
                // again.
                run.Device.Answer("확인");
                run.Device.Type("인증번호 입력", code);
                run.Device.Tap("인증요청");
                run.Expect("(DashBoard)");
                Assert.Contains("휴대폰번호 인증이 성공하였습니다.", run.Device.ToastLog);
            }

            // The app is started directly on the same data folder instead of through AppRun, so no
            // verification step should appear.
            var again = AndroidDevice.Start(typeof(DraviTix.Droid.MainActivity).Assembly, Environment.GetEnvironmentVariable("DRAVITIX_SETTINGS"), data);
            try
            {
                Assert.NotNull(again.WaitFor("(DashBoard)", 20));
                // The stored number holds digits only: "010-5555-0101" is saved as "01055550101".
                Assert.Equal("01055550101", Xamarin.Essentials.Preferences.Get("tel_number", null));
            }
            finally
            {
                // Stop runs in finally, so the device is stopped even when an assertion fails.
                again.Stop();
            }
        }

        [Fact]
        public void StartWithoutNetwork_AlertsAndExits()
        {
            // The network is cut before AppRun starts, because the startup check reads it at
            // launch.
            Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.None;
            try
            {
                using var run = new AppRun();
                run.Expect("인터넷 연결 또는 WIFI 상태를 확인하신 후 앱을 다시 실행해주세요.");
                run.Device.Answer("확인");
                Assert.True(run.Device.Finished.WaitOne(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                // Restoring Internet access in finally keeps later tests from starting without a
                // network.
                Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.Internet;
            }
        }

        [Fact]
        public void MemberStartup_ShowsTheNotice_TheFlyoutOpensEachMenu_AndBackAtTheRootExits()
        {
            string code = AppRun.CreateCustomer("01055550002", "공지상사");
            // The notice is given content and store_build is raised from 100 to 101, so startup
            // shows the notice and then the update alert.
            using var run = StartWith("01055550002", code, "\"app_notice\": { \"title\": \"\", \"content\": \"\" }",
                "\"app_notice\": { \"title\": \"\", \"content\": \"설 연휴 배송 안내\" }", "\"store_build\": \"100\"", "\"store_build\": \"101\"");
            // Inside the maintenance window, startup stops at the maintenance alert, so nothing
            // after it can be checked.
            if (AppRun.InMaintenanceWindow)
            {
                run.Expect("서버점검 시간입니다.");
                return;
            }
            run.Expect("설 연휴 배송 안내");
            run.Device.Tap("오늘 그만보기");
            // Tapping "오늘 그만보기" stores today's date in yyyy-MM-dd form under ignore_date_notice.
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), Xamarin.Essentials.Preferences.Get("ignore_date_notice", null));
            run.Expect("업데이트 알림");
            run.Device.Tap("닫기");
            run.Device.Run("flyout");
            run.Expect("공지상사");
            foreach (var (menu, page) in new[] { ("주문 관리", "(OrderUsed)"), ("거래처 관리", "(MyCustomerManager)"), ("결제수단 관리", "(PayManager)"),
                ("긴급지원센터", "(CustomerCenter)"), ("앱 설정", "(AppSetting)"), ("오더 접수", "(OrderRegist)") })
            {
                // The flyout is reopened only when it is not already on screen, so the loop works
                // whether or not Back closed it.
                if (!run.Device.ReadScreen().Contains("(Flyout)"))
                    run.Device.Run("flyout");
                run.Device.Tap(menu);
                run.Expect(page);
                run.Device.Back();
            }
            run.Device.Run("flyout");
            run.Device.Tap("이용약관");
            run.Expect("<h3>이용약관");
            run.Device.Back();
            run.Device.Run("flyout");
            run.Device.Tap("개인정보처리방침");
            run.Expect("<h3>개인정보처리방침");
            run.Device.Back();
            run.Device.Run("flyout");
            run.Device.Tap("사업자정보확인");
            run.Expect("[웹] https://www.ftc.go.kr/");
            run.Device.Back();
            run.Device.Run("flyout");
            // With the flyout open, Back closes it before it reaches the root page.
            run.Device.Back();
            Assert.DoesNotContain("(Flyout)", run.Device.ReadScreen());
            // At the root, the first Back only shows a toast and the second one ends the app.
            run.Device.Back();
            Assert.Contains("이전버튼 한번 더 누르시면 종료됩니다.", run.Device.ToastLog);
            run.Device.Back();
            Assert.True(run.Device.Finished.WaitOne(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void GuestOnTheBlockList_CannotLogIn()
        {
            AppRun.CreateCustomer("01055550005", "차단확인"); // starts the server stand-in
            // After this call, logging in with 01055550004 is expected to be refused.
            AppRun.Call(HttpMethod.Post, "/Synetec/CustomerMng/CustomerMng/SaveSubInfo?nCustCode=95385669&nTernNum=0&sCustName=x&sChargeTelNo=01055550004&sDeptName=&sChargeName=");
            using var run = AppRun.StartShell("01055550004");
            // When StartShell gives null, the test ends without checking anything.
            if (run == null)
                return;
            run.Expect("(DashBoard)");
            run.Device.Run("flyout");
            run.Device.Tap("로그인");
            run.Expect("죄송합니다. 로그인이 불가합니다.");
        }

        [Fact]
        public void BuildBelowTheMinimum_ShowsTheUpdatePage()
        {
            string code = AppRun.CreateCustomer("01055550003", "버전상사");
            // Builds are compared as numbers: build 100 passes a minimum of 99.
            using (var newer = StartWith("01055550003", code, "\"minimum_build\": \"100\"", "\"minimum_build\": \"99\""))
                if (!AppRun.InMaintenanceWindow)
                    newer.Expect("(DashBoard)");
            // A minimum of 101 is above the current build 100, so the update page must appear.
            using var run = StartWith("01055550003", code, "\"minimum_build\": \"100\"", "\"minimum_build\": \"101\"");
            if (AppRun.InMaintenanceWindow)
            {
                run.Expect("서버점검 시간입니다.");
                return;
            }
            run.Expect("(UpdatePage)");
            run.Expect("현재버전 : V1.0.0(100)");
            run.Device.Back();
            Assert.Contains("이전버튼 한번 더 누르시면 종료됩니다.", run.Device.ToastLog);
            run.Device.Back();
            Assert.True(run.Device.Finished.WaitOne(TimeSpan.FromSeconds(10)));
        }

        /// <summary>
        /// Starts the app as <see cref="AppRun"/> does, on the test settings with each text of <paramref name="fromTo"/>
        /// replaced by the one after it (Remote Config values are read at the start; the file is put back afterwards).
        /// The server stand-in must be running (AppRun.CreateCustomer starts it), so that the file is this run's.
        /// </summary>
        static AppRun StartWith(string tel, string code, params string[] fromTo)
        {
            // The file is read from the test output folder, so the app started below picks up the
            // edited copy.
            string path = Path.Combine(AppContext.BaseDirectory, "settings.test.json");
            string text = File.ReadAllText(path), edited = text;
            Assert.Contains(AppRun.ServerUrl, text);
            // fromTo holds from/to pairs: index 0 is replaced by 1, 2 by 3, and each later pair
            // sees the text left by the earlier ones.
            for (int i = 0; i < fromTo.Length; i += 2)
            {
                // A "from" text that is missing fails the test instead of silently leaving the
                // setting unchanged.
                Assert.Contains(fromTo[i], edited);
                edited = edited.Replace(fromTo[i], fromTo[i + 1]);
            }
            File.WriteAllText(path, edited);
            try
            {
                return new AppRun(tel, code);
            }
            finally
            {
                // The original text is put back once the constructor returns or throws.
                File.WriteAllText(path, text);
            }
        }

        /// <summary>The code the OTP stand-in "sent" to <paramref name="phone"/> (its log line), the latest one.</summary>
        static string OtpCode(string phone)
        {
            // The log is polled up to 50 times with 100 ms between tries, so the wait is about
            // five seconds.
            for (int i = 0; i < 50; i++)
            {
                // The escaped prefix is followed by six digits, and the last match is used so a
                // resent code wins over an earlier one.
                var found = Regex.Matches(AppRun.ServerLog.ToString(), Regex.Escape($"[otp] {phone}: 인증번호 [") + @"(\d{6})\]");
                if (found.Count > 0)
                    return found.Last().Groups[1].Value;
                Thread.Sleep(100);
            }
            throw new InvalidOperationException("no OTP code sent to " + phone);
        }
    }
}
