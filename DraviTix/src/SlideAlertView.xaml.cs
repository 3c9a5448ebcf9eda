/*
 * Popup page that shows a title and body in one of two modes chosen from the title. In notice
 * mode, the left button can record today's date as dismissed. In update mode, the right button
 * opens the platform's app store page. Construct the page, then call Show to push it onto the
 * popup stack.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideAlertView : PopupPage
    {
        private enum EAlertMode
        {
            Notice, // 공지사항
            Update  // 업데이트
        }


        EAlertMode m_Mode;

        /// <summary>
        /// Title must be non-null. A title starting with "업데이트" selects update mode and any other
        /// title selects notice mode; only the matching button's text is replaced.
        /// </summary>
        public SlideAlertView(string title, string content)
        {
            InitializeComponent();
            lbTitle.Text = title;
            lbContent.Text = content;

            if (title.StartsWith("업데이트")) // 업데이트일때만 
            {
                m_Mode = EAlertMode.Update;
                btRight.Text = "업데이트";
            }

            else
            {
                m_Mode = EAlertMode.Notice;
                btLeft.Text = "오늘 그만보기";
            }
        }


        public void Show()
        {
            PopupNavigation.Instance.PushAsync(this, true);
        }


        /// <summary>
        /// Notice mode stores the local date as yyyy-MM-dd text under the preference key. The popup
        /// closes in both modes.
        /// </summary>
        private void LeftButton_Clicked(object sender, EventArgs e)
        {
            if(m_Mode == EAlertMode.Notice)
                Preferences.Set("ignore_date_notice", DateTime.Now.ToString("yyyy-MM-dd"));

            PopupNavigation.Instance.RemovePageAsync(this, true);
        }

        /// <summary>
        /// In update mode the popup stays open, and on platforms other than Android and iOS this
        /// does nothing.
        /// </summary>
        private async void RightButton_Clicked(object sender, EventArgs e)
        {
            if(m_Mode == EAlertMode.Update)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    await Launcher.OpenAsync(new Uri("market://details?id=YOUR_PACKAGE_ID"));
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    await Launcher.OpenAsync(new Uri("itms-apps://itunes.apple.com/app/idYOUR_APP_ID"));
                }
            }
            else
            {
                await PopupNavigation.Instance.RemovePageAsync(this, true);
            }
        }
    }
}
