/*
 * Shows the installed app version beside the store version from the config manager, opens the
 * platform's store page when the update button is tapped, and exits the app only after two back
 * presses within two seconds.
 */
using DraviTix.NativeService;
using DraviTix.Util;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdatePage : ContentPage
    {
        /// <summary>
        /// Set by the first back press and cleared two seconds later; a back press while it is set
        /// exits the app.
        /// </summary>
        bool backButtonPressedOnce = false;

        public UpdatePage()
        {
            InitializeComponent();

            this.lbCurVersion.Text = "현재버전 : V" + AppInfo.VersionString + "(" + AppInfo.BuildString + ")";
            this.lbStoreVersion.Text = "최신버전 : V" + App.ConfigManager.MyVersion.StoreVersion + "(" + App.ConfigManager.MyVersion.StoreBuild + ")";
        }

        private async void ButtonUpdate_Clicked(object sender, EventArgs e)
        {
            // 스토어 앱 업데이트 페이지 열기
            (sender as View).IsEnabled = false;
            // Only Android and iOS open a store page; on any other platform the button is just
            // disabled and re-enabled.
            if (Device.RuntimePlatform == "Android")
            {
                await Launcher.OpenAsync(new Uri("market://details?id=" + "YOUR_PACKAGE_ID"));

            }
            else if (Device.RuntimePlatform == "iOS")
            {
                await Launcher.OpenAsync(new Uri("itms-apps://itunes.apple.com/app/id" + "YOUR_APP_STORE_ID"));
            }
            (sender as View).IsEnabled = true;
        }

        protected override bool OnBackButtonPressed()
        {
            if (backButtonPressedOnce)
            {
                DependencyService.Get<IExitService>().ExitApp();
            }

            backButtonPressedOnce = true;
            Common.Toast("이전버튼 한번 더 누르시면 종료됩니다.", EToastDuration.SHORT);

            // The reset runs in the background so the handler returns at once; a second press at
            // 1.5 s exits, while one at 2.5 s only shows the toast again.
            Task.Run(async () =>
            {
                await Task.Delay(2000);
                backButtonPressedOnce = false;
            });

            // Returning true consumes the back press, so the default back handling never pops this
            // page.
            return true;
        }
    }
}
