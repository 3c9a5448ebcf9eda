/*
 * Popup page for editing an order's memo, which it reads from and writes back to the given
 * OrderViewModel's Jukyo. The constructor fills the editor, decides whether to offer the auto-memo
 * frame, and pre-ticks the save box when the memo equals the copy kept in Preferences under
 * "jukyo_saved". The auto-memo handler appends a generated pickup line, the save handler toggles
 * storing or clearing that copy, and any edit unticks the box. Apply writes the editor text to the
 * view model and closes the popup, which Show opens.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DraviTix.Util;
using DraviTix.ViewModel;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideMemoView : PopupPage
    {
        private OrderViewModel VM { get; set; }

        private bool isRunning = false;

        public SlideMemoView(OrderViewModel vm)
        {
            InitializeComponent();
          
            VM = vm;

            edJukyo.Text = vm.Jukyo;

            // With no stored customer code, the start phone number is compared with the stored
            // phone; otherwise the start customer code is compared with the stored code.
            if (vm.StartAddress != null && vm.DestAddress != null)
            {
                var cust_cd = Preferences.Get("cust_code", null);

                if (cust_cd == null)
                {
                    if (vm.StartTelNum != Preferences.Get("tel_number", null))
                        frmAutoJukyo.IsVisible = true;
                }
                else if (vm.StartCCode != cust_cd)
                    frmAutoJukyo.IsVisible = true;
            }

            // Exact string equality, so the box is ticked only for the memo as stored.
            if (!string.IsNullOrWhiteSpace(VM.Jukyo) && Preferences.Get("jukyo_saved", null) == VM.Jukyo)
            {
                chkSaveJukyo.IsChecked = true;
            }
        }

        public async Task Show()
        {
           await PopupNavigation.Instance.PushAsync(this);
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        private async void BackButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            await PopupNavigation.Instance.PopAsync();
            (sender as View).IsEnabled = true;

        }

        private void AutoJukyo_Clicked(object sender, EventArgs e)
        {
            // Element 2 of DestSiGuDong is the part passed to ToSingleDong below.
            if (VM.DestSiGuDong == null)
            {
                Common.Toast("도착지 동명 정보가 없습니다.");
                return;
            }

            var cust_cd = Preferences.Get("cust_code", null);

            // Each branch appends to the editor, keeping any memo already typed.
            if (cust_cd == null)
            {
                edJukyo.Text += VM.DestSiGuDong[2].ToSingleDong() + " 가는 물품 픽업해주세요";
            }
            else
            {
                if (VM.DestCCode == cust_cd)
                {
                    edJukyo.Text += Preferences.Get("cust_name", null) + " 의뢰건 픽업해주세요";
                }
                else
                {
                    edJukyo.Text += Preferences.Get("cust_name", null) + " 의뢰건 " + VM.DestSiGuDong[2].ToSingleDong() + " 가는 물품 픽업해주세요";
                }
            }
          
        }

        private void Clear_Tapped(object sender, EventArgs e)
        {
            edJukyo.Text = string.Empty;
        }

        private void SaveJukyo_Tapped(object sender, EventArgs e)
        {

            if (string.IsNullOrWhiteSpace(edJukyo.Text))
            {
                Common.Toast("입력하신 메모가 없습니다.");
                return;
            }

            // The box is flipped first, and its new state decides between storing the trimmed text
            // and clearing the stored copy.
            chkSaveJukyo.IsChecked = !chkSaveJukyo.IsChecked;

            if (chkSaveJukyo.IsChecked)
            {
                Preferences.Set("jukyo_saved", edJukyo.Text.Trim());

                Common.Toast("입력하신 메모를 저장했습니다.");
            }
            else
            {
                Preferences.Set("jukyo_saved", null);

                Common.Toast("저장된 메모를 삭제했습니다.");
            }
        }

        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {

            // Any edit unticks the box, since the text may no longer match the stored copy.
            chkSaveJukyo.IsChecked = false;
        }

        private async void ApplyButton_Clicked(object sender, EventArgs e)
        {
            // The flag ignores further taps while the popup is closing.
            if (isRunning)
                return;

            isRunning = true;

            // Blank or whitespace-only text becomes null rather than an empty memo.
            VM.Jukyo = string.IsNullOrWhiteSpace(edJukyo.Text) ? null : edJukyo.Text;

            await PopupNavigation.Instance.PopAsync();

            isRunning = false;
        }
    }
}
