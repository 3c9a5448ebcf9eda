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
        /// Completed once with the card data; every close path uses TrySetResult, so only the first
        /// close decides the result and later calls are ignored.
        /// </summary>
        TaskCompletionSource<CardDataRegisted> _tcs;
        private bool isRunning = false;
        private CardDataRegisted CardRegisted { get; set; }
        private List<Entry> Entries { get; set; }

        public PopupCardRegist(bool isDefaultCheckVisible)
        {
            InitializeComponent();

            CardRegisted = new CardDataRegisted();
         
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

            return await _tcs.Task;
        }

        /// <summary>
        /// Back button, background tap and close button all return the current CardRegisted without
        /// registering anything, so the caller's await always finishes.
        /// </summary>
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
            _tcs?.TrySetResult(CardRegisted);
            await PopupNavigation.Instance.PopAsync(true);
            (sender as View).IsEnabled = true;
        }

        /// <summary>
        /// Switching modes clears the field and changes its length: 10 digits for a business
        /// number, 6 for a birth date. The validation in RegistButton_Clicked checks the same
        /// lengths.
        /// </summary>
        private void ChkBusiness_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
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

        private async void RegistButton_Clicked(object sender, EventArgs e)
        {
            // App.IsBusy is shared across the app, so a tap is ignored while any other operation
            // is running, not only this one.
            if (App.IsBusy) return;

            string str = string.Empty;

            foreach (var s in etCardNum1.Text)
                str += ((int)s);

            // Four entries joined together must give 16 characters, which is checked below.
            CardRegisted.CardNum = etCardNum1.Text + etCardNum2.Text + etCardNum3.Text + etCardNum4.Text;
            CardRegisted.ExpDate = etExpDate1.Text + etExpDate2.Text;
            CardRegisted.Birthday = etBirthday.Text;
            CardRegisted.CardPwd = etPassword.Text == null ? string.Empty : etPassword.Text;
            CardRegisted.CardAlias = etCardAlias.Text;
            CardRegisted.IsBusiness = chkBusiness.IsChecked ? "B" : "P";
            // An unticked box keeps whatever IsDefault already holds, so a value set by an earlier
            // attempt carries over.
            CardRegisted.IsDefault = chkDefault.IsChecked ? "D" : CardRegisted.IsDefault;

            if (!chkAgree.IsChecked)
            {
                Common.Alert("카드 등록을 위해 제3자의 개인정보를 제공하는 내용에 동의하셔야 합니다.");
            }
            else if (CardRegisted.CardNum.Length != 16)
            {
                Common.Alert(Helper.ConfirmBusinessNo(CardRegisted.CardNum) ? "올바른 사업자 번호가 아닙니다." : "올바른 카드 번호가 아닙니다.");
                etCardNum1.Focus();
            }
            else if (CardRegisted.ExpDate.Length != 4)
            {
                Common.Alert("유효기간이 올바르지 않습니다.");
                etExpDate1.Focus();
            }
            else if (chkBusiness.IsChecked && (etBirthday.Text == null || etBirthday.Text.Length != 10))
            {
                Common.Alert("사업자 번호가 올바르지 않습니다.");
                etBirthday.Focus();
            }
            else if (!chkBusiness.IsChecked && (etBirthday.Text == null || etBirthday.Text.Length != 6))
            {
                Common.Alert("생년월일이 올바르지 않습니다");
                etBirthday.Focus();
            }
            else if (string.IsNullOrWhiteSpace(CardRegisted.CardAlias))
            {
                Common.Alert("카드 별칭을 입력 해주세요.");
                etCardAlias.Focus();
            }
            else
            {
                // Shows the indicator and makes the layer ignore input until the calls finish,
                // then both are reset below.
                isRunning = true;
                App.IsBusy = true;
                indicator.IsRunning = isRunning;
                scLayer.InputTransparent = isRunning;
                var cardRegistResult = await App.OnCardRegist(CardRegisted.CardNum, CardRegisted.ExpDate, CardRegisted.Birthday, CardRegisted.CardPwd, CardRegisted.CardAlias, CardRegisted.IsBusiness);
                var isDefaulted = App.IsDefaultCard;
                // With no card stored for this device, the flag is forced on so the new card can
                // become the default.
                if (CardAdapter.CardTable.GetCard(App.MemberDevNo) == null)
                {
                    App.IsDefaultCard = true;
                }

                // The default change is requested only when the box was ticked and the flag is on;
                // cardRegistResult.Card is read here before the null check on cardRegistResult
                // further down.
                if (CardRegisted.IsDefault == "D" && App.IsDefaultCard)
                {
                    var result = await App.OnCardChangeDefault(cardRegistResult.Card.CardNum);
                    if (result == "200")
                    {
                        CardRegisted.IsDefault = "D";
                    }
                    else
                    {
                        CardRegisted.IsDefault = "N";
                        Device.BeginInvokeOnMainThread(async () => await Common.AlertAsync("기본카드 설정에 실패했습니다."));
                    }
                }

                // Restores the flag only if it was already set before registration; a flag that
                // was off and got forced on above stays on.
                if (isDefaulted) App.IsDefaultCard = isDefaulted;

                // The popup closes only when registration returned a result; otherwise it stays
                // open with the fields filled so the user can try again.
                if (cardRegistResult != null)
                {
                    _tcs?.TrySetResult(CardRegisted);
                    await PopupNavigation.Instance.PopAsync(true);
                }
                isRunning = false;
                App.IsBusy = isRunning;
                indicator.IsRunning = isRunning;
                scLayer.InputTransparent = isRunning;
            }
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            CustomEntry ctrl = (CustomEntry)sender;
            if (e.NewTextValue.Length == ctrl.MaxLength)
            {
                // Entries is ordered as the fields appear, so filling one field moves focus to the
                // next one; the list holds the card, expiry, password and birth date fields but
                // not the alias field.
                var index = Entries.IndexOf(sender);
                Entries[index + 1].Focus();
            }
        }

        private void Entry_OnBackspace(object sender, EventArgs e)
        {
            var index = Entries.IndexOf(sender);

            if (index - 1 >= 0)
            {
                Entries[index - 1].CursorPosition = Entries[index - 1].Text == null ? 0 : Entries[index - 1].Text.Length;
                Entries[index - 1].Focus();
            }
        }
    }
}
