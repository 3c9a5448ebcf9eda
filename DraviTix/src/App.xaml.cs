using Common_QuickStd;
using Newtonsoft.Json.Linq;
using DraviTix.Model;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using System;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    public partial class App : Application
    {
        public static bool IsInit { get; private set; } = false;
        public static RestService RestService { get; } = new RestService();
        public static DBService DBService { get; } = new DBService();
        public static SignalRService SignalRService { get; } = new SignalRService();
        public static MembershipService MemberService { get; } = new MembershipService();
        public static string CallCenterSerial { get; set; } = "2";
        public static string PermSerial { get; set; } = null;
        public static string PermToken { get; set; } = null;
        public static bool IsMember { get; set; } = false;
        public static string MemberLoginId { get; set; } = null;

        public static double ScreenWidth { get; set; } = 0;
        public static double ScreenHeight { get; set; } = 0;
        public static double SizeRatio { get; set; } = 1;

        private const string _PUSH_MSG_KEY = "PushAlertMessage";
        public static bool CanOrderCancelAfterRunDelay { get; set; } = false;
        public static bool IsTargetMarketing { get; set; } = false;
        public static bool CanMarketingDiffFee { get; set; } = false;
        public static bool PartnerAppUse { get; set; } = true;
        public static bool RunDelayReject { get; set; } = false;


        public static int FirebaseCustAppVerCode
        {
            get => Preferences.Get("fb_produp", 43);
            private set
            {
                if (FirebaseCustAppVerCode != value)
                    Preferences.Set("fb_produp", value);
            }
        }
        public static int FirebaseCourierAppVerCode
        {
            get => Preferences.Get("fb_packup", 46);
            private set
            {
                if (FirebaseCourierAppVerCode != value)
                    Preferences.Set("fb_packup", value);
            }
        }


        public App()
        {
            InitializeComponent();
            MainPage = new SplashPage();
        }

        [HandleProcessCorruptedStateExceptions]
        protected override async void OnStart()
        {
#if DEBUG
            Preferences.Set("analytics_enable", false);
#else
            if (!Preferences.ContainsKey("analytics_enable"))
            {
                Preferences.Set("analytics_enable", true);
                Microsoft.AppCenter.AppCenter.Start("android={Your Android App secret here};" +
                                        "uwp={Your UWP App secret here};" +
                                        "ios={Your iOS App secret here}",
                                        typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));
            }
            else if (Preferences.Get("analytics_enable", true))
            {
                Microsoft.AppCenter.AppCenter.Start("android={Your Android App secret here};" +
                                        "uwp={Your UWP App secret here};" +
                                        "ios={Your iOS App secret here}",
                                        typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));
            }
#endif
            try
            {
                var info = DeviceDisplay.MainDisplayInfo;
                App.ScreenWidth = info.Width / info.Density;
                App.ScreenHeight = info.Height / info.Density;
                App.SizeRatio = App.ScreenHeight / 640;
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }

            string oldVersion = Preferences.Get("app_ver", null);
            string curVersion = VersionTracking.CurrentVersion;
            Preferences.Set("app_ver", curVersion);
            var oldVersions = string.IsNullOrEmpty(oldVersion) ? new int[] { 0, 0, 0 } : oldVersion.Split('.').ToIntArray();
            if (oldVersions[0] < 3 || (oldVersions[0] == 3 && oldVersions[1] < 8))
            {
                Preferences.Set("notice3.8", false);
            }

            IsInit = true;
            if (VersionTracking.IsFirstLaunchForCurrentBuild)
            {
                await AppShell.Instance.Navigation.PushModalAsync(new TechNoticePage(), false);
            }
            else if (!App.IsMember)
            {
                SetMainPageConnectServer();
                await AppShell.Instance.Navigation.PushModalAsync(new LoginMethodPage(), false);
                if (PushNotificationExtension.PushMsg != null)
                {
                    try
                    {
                        Preferences.Set(_PUSH_MSG_KEY, PushNotificationExtension.PushMsg);
                        await AppShell.Instance.Navigation.PushModalAsync(new NoticeView(PushNotificationExtension.PushMsg), false);
                    }
                    catch (Exception e)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    }
                }
            }
            else
            {
                bool isValidToken = false;
                try
                {
                    string serverVersion = Preferences.Get("version", null);
                    if (serverVersion == null)
                    {
                        Page page = new LoadingView("서버 연결 중");
                        await AppShell.Instance.Navigation.PushModalAsync(page);
                        //10초 이내에 서버 버전을 가져옴
                        for (int i = 0; i < 10; i++)
                        {
                            if (Preferences.Get("version", null) != null)
                            {
                                isValidToken = true;
                                break;
                            }
                            await Task.Delay(1000);
                        }
                        await AppShell.Instance.Navigation.PopModalAsync();
                    }
                    else isValidToken = true;

                    if (!isValidToken)
                    {
                        Common.Toast("서버 연결이 원활하지 않습니다.\n잠시후에 다시 확인바랍니다.", EToastDuration.SHORT);
                        SetMainPageConnectServer();
                        await AppShell.Instance.Navigation.PushModalAsync(new LoginMethodPage(), false);
                        PushNotificationExtension.PushMsg = null;
                        return;
                    }

                    if (AppShell.Instance.VM.MemberPw == "SnsPassword")
                    {
                        SetMainPageConnectServer();
                        await AppShell.Instance.Navigation.PushModalAsync(new LoginTypePage("2"), false);
                        PushNotificationExtension.PushMsg = null;
                        return;
                    }
                    App.RestService.ClearToken();
                    Page loadingPage = new LoadingView("로그인 중");
                    await AppShell.Instance.Navigation.PushModalAsync(loadingPage);
                    var (success, res) = await RestService.Auth(AppShell.Instance.VM.MemberId, AppShell.Instance.VM.MemberPw);
                    if (success)
                    {
                        if (!res._jo.ContainsKey("message"))
                        {
                            Common.Toast("회원정보가 잘못되었습니다.", EToastDuration.SHORT);
                            App.RestService.ClearToken();
                            SetMainPageConnectServer();
                            await AppShell.Instance.Navigation.PushModalAsync(new LoginMethodPage(), false);
                            PushNotificationExtension.PushMsg = null;
                        }
                        else
                        {
                            string message = res._jo["message"].ToString();
                            string md = res._jo["data"].ToString();
                            string date = res._jo["date"].ToString();

                            var data = await DBService.CreateTable<DBMember>();
                            if (!data.IsError)
                            {
                                if (md != "003" && md != "007")
                                {
                                    await DBService.DeleteAll<DBMember>();
                                }
                            }
                            string fbToken = Preferences.Get("fb_id", "");
                            var json = new FBTokenJsonModel
                            {
                                regyn = "0",
                                token = string.IsNullOrEmpty(fbToken) ? "TEST" : fbToken,
                                tr_id = AppShell.Instance.VM.MemberId,
                                appinfo = "Android" + VersionTracking.CurrentVersion + CodeExtensions.GetCustAppPatch(),
                            };
                            var (isSuccess, jo) = await RestService.Do(json);
                            if (isSuccess && jo.ContainsKey("api_res_code") && (int)jo["api_res_code"] == 200)
                            {
                                FirebaseCustAppVerCode = jo["prod_pversion_a"].ToString().ToIntCode();
                                FirebaseCourierAppVerCode = jo["packup_rversion_a"].ToString().ToIntCode();
                            }

                            removePage();
                            SetMainPageConnectServer();

                            var (isOk, list) = await App.SignalRService.Order_Cust_MemberAuthFB(App.MemberLoginId);
                            if (isOk && (list == null || list.Count == 0))
                            {
                                await AppShell.Instance.Navigation.PushModalAsync(new LoadingView("로그인 중"), false);
                                await App.MemberService.LoginProc(AppShell.Instance.VM.MemberId, AppShell.Instance.VM.MemberPw, 3);
                                await AppShell.Instance.Navigation.PopModalAsync(false);
                                await AppShell.Instance.Navigation.PushModalAsync(new LoginMethodPage(), false);
                            }
                        }
                    }
                    else
                    {
                        App.RestService.ClearToken();
                        await WebSignalRService.StopService();
                        SetMainPageConnectServer();
                        await AppShell.Instance.Navigation.PushModalAsync(new LoginMethodPage(), false);
                    }
                    removePage();
                }
                catch (Exception e)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    App.RestService.ClearToken();
                    App.IsMember = false;
                    App.MemberLoginId = null;
                    AppShell.Instance.VM.Etc2 = "N";
                    SetMainPageConnectServer();
                    await AppShell.Instance.Navigation.PushModalAsync(new LoginMethodPage(), false);
                    PushNotificationExtension.PushMsg = null;
                    removePage();
                }
            }
            if (PushNotificationExtension.PushMsg != null)
            {
                try
                {
                    if (Preferences.ContainsKey(_PUSH_MSG_KEY))
                    {
                        var prevMsg = Preferences.Get(_PUSH_MSG_KEY, null);
                        if (PushNotificationExtension.PushMsg != prevMsg)
                        {
                            Preferences.Set(_PUSH_MSG_KEY, PushNotificationExtension.PushMsg);
                            await AppShell.Instance.Navigation.PushModalAsync(new NoticeView(PushNotificationExtension.PushMsg), false);
                        }
                    }
                    else
                    {
                        Preferences.Set(_PUSH_MSG_KEY, PushNotificationExtension.PushMsg);
                        await AppShell.Instance.Navigation.PushModalAsync(new NoticeView(PushNotificationExtension.PushMsg), false);
                    }
                }
                catch (Exception e)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                }
            }
            PushNotificationExtension.PushMsg = null;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void OnSleep()
        {
            try
            {
                if (App.SignalRService.IsConnect)
                {
                    try
                    {
                        _ = WebSignalRService.StartService();
                    }
                    catch (Exception) { }
                }
            }
            catch { }

            Preferences.Set("lifecycle_forcegc", true);
            MessagingCenter.Send(this, "OnSleep");
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void OnResume()
        {
            try
            {
                //웹소켓 끊길 경우 연결, 로그인 서비스만 진행
                if (!App.SignalRService.IsConnect && !IsServiceLoading)
                {
                    _ = WebSignalRService.StartService();
                }
            }
            catch { }

            MessagingCenter.Send(this, "OnResume");
        }

        public static bool IsServiceLoading { get; set; } = false;
        private static void removePage()
        {
            if (AppShell.Instance.Navigation.NavigationStack.Count > 0)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    Page page = AppShell.Instance.Navigation.NavigationStack[AppShell.Instance.Navigation.NavigationStack.Count - 1];
                    if (page.GetType().Equals(typeof(LoadingView)))
                    {
                        await AppShell.Instance.Navigation.PopModalAsync(false);
                    }
                    else
                    {
                        if (AppShell.Instance.Navigation.ModalStack.Count > 0)
                        {
                            page = AppShell.Instance.Navigation.ModalStack[AppShell.Instance.Navigation.ModalStack.Count - 1];
                            if (page.GetType().Equals(typeof(LoadingView)))
                            {
                                await AppShell.Instance.Navigation.PopModalAsync(false);
                            }
                        }
                    }
                });
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public static async Task<bool> LoginFromAppStart()
        {
            string cust = Preferences.Get("cust_code", "0");
            string comp = Preferences.Get("comp_code", "0");
            string loginId = Preferences.Get("cust_telno", "");

            if (cust == "0" || comp != "0")
                return false;
            if (loginId == "" || loginId.ToIntPhone() == null)
                return false;

            if (App.IsMember)
            {
                await Task.Delay(3000);
                return false;
            }
            string fbToken = Preferences.Get("fb_id", "");
            var (success, res) = await App.RestService.Do("MBER_LOGIN_WEB", $"MBER_TELNO={loginId}&FB_TOKEN={fbToken}");
            if (success)
            {
                string json = res._str;
                Match match = Regex.Match(json, @"api_res_code.(?<code>\d+)");
                if (match.Success)
                {
                    if (int.Parse(match.Groups["code"].Value) == 200)
                    {
                        match = Regex.Match(json, @"member_id.(?<code>\d+)");
                        if (match.Success)
                        {
                            string id = match.Groups["code"].Value;
                            match = Regex.Match(json, @"member_no.(?<code>\d+)");
                            if (match.Success)
                            {
                                string no = match.Groups["code"].Value;
                                SignalRService.m_bLoadUserInfoCompleted = false;
                                bool isProtectKorea = false;
                                if (await SignalRService.Order_Req_LoadUserInfo(cust, no, loginId, "3", "N"))
                                {
                                    while (!SignalRService.m_bLoadUserInfoCompleted)
                                    {
                                        await Task.Delay(50);
                                    }
                                    App.IsTargetMarketing = false;
                                    App.CanMarketingDiffFee = false;
                                    App.PartnerAppUse = true;
                                    if (!string.IsNullOrEmpty(App.MemberLoginId))
                                    {
                                        await SignalRService.Order_Cust_SetFB(fbToken, VersionTracking.CurrentVersion + CodeExtensions.GetCustAppPatch());
                                        await SignalRService.Order_Cust_AppSettingInfo(App.MemberLoginId);
                                        while (!App.IsInit)
                                        {
                                            await Task.Delay(50);
                                        }
                                    }
                                    await SignalRService.Order_Client("APP버전정보, 로그인");
                                }
                                else
                                {
                                    Common.Toast("잠시후에 자동로그인을 다시 시도합니다.", EToastDuration.SHORT);
                                    return false;
                                }
                                App.IsMember = true;
                                App.PermSerial = id;
                                App.PermToken = no;

                                //택배사약관정보가 없으면 약관정보를 가져옴
                                if (AppShell.Instance.VM.CourierContent == null)
                                {
                                    await App.SignalRService.Order_Cust_PartnerAppTerm();
                                }

                                return true;
                            }
                        }
                    }
                    else if (int.Parse(match.Groups["code"].Value) == 300)
                    {
                        Common.Toast("먼저 회원가입해 주시기 바랍니다.", EToastDuration.SHORT);
                    }
                }
            }
            return false;
        }
    }
}
