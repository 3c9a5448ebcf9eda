/*
 * Collects a new customer's name, optional department and position, and an address picked on a
 * separate search page, for a phone number given at construction. The search page's
 * OnLocationSelected event fills myLocation. Registration needs both a name and that address. It
 * saves once, takes the numeric reply as the customer code, saves again with the code and an id,
 * then broadcasts the record as "UserRegisted" and returns to the root page.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DraviTix.CustomView;
using DraviTix.Model;
using DraviTix.Util;
using DraviTix.Util.JsonModel;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewCustomer : ContentPage
    {
        /// <summary>
        /// Null until an address is picked; registration is refused while it is null.
        /// </summary>
        AddressInfo myLocation;
        public NewCustomer(string telNumber)
        {
            InitializeComponent();
            lbTelNum.Text = telNumber.ToTelFormat();
        }
        void CompType_Tapped(System.Object sender, System.EventArgs e)
        {
            // Tapping the row flips the checkbox, and the label, placeholder and department
            // section follow its new state.
            chkCompType.IsChecked = !chkCompType.IsChecked;
            if (chkCompType.IsChecked)
            {
                lbCustName.Text = "상호명";
                etCustName.Placeholder = "상호명을 입력해주세요";
            }
            else
            {
                lbCustName.Text = "고객명";
                etCustName.Placeholder = "고객명을 입력해주세요";
            }
            slDeptCharge.IsVisible = chkCompType.IsChecked;
        }
        async void ChangeAddress_Tapped(System.Object sender, System.EventArgs e)
        {
            (sender as View).IsEnabled = false;
            SearchAddressPage searchPage = new SearchAddressPage(string.Empty);
            // Attached before the push so a selection on the search page reaches this page; a new
            // address also clears the typed address detail.
            searchPage.OnLocationSelected += (s, addr) =>
            {
                myLocation = new AddressInfo
                {
                    Longitude = addr.Longitude,
                    Latitude = addr.Latitude,
                    AddressJibun = addr.AddressJibun,
                    AddressRoad = addr.AddressRoad,
                    Sido = addr.Sido,
                    GunGu = addr.GunGu,
                    Dong = addr.Dong,
                    Ri = addr.Ri
                };
                lbAddressJibun.Text = myLocation.AddressJibun;
                lbAddressRoad.Text = myLocation.AddressRoad;
                edAddressExt.Text = string.Empty;
            };
            // Re-enables the trigger once PushAsync finishes, not when the search page closes.
            await Navigation.PushAsync(searchPage);
            (sender as View).IsEnabled = true;
        }
        private async void RegistCreditCust_Clicked(object sender, System.EventArgs e)
        {
            if (await DisplayAlert("회사소속등록", "소속회사의 신용결제를 사용하시려면 콜센터에 등록요청해주세요.\n(개인으로 신규등록시 신용결제 불가)", "전화걸기", "닫기"))
                Common.OpenPhoneDialer("1600-0000");
        }
        async void RegistCust_Clicked(object sender, System.EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(etCustName.Text))
            {
                if (chkCompType.IsChecked)
                    Common.Toast("상호명을 입력해주세요.");
                else
                    Common.Toast("고객명을 입력해주세요.");
                return;
            }
            if (myLocation == null)
            {
                Common.Toast("주소를 입력해주세요.");
                return;
            }
            (sender as View).IsEnabled = false;
            bool isIConfirm = await DisplayAlert("신규등록", "입력하신 정보로 신규등록할까요?", "예", "아니요");
            if (!isIConfirm)
            {
                (sender as View).IsEnabled = true;
                return;
            }

            indicator.IsVisible = true;
            var newCustomer = new CustTelData
            {
                S소속 = "메인",
                N고객코드 = 0,
                S고객명 = etCustName.Text,
                S부서명 = etDeptName.Text,
                S담당직위 = etChargeName.Text,
                S전화번호 = lbTelNum.Text.RemoveHyphen(),
                S기준동명 = myLocation.Dong,
                NLON = (int)(myLocation.Longitude * 360000),
                NLAT = (int)(myLocation.Latitude * 360000),
                S시도명 = myLocation.Sido,
                S군구명 = myLocation.GunGu,
                S동명 = myLocation.Dong,
                S리명 = myLocation.Ri,
                S상세위치 = myLocation.Sido + " " + myLocation.GunGu + " " + myLocation.Dong + " " + myLocation.Ri + " / " + edAddressExt.Text,
                S거래구분 = "1",
                S메모 = Preferences.Get("fcm_token", "푸시토큰없음") + "/@/" + DeviceInfo.Model
            };
            var strResult = await App.RestService.SaveMainInfo(newCustomer);
            // A numeric reply is the new customer code; "1234" gives code 1234 and id "m1234".
            if (int.TryParse(strResult, out int nCustomerCode))
            {
                newCustomer.N고객코드 = nCustomerCode;
                newCustomer.S고객아이디 = $"m{nCustomerCode}";
                // The result of this second save is not checked.
                await App.RestService.SaveMainInfo(newCustomer);
                
                MessagingCenter.Send(this, "UserRegisted", newCustomer);
                await Navigation.PopToRootAsync();
            }
            else
            {
                // Combines the service's error message with the entered name, number, area and
                // coordinates for the failure report.
                var stringBuilder = $"{ App.RestService.sErrorMsg }\n\n고객명: { newCustomer.S고객명}\n전화번호: {newCustomer.S전화번호}\n기준동명: {newCustomer.S기준동명}\n위경도: {newCustomer.NLAT} / {newCustomer.NLON}\n상세위치: {newCustomer.S상세위치}";
                App.RestService.SendSlack("고객등록실패", stringBuilder, "RegistCust_Clicked", "https://hooks.slack.com/services/YOUR_WEBHOOK_PATH");
                Common.Toast("신규등록이 실패되었습니다!");
            }
            (sender as View).IsEnabled = true;
            indicator.IsVisible = false;
        }
    }
}
