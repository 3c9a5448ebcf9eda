/*
 * Runs a popup page that either adds a new customer or shows and edits an existing one, depending
 * on which constructor is used. In edit mode the page loads the customer record from the REST
 * service when it appears, then fills the entry fields and a location object from it. In add mode
 * the fields start empty. The user can fill the name and phone from a device contact, and can pick
 * an address through a search popup that replaces the shared location. The execute handler
 * validates the input, builds a save request, and on success updates the shared customer list or
 * the bound customer before closing the popup.
 */
using Newtonsoft.Json;
using DraviTix.Model;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupCustInfo : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Set while a save is in flight, so repeated taps on the execute button are rejected with
        /// a toast; every exit from the save path after it is set clears it again.
        /// </summary>
        bool isRunning = false;
        /// <summary>
        /// Null in add mode; in edit mode it is the caller's list item, which is updated in place
        /// after a successful save.
        /// </summary>
        MyCustomer m_BindingData = null;
        /// <summary>
        /// Server record fetched on appearing in edit mode; it supplies the customer code, id and
        /// memo that the update request needs.
        /// </summary>
        CustCodeData m_CustData = null;
        /// <summary>
        /// Selected address with coordinates, filled from the loaded record or the address search;
        /// it must be set before saving.
        /// </summary>
        AddressInfo myLocation;

        /// <summary>
        /// Add mode: no Appearing handler is attached, so nothing is loaded and the location stays
        /// null until an address is chosen.
        /// </summary>
        public PopupCustInfo()
        {
            InitializeComponent();

            lbTitle.Text = "거래처 추가";
            btExecute.Text = "추가";

            lbAddress.Text = "주소를 변경해주세요.";
        }

        /// <summary>
        /// Edit mode: loading is left to the Appearing handler, which awaits the REST call.
        /// </summary>
        public PopupCustInfo(MyCustomer myCust)
        {
            InitializeComponent();
            Appearing += PopupCustInfo_Appearing;

            m_BindingData = myCust;

            lbTitle.Text = "거래처 상세정보";
            btExecute.Text = "수정";
        }

        /// <summary>
        /// Shows the indicator while fetching the record by the bound customer's code. If the fetch
        /// returns null, only a toast is shown and the location stays unset, so saving is blocked
        /// until an address is picked. If the popup appears again, the fields are reloaded and
        /// overwrite any edits.
        /// </summary>
        private async void PopupCustInfo_Appearing(object sender, EventArgs e)
        {
            indicator.IsVisible = true;

            m_CustData = await App.RestService.GetMainInfo(m_BindingData.CustCode);
            if (m_CustData == null)
            {
                Common.Toast("거래처 정보를 가져올 수 없습니다.", EToastDuration.SHORT);
            }
            else
            {
                etCustName.Text = m_CustData.고객명;
                etDeptName.Text = m_CustData.부서명;
                etChargeName.Text = m_CustData.담당직위;
                etTelNum.Text = m_CustData.전화번호.ToTelFormat();
                lbAddress.Text = m_CustData.상세위치?.ToAddress();
                edLocation.Text = m_CustData.상세위치?.ToLocation();

                // Stored coordinates are integers scaled by 360000; for example, a LAT of 13500000
                // becomes 37.5. The jibun address is taken from the label just filled.
                myLocation = new AddressInfo
                {
                    AddressJibun = lbAddress.Text,
                    Latitude = (double)m_CustData.LAT / 360000.0d,
                    Longitude = (double)m_CustData.LON / 360000.0d,
                    Sido = m_CustData.시도명,
                    GunGu = m_CustData.군구명,
                    Dong = m_CustData.동이름,
                    Ri = m_CustData.리명
                };
            }

            indicator.IsVisible = false;
        }

        public void Show()
        {
            // The push is not awaited, so this returns before the popup is shown.
            PopupNavigation.Instance.PushAsync(this, true);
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
            var btn = sender as View;
            // Disabling the tapped view during the animated pop keeps a second tap from popping
            // another page.
            btn.IsEnabled = false;

            await PopupNavigation.Instance.PopAsync(true);

            btn.IsEnabled = true;
        }

        private async void OpenTelBook_Tapped(object sender, EventArgs e)
        {
            // The contacts permission is checked first and requested only when missing; a refusal
            // of the request shows an alert and abandons the pick.
            var status = await Permissions.CheckStatusAsync<Permissions.ContactsRead>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.ContactsRead>();
                if (status != PermissionStatus.Granted)
                {
                    await DisplayAlert("권한요청", "연락처 접근 권한이 필요합니다.", "확인");
                    return;
                }
            }

            // Any exception from picking or reading the contact is swallowed, leaving the fields
            // as they were at that point.
            try
            {
                Contact contact = await Contacts.PickContactAsync();
                if (contact != null)
                {
                    bool reset = true;
                    // Confirmation is asked only when a name is already entered; answering no
                    // keeps the name, but the phone number below is still replaced.
                    if (!string.IsNullOrWhiteSpace(etCustName.Text))
                        reset = await DisplayAlert("", "상호명이 불러오신 정보로 변경됩니다. 진행할까요?", "예", "아니요");
                    if (reset)
                        etCustName.Text = DeviceInfo.Platform.Equals(DevicePlatform.Android) ? contact.DisplayName : contact.FamilyName + contact.GivenName;

                    if (contact.Phones.Count > 0)
                    {
                        // Only the first phone is used. A leading 82 or +82 is replaced with 0, so
                        // "+821012345678" becomes "01012345678"; the two checks cannot both match,
                        // so their order does not matter.
                        var phone = contact.Phones[0].PhoneNumber;
                        if (phone.StartsWith("82"))
                        {
                            etTelNum.Text = "0" + phone.Remove(0, 2);
                            return;
                        }
                        if (phone.StartsWith("+82"))
                        {
                            etTelNum.Text = "0" + phone.Remove(0, 3);
                            return;
                        }

                        etTelNum.Text = phone;
                        return;
                    }
                    // A contact with no phones clears the phone field.
                    etTelNum.Text = null;
                }
            }
            catch (Exception)
            {
            }
        }

        private async void ChangeAddress_Tapped(object sender, EventArgs e)
        {
            // The current jibun address, or an empty string when none is set, is passed as the
            // search popup's starting text; a null result leaves everything unchanged.
            var pop = new PopupSearchAddress(myLocation == null ? string.Empty : myLocation.AddressJibun, false);
            var result = await pop.Show();
            if (result != null)
            {
                myLocation = new AddressInfo
                {
                    Longitude = result.Longitude,
                    Latitude = result.Latitude,
                    AddressJibun = result.AddressJibun,
                    AddressRoad = result.AddressRoad,
                    Sido = result.Sido,
                    GunGu = result.GunGu,
                    Dong = result.Dong,
                    Ri = result.Ri
                };
                lbAddress.Text = myLocation.AddressJibun;
                // The detail text is cleared so that a detail written for the previous address is
                // not saved with the new one.
                edLocation.Text = string.Empty;
            }
        }

        /// <summary>
        /// Validation runs before isRunning is set, so its early returns need no cleanup; after
        /// that, each failure path resets the flag and the indicator itself and returns without
        /// closing the popup.
        /// </summary>
        private async void ExecuteButton_Clicked(object sender, EventArgs e)
        {
            if (myLocation == null)
            {
                Common.Toast("주소 정보가 입력되지 않았습니다.", EToastDuration.SHORT);
                return;
            }

            // Compares the hyphen-free entered number with the signed-in user's number.
            if (etTelNum.Text.RemoveHyphen() == AppShell.Instance.VM.TelNumber)
            {
                Common.Toast("본인 전화번호로 저장할 수 없습니다.", EToastDuration.SHORT);
                return;
            }

            if (isRunning)
            {
                Common.Toast("요청하신 작업이 진행중입니다.", EToastDuration.SHORT);
                return;
            }
            isRunning = true;
            indicator.IsVisible = true;

            // A null bound item means add mode; the else branch updates the loaded record.
            if (m_BindingData == null)
            {
                // The detailed location is saved as the region parts, a slash and the free-text
                // detail. Coordinates are multiplied by 360000 and truncated, so longitude 127.0
                // becomes 45720000; loading reverses both.
                var myCustomer = new CustTelData
                {
                    S거래구분 = "1",
                    S고객명 = etCustName.Text,
                    S부서명 = etDeptName.Text,
                    S담당직위 = etChargeName.Text,
                    S전화번호 = etTelNum.Text.RemoveHyphen(),
                    S기준동명 = myLocation.Dong,
                    NLON = (int)(myLocation.Longitude * 360000),
                    NLAT = (int)(myLocation.Latitude * 360000),
                    S시도명 = myLocation.Sido,
                    S군구명 = myLocation.GunGu,
                    S동명 = myLocation.Dong,
                    S리명 = myLocation.Ri,
                    S상세위치 = $"{myLocation.Sido} {myLocation.GunGu} {myLocation.Dong} {myLocation.Ri} / {edLocation.Text}"
                };

                myCustomer.AddCustIdJukyo(false);
                // SaveMainInfo returns the new customer code, or null on failure.
                var newCustCode = await App.RestService.SaveMainInfo(myCustomer);
                if (newCustCode == null)
                {
                    Common.Toast("거래처 등록이 실패하였습니다.", EToastDuration.SHORT);
                    isRunning = false;
                    indicator.IsVisible = false;

                    return;
                }

                // The new code is then linked to the signed-in customer code kept in preferences;
                // the customer is added to the app-wide list only when both calls succeed.
                var startDestList = await App.RestService.SaveStartDestList(Preferences.Get("cust_code", null), newCustCode);
                if (startDestList)
                {
                    Common.Toast("거래처가 추가되었습니다.", EToastDuration.SHORT);
                    App.MyCustomers.Add(new MyCustomer
                    {
                        MainText = myCustomer.S고객명,
                        SubText = myCustomer.S상세위치.ToAddress(),
                        CustCode = newCustCode,
                        CustName = myCustomer.S고객명,
                        DeptName = myCustomer.S부서명,
                        ChargeName = myCustomer.S담당직위,
                        TelNumber = myCustomer.S전화번호,
                        Dong = myCustomer.S기준동명,
                        AddressDetail = myCustomer.S상세위치.ToLocation()
                    });
                }
                else
                {
                    Common.Toast("거래처 등록이 실패하였습니다.", EToastDuration.SHORT);
                    isRunning = false;
                    indicator.IsVisible = false;

                    // The failed link is reported with both codes, and the popup stays open.
                    App.RestService.SendSlack("거래처 등록 실패", $"{Preferences.Get("cust_code", null)} -> {newCustCode}", "ExecuteButton_Clicked", "https://hooks.slack.com/services/YOUR_WEBHOOK_PLACEHOLDER");

                    return;
                }
            }
            else
            {
                if (m_CustData.고객아이디 != null && m_CustData.고객아이디.StartsWith("m")) //앱으로 등록한 거래처.
                {
                    Common.Toast("앱을 사용중인 수정이 불가한 고객입니다.", EToastDuration.SHORT);
                    isRunning = false;
                    indicator.IsVisible = false;

                    return;
                }

                // Declining the confirmation also resets the state and keeps the popup open.
                var update = await DisplayAlert("", "기존 정보를 변경할까요?", "예", "아니요");
                if (!update)
                {
                    isRunning = false;
                    indicator.IsVisible = false;
                    return;
                }

                // Unlike the add request, this one carries the existing customer code and id. Its
                // memo keeps the old memo and appends a note with the signed-in code, and the dong
                // name goes through ToSingleDong.
                var myCustomer = new CustTelData
                {
                    S거래구분 = "1",
                    N고객코드 = (int)m_CustData.고객코드,
                    S고객명 = etCustName.Text,
                    S부서명 = etDeptName.Text,
                    S담당직위 = etChargeName.Text,
                    S전화번호 = etTelNum.Text.RemoveHyphen(),
                    S기준동명 = myLocation.Dong,
                    NLON = (int)(myLocation.Longitude * 360000),
                    NLAT = (int)(myLocation.Latitude * 360000),
                    S시도명 = myLocation.Sido,
                    S군구명 = myLocation.GunGu,
                    S동명 = myLocation.Dong.ToSingleDong(),
                    S리명 = myLocation.Ri,
                    S상세위치 = $"{myLocation.Sido} {myLocation.GunGu} {myLocation.Dong.ToSingleDong()} {myLocation.Ri} / {edLocation.Text}",
                    S메모 = $"{m_CustData.메모}/주거래처 수정({Preferences.Get("cust_code", null)})",
                    S고객아이디 = m_CustData.고객아이디
                };

                var updateResult = await App.RestService.SaveMainInfo(myCustomer);
                if (updateResult == null)
                {
                    Common.Toast("거래처 수정이 실패하였습니다.", EToastDuration.SHORT);
                    isRunning = false;
                    indicator.IsVisible = false;

                    return;
                }

                // The bound item is changed in place so that the caller's list shows the new
                // values.
                m_BindingData.MainText = myCustomer.S고객명;
                m_BindingData.SubText = myCustomer.S상세위치.ToAddress();
                m_BindingData.CustName = myCustomer.S고객명;
                m_BindingData.DeptName = myCustomer.S부서명;
                m_BindingData.ChargeName = myCustomer.S담당직위;
                m_BindingData.TelNumber = myCustomer.S전화번호;
                m_BindingData.Dong = myCustomer.S동명;
                m_BindingData.AddressDetail = myCustomer.S상세위치.ToLocation();

                Common.Toast("거래처 정보가 수정되었습니다.", EToastDuration.SHORT);
            }

            // Reached only after a successful add or update, so the popup closes only then.
            isRunning = false;
            indicator.IsVisible = false;
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
