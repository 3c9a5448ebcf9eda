/*
 * Shows a popup form for entering card details and lets a caller await the outcome. Show creates a
 * TaskCompletionSource, pushes the page and returns once a hardware back press, a background tap
 * or the back control completes it with CardRegisted. The eight entries are kept in an ordered
 * list, so filling a field moves focus forward and backspace moves it back. The constructor picks
 * title and button text from App.IsMember, and the business checkbox switches the last field
 * between a 6-digit and a 10-digit input.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DraviTix.CustomRenderer;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupCardRegist : PopupPage
    {
        /// <summary>
        /// Whichever dismissal path runs first completes this, and TrySetResult turns any later
        /// completion into a no-op instead of an exception.
        /// </summary>
        TaskCompletionSource<CardDataRegisted> _tcs;
        private bool isRunning = false;
        private CardDataRegisted CardRegisted { get; set; }
        private List<Entry> Entries { get; set; }

        public PopupCardRegist(bool isDefaultCheckVisible)
        {
            InitializeComponent();

            CardRegisted = new CardDataRegisted();
         
            // The order matters because the auto-advance and backspace handlers move focus by
            // position in this list.
            Entries = new List<Entry>()
            {
                etCardNum1, etCardNum2, etCardNum3, etCardNum4, etExpDate1, etExpDate2, etPassword, etBirthday
            };

            if (App.IsMember)
            {
                lbTitle.Text = "카드 추가";
                btRegist.Text = "카드 등록하기";
            }
            else
            {
                lbTitle.Text = "카드 설정";
                btRegist.Text = "적용";
            }
            slDefault.IsVisible = isDefaultCheckVisible;
        }

        public async Task<CardDataRegisted> Show()
        {
            _tcs = new TaskCompletionSource<CardDataRegisted>();

            await PopupNavigation.Instance.PushAsync(this, true);
            etCardNum1.Focus();

            // Each call makes a new completion source, and the await resumes only when a dismissal
            // handler sets its result.
            return await _tcs.Task;
        }

        protected override bool OnBackButtonPressed()
        {
            _tcs?.TrySetResult(CardRegisted);
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            _tcs?.TrySetResult(CardRegisted);
            return base.OnBackgroundClicked();
        }

        private async void BackButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            // The result is set before the pop starts.
            _tcs?.TrySetResult(CardRegisted);
            await PopupNavigation.Instance.PopAsync(true);
            (sender as View).IsEnabled = true;
        }

        private void ChkBusiness_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // The same entry holds either the birth date or the business number, and it is cleared
            // on each switch so a value longer than the new MaxLength does not remain.
            if (e.Value)
            {
                Common.Toast("비밀번호는 생략이 가능합니다.", EToastDuration.SHORT);
                lbBirthday.Text = "사업자번호";
                etBirthday.Text = string.Empty;
                etBirthday.Placeholder = "10자리";
                etBirthday.MaxLength = 10;
            }
            else
            {
                lbBirthday.Text = "생년월일";
                etBirthday.Text = string.Empty;
                etBirthday.Placeholder = "6자리";
                etBirthday.MaxLength = 6;
            }
        }

        private void Agree_Tapped(object sender, EventArgs e)
        {
            chkAgree.IsChecked = !chkAgree.IsChecked;
        }

        private void DefaultCard_Tapped(object sender, EventArgs e)
        {
            chkDefault.IsChecked = !chkDefault.IsChecked;
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            CustomEntry ctrl = (CustomEntry)sender;
            // For example, a card-number part with MaxLength 4 reaches length 4 on its fourth
            // digit, and focus jumps to the next entry in Entries.
            if (e.NewTextValue.Length == ctrl.MaxLength)
            {
                var index = Entries.IndexOf(sender);
                Entries[index + 1].Focus();
            }
        }

        private void Entry_OnBackspace(object sender, EventArgs e)
        {
            var index = Entries.IndexOf(sender);

            // The first entry has no predecessor, so backspace there leaves focus where it is.
            if (index - 1 >= 0)
            {
                // The cursor goes to the end of the previous field's text, or to 0 when its Text
                // is null, so further backspaces delete from the end.
                Entries[index - 1].CursorPosition = Entries[index - 1].Text == null ? 0 : Entries[index - 1].Text.Length;
                Entries[index - 1].Focus();
            }
        }
    }
}
