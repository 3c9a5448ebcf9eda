/*
 * Settings page that shows and edits the delivery-delay alert interval and the app version. The
 * stored interval preference is the single source of truth: zero means alerts are off, and any
 * positive value is the interval in minutes. The field isEnabledPushRunDelay mirrors that
 * preference, and the toggle and picker handlers both update the preference, the field and the
 * labels together. The constructor also sets isLatestVersion, which decides whether tapping the
 * store row shows a toast or opens the platform store.
 */
using DraviTix.Model;
using DraviTix.Util;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppSetting : ContentPage
    {
        /// <summary>
        /// Flipped by the toggle handler rather than re-read from preferences, so every write of
        /// the interval must keep it in step.
        /// </summary>
        private bool isEnabledPushRunDelay;
        private bool isLatestVersion = true;
        public AppSetting()
        {
            InitializeComponent();

            // When the key is unset the default is 10, so a fresh install starts with alerts on at
            // 10 minutes.
            int curIntervalTime = Preferences.Get("interval_in_app_run_delay", 10);
            isEnabledPushRunDelay = curIntervalTime > 0;

            ChangeSwitchUI(btnPushRunDelay, isEnabledPushRunDelay);
            lbIntervalTime.IsVisible = isEnabledPushRunDelay;
            lbIntervalTime.Text = $"{curIntervalTime}분 간격";

            lbCurVersion.Text = $"버전 v{AppInfo.VersionString}";
            // Build strings are compared numerically when both are whole numbers, otherwise as
            // text; the update label shows only when the stored store build sorts after the
            // installed one.
            if (App.ConfigManager.MyVersion.StoreBuild != null && CompareBuild(AppInfo.BuildString, App.ConfigManager.MyVersion.StoreBuild) < 0)
            {
                lbStoreVersion.Text = "업데이트";
                isLatestVersion = false;
            }
        }

        internal static int CompareBuild(string installed, string store)
        {
            // Numeric comparison handles multi-digit builds. For example, "9" against "10" gives
            // -1, where a plain text comparison would rank "9" after "10". If either string is not
            // a whole number, such as "1.2.3", the method falls back to string ordering.
            if (long.TryParse(installed, out long a) && long.TryParse(store, out long b))
            {
                return a.CompareTo(b);
            }
            return string.Compare(installed, store);
        }

        private void ChangeSwitchUI(ImageButton button, bool isToggled)
        {
            if (isToggled)
            {
                button.Source = ImageSource.FromFile("toggle_on");
            }
            else
            {
                button.Source = ImageSource.FromFile("toggle_off");
            }
        }

        private void Toggle_PushTracking_Clicked(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Turning alerts on always writes 10 minutes and never restores an earlier chosen
        /// interval.
        /// </summary>
        private void Toggle_PushRunDelay_Clicked(object sender, System.EventArgs e)
        {
            isEnabledPushRunDelay = !isEnabledPushRunDelay;
            ChangeSwitchUI(btnPushRunDelay, isEnabledPushRunDelay);
            lbIntervalTime.IsVisible = isEnabledPushRunDelay;
            if (isEnabledPushRunDelay)
            {
                Preferences.Set("interval_in_app_run_delay", 10);
                lbIntervalTime.Text = $"{10}분 간격";
            }
            else
            {
                Preferences.Set("interval_in_app_run_delay", 0);
                Common.Toast("배송지연 알림을 수신하지 않습니다.", EToastDuration.SHORT);
            }
        }

        async void OpenTimePopupPicker_Tapped(object sender, System.EventArgs e)
        {
            (sender as View).IsEnabled = false;
            PopupPicker popupPicker = new PopupPicker("알림간격 변경", Model.PopupPickerData.TimePickerData, 0);
            int resultCode = await popupPicker.Show();
            // A negative result leaves the stored interval and the labels untouched.
            if (resultCode >= 0)
            {
                Preferences.Set("interval_in_app_run_delay", resultCode);
                if (resultCode == 0)
                {
                    // Choosing 0 reuses the toggle handler, which flips the flag. When the flag is
                    // on, this hides the label, writes 0 again and shows the toast.
                    Toggle_PushRunDelay_Clicked(null, null);
                }
                else
                {
                    lbIntervalTime.Text = $"{Preferences.Get("interval_in_app_run_delay", resultCode)}분 간격";
                }
            }
            (sender as View).IsEnabled = true;
        }

        async void OpenStore_Tapped(object sender, System.EventArgs e)
        {
            (sender as View).IsEnabled = false;

            if (isLatestVersion)
            {
                Common.Toast("최신버전입니다.", EToastDuration.SHORT);
                // Keeps the row disabled for 100 ms after the toast before it is re-enabled.
                await System.Threading.Tasks.Task.Delay(100);
            }
            else
            {
                // On any other platform nothing opens, and the row is simply re-enabled.
                if (Device.RuntimePlatform == "Android")
                {
                    await Launcher.OpenAsync(new System.Uri("market://details?id=YOUR_ANDROID_PACKAGE_ID"));
                }
                else if (Device.RuntimePlatform == "iOS")
                {
                    await Launcher.OpenAsync(new System.Uri($"itms-apps://itunes.apple.com/app/idYOUR_APP_STORE_ID"));
                }
            }

            (sender as View).IsEnabled = true;
        }
    }
}
