using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using Firebase.RemoteConfig;
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup;
using Microsoft.AppCenter.Crashes;

namespace DraviTix.Droid
{
    [IntentFilter(new[] { Intent.ActionView },
          Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
          DataScheme = "dravitix", DataHost = "quick")]
    [Activity(Theme = "@style/MyTheme.Splash", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        // Assigned once in OnCreate; both intent handlers dereference it, so they must not run
        // before LoadApplication.
        App app;
        internal static readonly string CHANNEL_ID = "10000";  //어플에 설정한 기본 채널ID
        public const string TAG = "MainActivity";
        // Extra keys read by NotificationActionFromIntent; DataKey holds a string array, the other
        // two plain strings.
        public const string TitleKey = "title";
        public const string BodyKey = "body";
        public const string DataKey = "data";

        // Null until the first OnCreate, after which it points at the most recently created
        // activity, so other code can call members such as WakeUpScreen.
        internal static MainActivity Instance { get; private set; }

        // Uses Java reflection to put Conscrypt at provider position 1, unless the first
        // registered provider's name already contains Conscrypt (case-insensitive), so a repeated
        // OnCreate does not insert it again. Any failure, such as the class being absent, is only
        // logged as a warning, and startup continues with the existing providers.
        static void InstallConscryptProvider()
        {
            try
            {
                var providers = Java.Security.Security.GetProviders();
                if (providers != null && providers.Length > 0 &&
                    providers[0].Name != null && providers[0].Name.IndexOf("Conscrypt", StringComparison.OrdinalIgnoreCase) >= 0)
                    return;

                // Java의 Conscrypt.newProvider() 호출
                var conscryptClass = Java.Lang.Class.ForName("org.conscrypt.Conscrypt");
                var newProviderMethod = conscryptClass.GetMethod("newProvider");
                // newProvider is static, so it is invoked with a null target, and the returned
                // Java object is cast to Provider so it can be inserted.
                var provider = newProviderMethod.Invoke(null).JavaCast<Java.Security.Provider>();

                // 보안 프로바이더 최우선 삽입
                Java.Security.Security.InsertProviderAt(provider, 1);
            }
            catch (Exception e)
            {
                Android.Util.Log.Warn(TAG, "Conscrypt install failed: " + e.Message);
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Forms reads these static layout ids during activity creation, so they are assigned
            // before base.OnCreate.
            Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = DraviTix.Droid.Resource.Layout.Tabbar;
            Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = DraviTix.Droid.Resource.Layout.Toolbar;

            // Forces the light theme whatever the system dark mode is, and replaces the splash
            // theme from the attribute with MainTheme before the base call builds the window.
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
            SetTheme(Resource.Style.MainTheme);
            base.OnCreate(savedInstanceState);
            Instance = this; // 인스턴스에 Activity 저장

            // Placed ahead of the library init calls, so any provider lookup made during them sees
            // Conscrypt first when insertion succeeded.
            InstallConscryptProvider();
            Xamarin.FormsGoogleMaps.Init(this, savedInstanceState);
            Popup.Init(this);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            app = new App();
            LoadApplication(app);
            GetFcmToken();
            CreateFCMChannel();
            FetchRemoteConfig();

            // The launching intent is handled only after LoadApplication because both handlers
            // call into app; a cold start from a notification tap or a dravitix link is handled
            // here.
            NotificationActionFromIntent(Intent);
            CustomSchemeActionFromIntent(Intent);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // POST_NOTIFICATIONS is a runtime permission only from API 33, so older versions
            // request nothing.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu) //33버전 체크
            {
                string[] permissions = {
            Android.Manifest.Permission.PostNotifications
            };
                if (CheckSelfPermission(permissions[0]) != Permission.Granted)
                {
                    // The toast appears only when the system reports a rationale should be shown;
                    // the request itself repeats on every OnStart while the permission is missing.
                    if (ShouldShowRequestPermissionRationale(permissions[0]))
                    {
                        Android.Widget.Toast.MakeText(Android.App.Application.Context, "알림 허용시 배송현황을 받아보실 수 있습니다.", Android.Widget.ToastLength.Short).Show();
                    }
                    // The request code comes back in OnRequestPermissionsResult, which forwards
                    // every result without checking the code.
                    RequestPermissions(permissions, 2023);
                }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwarding lets Xamarin.Essentials complete its own pending permission requests
            // before the base handler runs.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        // With SingleTop, a notification tap or link that arrives while this activity is on top
        // comes here instead of creating a new activity, so the handlers take the new intent as a
        // parameter.
        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);
            NotificationActionFromIntent(intent);
            CustomSchemeActionFromIntent(intent);
        }

        public override void OnBackPressed()
        {
            // Lets Rg.Plugins.Popup close an open popup first; the base back action runs only when
            // no popup consumes the press.
            Popup.SendBackPressed(base.OnBackPressed);
        }

        void StartSmsRetriever()
        {
        }

        // The token arrives later in GetTokenSuccessListener; no failure listener is attached.
        void GetFcmToken()
        {
            GetTokenSuccessListener listener = new GetTokenSuccessListener();
            Firebase.Messaging.FirebaseMessaging.Instance.GetToken().AddOnSuccessListener(listener);
        }

        // Registers channel CHANNEL_ID with high importance; calling this again on each OnCreate
        // with the same id does not create a second channel.
        private void CreateFCMChannel()
        {
            // Android 8.0 (Oreo, API 26) 이상에서는 알림 채널 생성 필수
            if (Build.VERSION.SdkInt < BuildVersionCodes.O) return;

            var channel = new Android.App.NotificationChannel(
                              CHANNEL_ID,
                              "일반 알림",
                              Android.App.NotificationImportance.High)
            {
                Description = ""
            };

            var mgr = (NotificationManager)GetSystemService(NotificationService);
            mgr.CreateNotificationChannel(channel);
        }

        // Routes a notification tap: a string array under DataKey goes to PushToPage; otherwise a
        // title equal to the fixed status string calls PushToReview, and any other title passes
        // body to PushToPopup. An intent with no extras does nothing.
        private void NotificationActionFromIntent(Intent intent)
        {
            //Intent에 의해서 푸시가 실행되는 지점
            try
            {
                if (intent.Extras != null)
                {
                    var data = intent.Extras.GetStringArray(DataKey);

                    // A missing DataKey also gives null, so an intent with unrelated extras
                    // reaches the title branch and calls PushToPopup with a possibly null body.
                    if (data == null)
                    {
                        var title = intent.Extras.GetString(TitleKey);
                        var body = intent.Extras.GetString(BodyKey);

                        if (title == "입금완료")
                        {
                            app.PushToReview();
                        }
                        else
                        {
                            app.PushToPopup(body);
                        }
                    }
                    else app.PushToPage(data);
                }
            }
            catch (Exception e)
            {
                // Records whether intent and app were non-null, which separates a null reference
                // here from an exception thrown inside App.
                var properties = new Dictionary<string, string>();
                properties.Add("Intent", $"{intent != null}");
                properties.Add("App", $"{app != null}");

                Crashes.TrackError(e, properties);
            }

        }

        private void CustomSchemeActionFromIntent(Intent intent)
        {
            try
            {
                //Intent에 의해서 푸시가 실행되는 지점
                if (intent.Data != null && intent.Data.Host.EndsWith("quick", StringComparison.OrdinalIgnoreCase))
                {
                    string order = intent.Data.GetQueryParameter("order");
                    if (!string.IsNullOrWhiteSpace(order)) app.PushToPage(new[] { order });
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        // Pins FontScale to 1 before the activity's resources exist, so the system font size
        // setting does not resize text; the copy keeps every other setting of the incoming
        // configuration.
        protected override void AttachBaseContext(Android.Content.Context _base)
        {
            var config = new Android.Content.Res.Configuration(_base.Resources.Configuration);
            config.FontScale = 1;

            var context = Android.App.Application.Context.CreateConfigurationContext(config);
            base.AttachBaseContext(context);
        }

        // When the screen is off, takes a dim wake lock that turns the screen on and releases
        // itself after 3000 ms; an interactive device is left alone.
        public void WakeUpScreen()
        {
            //화면꺼져있을 때, 알람받기
            PowerManager powerManager = (PowerManager)GetSystemService(Context.PowerService);
            bool isScreenOn = powerManager.IsInteractive;
            if (!isScreenOn)
            {
                var screenLock = powerManager.NewWakeLock(WakeLockFlags.ScreenDim | WakeLockFlags.AcquireCausesWakeup, "myApp:notificationLock");
                screenLock.Acquire(3000);
            }
        }

        #region 업데이트
        // Returns true only for ConnectionResult.Success; a user-resolvable error is just logged,
        // while any other error also finishes this activity before returning false.
        private bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    Android.Util.Log.Debug(TAG, GoogleApiAvailability.Instance.GetErrorString(resultCode));
                }
                else
                {
                    Android.Util.Log.Debug(TAG, "This device is not supported");
                    Finish();
                }
                return false;
            }
            else
            {
                Android.Util.Log.Debug(TAG, "Google Play Services is available.");
                return true;
            }
        }

        private void FetchRemoteConfig()
        {
            try
            {
                var remoteConfig = FirebaseRemoteConfig.Instance;
                // Fetches time out after 10 seconds, and a fetch within 3600 seconds of the last
                // successful one reuses cached values instead of contacting the server.
                var settings = new FirebaseRemoteConfigSettings.Builder()
                .SetFetchTimeoutInSeconds(10)
                    .SetMinimumFetchIntervalInSeconds(3600)
                    .Build();

                remoteConfig.SetConfigSettingsAsync(settings);
                // Results are handled in RemoteConfigCompleteListener; the catch below covers only
                // exceptions thrown while starting the fetch, not a failed fetch.
                remoteConfig.FetchAndActivate().AddOnCompleteListener(new RemoteConfigCompleteListener());
            }
            catch(Exception e)
            {
                Crashes.TrackError(e);
                Android.Util.Log.Debug(TAG, "Firebase Remote Config Exception: " + e.Message);
            }
        }
        #endregion
    }
}
