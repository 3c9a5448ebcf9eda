using System;
using System.IO;
using System.Linq;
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
            string data;
            using (var run = new AppRun())
            {
                data = run.Device.DataFolder;
                run.Expect("(PermissionPage)");
                run.Device.Tap("확인");
                run.Expect("휴대폰번호 인증");
                run.Device.Type("휴대폰번호 입력", "010-5555");
                run.Device.Tap("인증번호 받기");
                Assert.Contains("휴대폰번호를 정확히 입력바랍니다.", run.Device.ToastLog);

                run.Device.Type("휴대폰번호 입력", "010-5555-0101");
                run.Device.Tap("인증번호 받기");
                run.Expect("(인증번호 입력)");
                string code = OtpCode("+821055550101");
                string wrong = code == "000000" ? "111111" : "000000";
                run.Device.Type("인증번호 입력", wrong);
                run.Device.Tap("인증요청");
                run.Expect("인증번호가 틀립니다.");
                run.Device.Answer("확인");
                run.Device.Type("인증번호 입력", code);
                run.Device.Tap("인증요청");
                run.Expect("(DashBoard)");
                Assert.Contains("휴대폰번호 인증이 성공하였습니다.", run.Device.ToastLog);
            }

            var again = AndroidDevice.Start(typeof(DraviTix.Droid.MainActivity).Assembly, Environment.GetEnvironmentVariable("DRAVITIX_SETTINGS"), data);
            try
            {
                Assert.NotNull(again.WaitFor("(DashBoard)", 20));
                Assert.Equal("01055550101", Xamarin.Essentials.Preferences.Get("tel_number", null));
            }
            finally
            {
                again.Stop();
            }
        }

        [Fact]
        public void StartWithoutNetwork_AlertsAndExits()
        {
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
                Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.Internet;
            }
        }

        [Fact]
        public void Member_StartsOnTheShell_WithTheProfileFromTheServer()
        {
            string code = AppRun.CreateCustomer("01055550001", "테스트상사");
            using var run = new AppRun("01055550001", code);
            if (AppRun.InMaintenanceWindow)
            {
                run.Expect("서버점검 시간입니다.");
                return;
            }
            run.Device.Run("flyout");
            run.Expect("테스트상사");
        }

        /// <summary>The code the OTP stand-in "sent" to <paramref name="phone"/> (its log line), the latest one.</summary>
        static string OtpCode(string phone)
        {
            for (int i = 0; i < 50; i++)
            {
                var found = Regex.Matches(AppRun.ServerLog.ToString(), Regex.Escape($"[otp] {phone}: 인증번호 [") + @"(\d{6})\]");
                if (found.Count > 0)
                    return found.Last().Groups[1].Value;
                Thread.Sleep(100);
            }
            throw new InvalidOperationException("no OTP code sent to " + phone);
        }
    }
}
