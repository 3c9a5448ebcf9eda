/*
 * Lets the user pick a country and enter a phone number, sends a one-time code to it through the
 * platform account service, and then checks the code the user types back. SendCode_Tapped stores
 * the country code and cleaned number in fields, which VerifyButton_Clicked later reuses, so
 * verification relies on a prior send on the same page. A 120-second countdown shown on a label
 * blocks a new send until it runs out. After a successful check the number is saved in Preferences
 * and the app's main page is replaced by the shell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using DraviTix.Util;
using DraviTix.Model;
using DraviTix.Util.JsonModel;
using DraviTix.NativeService;
using Microsoft.AppCenter.Crashes;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmsAuthPage : ContentPage
    {
        /// <summary>
        /// Country dialing code of the last send, such as "82", reused when saving the verified
        /// number.
        /// </summary>
        private string m_Country;
        private string m_TelNumber;
        private bool m_IsSmsRequested;

        // control the resend sms
        private const int WAIT_TIMEOUT = 120;
        /// <summary>
        /// Seconds left before another code may be requested; zero means a send is allowed.
        /// </summary>
        private int m_RemainSecond;

        public SmsAuthPage()
        {
            InitializeComponent();

            this.Appearing += SmsAuthPage_Appearing;

            try
            {
                Assembly assemply = Assembly.GetExecutingAssembly();
                using (Stream stream = assemply.GetManifestResourceStream("DraviTix.Resources.country.json"))
                using (var sr = new StreamReader(stream))
                {
                    var jsonResult = sr.ReadToEnd();
                    // Both branches preselect code 82; if that entry is missing, First throws and
                    // the catch below installs a one-entry fallback list.
                    if (System.Globalization.RegionInfo.CurrentRegion.Name == "KR")
                    {
                        var countryData = JsonConvert.DeserializeObject<List<CountryCodeData>>(jsonResult);
                        this.pkCountry.ItemsSource = countryData;
                        this.pkCountry.SelectedItem = countryData.First(x => x.Code == "82");
                    }
                    else
                    {
                        // Outside the KR region the list is sorted by English name and shown by
                        // that name instead of the picker's default display.
                        var countryData = JsonConvert.DeserializeObject<IEnumerable<CountryCodeData>>(jsonResult).OrderBy(x => x.EnglishName).ToList();
                        this.pkCountry.Title = "Choose a country";
                        this.pkCountry.ItemDisplayBinding = new Binding("EnglishName");
                        this.pkCountry.ItemsSource = countryData;
                        this.pkCountry.SelectedItem = countryData.First(x => x.Code == "82");
                    }
                }
            }
            catch (Exception ex)
            {
                this.pkCountry.ItemsSource = new List<CountryCodeData> { new CountryCodeData { KoreanName = "대한민국", EnglishName = "Republic of Korea", Code = "82" }};
                this.pkCountry.SelectedIndex = 0;

                Crashes.TrackError(ex);
            }
        }

        async private void SmsAuthPage_Appearing(object sender, EventArgs e)
        {
        }

        async private void SendCode_Tapped(object sender, EventArgs e)
        {
            // Any nonzero remaining time means a code was sent within the last countdown, so the
            // request is refused.
            if (m_RemainSecond > 0)
            {
                Common.Toast("이미 인증번호를 요청하였습니다.", EToastDuration.SHORT);
                return;
            }

            // Check the phone number
            m_Country = (pkCountry.SelectedItem as CountryCodeData).Code;
            m_TelNumber = etTelNumber.Text.RemoveString();
            // Numbers shorter than 10 characters after cleaning are rejected before any service
            // call.
            if(m_TelNumber.Length < 10)
            {
                Common.Toast("휴대폰번호를 정확히 입력바랍니다.", EToastDuration.SHORT);
                return;
            }

            // For code 82 the first character of the local number is dropped, so "01012345678" is
            // sent as "+821012345678"; other countries keep the number whole.
            string newTelNumebr = m_Country == "82" ? m_TelNumber.Substring(1) : m_TelNumber;

            // Send Verify code
            m_IsSmsRequested = await DependencyService.Get<IAccountService>().SendOtpCodeAsync($"+{m_Country}{newTelNumebr}");
            if(m_IsSmsRequested)
            {
                Common.Toast("인증번호를 요청하였습니다.", EToastDuration.SHORT);

                if (DeviceInfo.Platform == DevicePlatform.iOS)
                    await Task.Delay(1000);

                frmAuthCode.IsVisible = true;
                etAuthCode.Focus();

                // Count Down the wait timer
                m_RemainSecond = WAIT_TIMEOUT;
                lbRemainTime.IsEnabled = true;

                // Each tick shows the remaining time as mm:ss before decrementing, so 120 shows
                // "02:00" and 75 shows "01:15". At zero the label is disabled and returning false
                // stops the timer.
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    int minute = m_RemainSecond / 60;
                    int second = m_RemainSecond % 60;
                    Device.BeginInvokeOnMainThread(() => lbRemainTime.Text = $"{minute:d2}:{second:d2}");
                    if(m_RemainSecond == 0)
                    {
                        Device.BeginInvokeOnMainThread(() => lbRemainTime.IsEnabled = false);
                        return false;
                    }
                    else
                    {
                        m_RemainSecond -= 1;
                        return true;
                    }
                });
            }
            else
            {
                await DisplayAlert("", "인증번호 요청이 실패했습니다.", "확인");
            }
        }

        async private void VerifyButton_Clicked(object sender, EventArgs e)
        {
            if(await DependencyService.Get<IAccountService>().VerifyOtpCodeAsync(etAuthCode.Text))
            {
                // For code 82 the number is stored as typed; otherwise the code is prefixed
                // without "+", so country 1 with "2025550123" is stored as "12025550123".
                if(m_Country == "82")
                {
                    Preferences.Set("tel_number", m_TelNumber);
                }
                else
                {
                    Preferences.Set("tel_number", $"{m_Country}{m_TelNumber}");
                }

                // Replacing the main page removes this page from the app's navigation once
                // verification succeeds.
                Application.Current.MainPage = AppShell.Instance;
                Common.Toast("휴대폰번호 인증이 성공하였습니다.", EToastDuration.SHORT);
            }
            else
            {
                await DisplayAlert("", "인증번호가 틀립니다. 확인바랍니다.", "확인");
            }
        }
    }
}
