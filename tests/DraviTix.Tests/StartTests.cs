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
    }
}
