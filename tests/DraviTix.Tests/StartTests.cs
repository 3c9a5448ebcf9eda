using Xunit;

namespace DraviTix.Tests
{
    /// <summary>The start: MainActivity on the Android stand-in shows the app's first screen.</summary>
    public class StartTests
    {
        [Fact]
        public void FreshInstall_ShowsPermissionPage_ThenSmsVerification()
        {
            using var run = new AppRun();
            run.Expect("(PermissionPage)");
            run.Device.Tap("확인");
            run.Expect("휴대폰번호 인증");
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
    }
}
