/*
 * Shows a popup where the user asks to withdraw accumulated mileage to a bank account. The
 * constructor reads the balance from the shared view model, works out the whole-10,000 amount that
 * can be withdrawn and a starting request amount, and fills the bank picker from an embedded JSON
 * list that all instances share. The minus and plus buttons move the request by 10,000 between the
 * 30,000 minimum, the 100,000 daily limit and the available amount. The request button checks the
 * bank, account number and holder fields, then sends one request record. On success it closes the
 * popup and marks the mileage status as waiting.
 */
using DraviTix.MarkupExtension;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Preferences = Xamarin.Essentials.Preferences;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideMileageBackView : PopupPage
    {
        /// <summary>
        /// Static, so the bank list is parsed once per process and reused by later popups. It stays
        /// null if loading fails, which makes the next popup try again.
        /// </summary>
        static List<BankCodeData> bankCodeList = null;
        /// <summary>
        /// Balance rounded down to a multiple of 10,000. It stays 0 when the balance is below the
        /// 30,000 minimum.
        /// </summary>
        int mileageAvailable = 0;
        /// <summary>
        /// Amount that will be sent. The step buttons keep it a multiple of 10,000.
        /// </summary>
        int mileageRequested = 0;

        public SlideMileageBackView()
		{
            InitializeComponent();

            // A balance below 30,000 returns early. The buttons are not enabled here, and the bank
            // list is not loaded or bound.
            if (AppShell.Instance.VM.Mileage < 30000)
            {
                mileageAvailable = 0;
                lbAvailable.Text = $"{30000:n0}원부터 출금요청이 가능합니다.";
                return;
            }                
            else
            {
                // Drops everything below 10,000. For example, 57,300 becomes 50,000.
                mileageAvailable = (int)Math.Truncate(AppShell.Instance.VM.Mileage / 10000) * 10000;

                // The starting amount is capped at the daily limit. A balance of 150,000 starts at
                // 100,000; one of 50,000 starts at 50,000.
                if(mileageAvailable > 100000)
                    mileageRequested = 100000;
                else
                    mileageRequested = mileageAvailable;

                lbRequested.Text = $"{mileageRequested:n0}";
                lbAvailable.Text = $"출금가능 금액(만원 단위) : {mileageAvailable:n0}원 / 1일 {100000:n0}원";

                btMinus.IsEnabled = true;
                btPlus.IsEnabled = true;

                btRequest.TextColor = Color.White;
                btRequest.BackgroundColor = (Color)Application.Current.Resources["colorMain"];
                btRequest.IsEnabled = true;
            }
                
            if(bankCodeList == null)
            {
                try
                {
                    //list load
                    var assembly = Assembly.GetExecutingAssembly();
                    // If the resource is missing, the null stream makes the reader constructor
                    // throw, and the catch below records that.
                    var stream = assembly.GetManifestResourceStream("DraviTix.Resources.bank.json");

                    using (var reader = new System.IO.StreamReader(stream))
                    {
                        var json = reader.ReadToEnd();
                        bankCodeList = JsonConvert.DeserializeObject<List<BankCodeData>>(json);
                    }
                }
                catch (Exception ex)
                {
                    // The error is only reported. The picker then gets a null source.
                    Crashes.TrackError(ex);
                }
            }
            
            pkBankInfo.ItemsSource = bankCodeList;
        }

        public async Task Show()
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(this, true);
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
            // PopAsync has already started when this argument is evaluated; the task is handed to
            // the double-tap helper.
            await Common.PreventDoubleTapAsync(sender, Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true));
        }

        private void AccountNumber_Unfocused(object sender, FocusEventArgs e)
        {
            // Only on iOS does leaving the account field run the RemoveString extension on its
            // text.
            if (Device.RuntimePlatform == Device.iOS)
            {
                if(!string.IsNullOrWhiteSpace(etAccountNumber.Text))
                    etAccountNumber.Text = etAccountNumber.Text.RemoveString();
            }                
        }

        private void MinusButton_Clicked(object sender, EventArgs e)
        {
            mileageRequested -= 10000;
            // Below the minimum, the value is reset to 30,000. The label is left alone because it
            // already shows 30,000.
            if(mileageRequested < 30000)
            {
                mileageRequested = 30000;
                Common.Toast($"최소금액 {30000:n0}원 입니다.", EToastDuration.SHORT);                
            }
            else
                lbRequested.Text = $"{mileageRequested:n0}";
        }

        private void PlusButton_Clicked(object sender, EventArgs e)
        {
            mileageRequested += 10000;
            // The daily limit is checked before the balance. With 50,000 available, a press from
            // 50,000 gives 60,000, which is pulled back to 50,000 with a toast.
            if(mileageRequested > 100000)
            {
                mileageRequested = 100000;
                Common.Toast($"일일한도 {100000:n0}원 입니다.", EToastDuration.SHORT);
            }                
            else if(mileageRequested > mileageAvailable)
            {
                mileageRequested = mileageAvailable;
                Common.Toast($"최대금액 {mileageAvailable:n0}원 입니다.", EToastDuration.SHORT);
            }
            else
                lbRequested.Text = $"{mileageRequested:n0}";
        }

        private async void RequestButton_Clicked(object sender, EventArgs e)
        {
            // Checks run in order (bank, account number, holder), and only the first problem is
            // shown.
            if(pkBankInfo.SelectedItem == null)
            {
                Common.Toast("은행을 선택해주세요.", EToastDuration.SHORT);
                return;
            }

            if (string.IsNullOrWhiteSpace(etAccountNumber.Text))
            {
                Common.Toast("계좌번호를 입력해주세요.", EToastDuration.SHORT);
                return;
            }

            if (string.IsNullOrWhiteSpace(etAccountName.Text))
            {
                Common.Toast("예금주를 입력해주세요.", EToastDuration.SHORT);
                return;
            }
                

            (sender as View).IsEnabled = false;

            // Disabling the button first stops a second tap from sending a duplicate request while
            // this one is waiting.
            var data = pkBankInfo.SelectedItem as BankCodeData;

            // Any preference key that is missing is sent as null.
            if(await GoogleService.SendMileageRequest(new Model.Firestore.MileageRequestData() 
            { 
                AccountName = etAccountName.Text,
                AccountNumber = etAccountNumber.Text,
                BankCode = data.BankCode,
                BankName = data.BankName,
                CustCode = Preferences.Get("cust_code", null),
                CustName = Preferences.Get("cust_name", null),
                CustCharge = Preferences.Get("charge_name", null),
                CustTel = Preferences.Get("tel_number", null),
                CustToken = Preferences.Get("fcm_token", null),
                MileageAmount = mileageRequested,
                RequestDate = DateTime.Now
            }))
            {                
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                Common.Toast("출금요청 하였습니다. 입력하신 계좌로 입금될 예정입니다.", EToastDuration.LONG);
                // The status changes only after a successful send and after the popup has closed.
                AppShell.Instance.VM.MileageStatus = EMileageStatus.Waiting;
            }
            else
            {
                // On failure, the error message from GoogleService is reported and the popup stays
                // open, so the user can try again once the button is enabled again.
                App.RestService.SendSlack("입금요청 에러", GoogleService.sErrorMsg, nameof(RequestButton_Clicked), "https://hooks.slack.com/services/SLACK_WEBHOOK_PLACEHOLDER");
                Common.Toast("요청중에 에러가 발생했습니다. 잠시후 다시 실행해주세요.", EToastDuration.SHORT);
            }

            (sender as View).IsEnabled = true;
        }
    }
}
