/*
 * Lets a user edit the stored customer, department, contact and address details and save them back
 * to the server. The constructor fills the form from Preferences, and which sections appear
 * depends on whether the user is a group sub-member and whether a company code is stored. The
 * department and address handlers update the form and the shared myLocation field. The save
 * handler builds a request from the form and myLocation, writes the saved values back to
 * Preferences and returns to the root page.
 */
using Newtonsoft.Json;
using DraviTix.CustomView;
using DraviTix.Model;
using DraviTix.Util;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Essentials;

namespace DraviTix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MyInfoEdit : ContentPage
	{
		/// <summary>
		/// Address and coordinates written on save; stays null for sub-members, whose save path
		/// never reads it.
		/// </summary>
		AddressInfo myLocation;
		/// <summary>
		/// Set for the whole save so a second tap while a request is pending is ignored.
		/// </summary>
		bool isRunning;

		public MyInfoEdit()
		{
			InitializeComponent();

			etCustName.Text = Preferences.Get("cust_name", null);
			etDeptName.Text = Preferences.Get("dept_name", null);
			etChargeName.Text = Preferences.Get("charge_name", null);
            lbTelNum.Text = Preferences.Get("tel_number", null).ToTelFormat();

            // Sub-members can change only department and contact, so the name and address sections
            // are hidden.
            if (AppShell.Instance.VM.IsSubMember)
            {
                slCustName.IsVisible = false;
                slDeptCharge.IsVisible = true;
                slLocation.IsVisible = false;

                Common.Toast("상호명, 주소는 그룹대표만 수정이 가능합니다.", EToastDuration.LONG);
            }
            else
            {
                // Coordinates are stored as scaled integers; dividing by 360000.0 undoes the
                // scaling used on save, e.g. 45720000 becomes 127.0.
                myLocation = new AddressInfo()
                {
                    Latitude = Preferences.Get("lat", 0.0) / 360000.0,
                    Longitude = Preferences.Get("lon", 0.0) / 360000.0,
                    Sido = Preferences.Get("sido", null),
                    GunGu = Preferences.Get("gungu", null),
                    Dong = Preferences.Get("dong", null),
                    Ri = Preferences.Get("ri", null)
                };

                lbAddressJibun.Text = myLocation.Sido + " " + myLocation.GunGu + " " + myLocation.Dong.ToSingleDong() + " " + myLocation.Ri;
                edAddressExt.Text = Preferences.Get("location", null);
            }

            // "0", also the default when nothing is stored, means no company code; the stored
            // department name then decides the initial customer type.
            if (Preferences.Get("comp_code", "0") == "0")
            {
                // The checkbox starts unchecked, so this single toggle checks it and shows the
                // department section.
                if (!string.IsNullOrWhiteSpace(Preferences.Get("dept_name", null)))
                    CompType_Tapped(null, null);
            }
            else
            {
                // With a company code the type choice is hidden and department search is offered
                // instead.
                slCustCheck.IsVisible = false;
                slDeptCharge.IsVisible = true;

                imgCharge.IsVisible = true;
                lbSearchDept.IsVisible = true;
            }
        }

        /// <summary>
        /// Flips the checkbox rather than reading it, so each tap on the row or the constructor
        /// call switches the type; the label, placeholder and department section follow the new
        /// state.
        /// </summary>
        void CompType_Tapped(object sender, System.EventArgs e)
        {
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

        /// <summary>
        /// Disables the tapped view until the request and popup finish, preventing overlapping
        /// requests.
        /// </summary>
        async void SearchDept_Tapped(object sender, System.EventArgs e)
        {
            (sender as View).IsEnabled = false;

            indicator.IsVisible = true;
            var deptList = await App.RestService.GetCompDeptList(Preferences.Get("comp_code", null));
            indicator.IsVisible = false;
            if (deptList == null)
            {
                Common.Toast("오류로 인해 부서목록 요청이 실패했습니다.", EToastDuration.SHORT);
            }
            else
            {
                // Sorted so the popup lists departments in order.
                System.Array.Sort(deptList);

                PopupDeptList popup = new PopupDeptList(deptList);
                string deptName = await popup.Show();
                // A null result is treated as no choice, leaving the department field unchanged.
                if (deptName != null)
                {
                    etDeptName.Text = deptName;
                    etChargeName.Focus();
                }
            }

            (sender as View).IsEnabled = true;
        }

        /// <summary>
        /// The selection handler is attached before pushing the page so any chosen address reaches
        /// this form.
        /// </summary>
        async void ChangeAddress_Tapped(object sender, System.EventArgs e)
        {
            (sender as View).IsEnabled = false;

            SearchAddressPage pg = new SearchAddressPage(lbAddressJibun.Text);
            pg.OnLocationSelected += (s, addr) =>
            {
                // A fresh AddressInfo replaces myLocation, so save uses the newly picked
                // coordinates and region names.
                myLocation = new AddressInfo()
                {
                    Latitude = addr.Latitude,
                    Longitude = addr.Longitude,
                    Sido = addr.Sido,
                    GunGu = addr.GunGu,
                    Dong = addr.Dong,
                    Ri = addr.Ri
                };

                lbAddressJibun.Text = addr.AddressJibun;
                lbAddressRoad.Text = addr.AddressRoad;
                // The old detail text belonged to the previous address, so it is cleared and
                // focused for new input.
                edAddressExt.Text = string.Empty;
                edAddressExt.Focus();
            };

            // The view is re-enabled once the push completes.
            await Navigation.PushAsync(pg);

            (sender as View).IsEnabled = true;
        }

        /// <summary>
        /// Each early return below resets isRunning and hides the indicator, otherwise the button
        /// would stay locked.
        /// </summary>
        async void RegistButton_Clicked(object sender, System.EventArgs e)
        {
            if (isRunning) return;
            isRunning = true;

            indicator.IsVisible = true;

            // A contact name is required only when a company code is stored.
            if (Preferences.Get("comp_code", "0") != "0" && string.IsNullOrWhiteSpace(etChargeName.Text))
            {
                Common.Toast("담당자 정보 필수 입력입니다.", EToastDuration.SHORT);
                isRunning = false;
                indicator.IsVisible = false;
                return;
            }

            if (AppShell.Instance.VM.IsSubMember)
            {
                // Sub-members save just name, department and contact; only those two preferences
                // are updated on success.
                string result = await App.RestService.SaveSubInfo(etCustName.Text, etDeptName.Text, etChargeName.Text);
                if (result == null)
                {
                    await DisplayAlert("", "연결 오류로 인해 고객수정 요청이 실패했습니다.", "확인");
                    isRunning = false;
                    indicator.IsVisible = false;
                    return;
                }

                Preferences.Set("dept_name", etDeptName.Text);
                Preferences.Set("charge_name", etChargeName.Text);
            }
            else
            {
                // The current record is fetched first so fields not on this form keep their server
                // values.
                var mainCust = await App.RestService.GetMainInfo(Preferences.Get("cust_code", null));
                if (mainCust == null)
                {
                    await DisplayAlert("", "연결 오류로 인해 고객수정 요청이 실패했습니다.", "확인");
                    isRunning = false;
                    indicator.IsVisible = false;
                    return;
                }

                mainCust.고객명 = etCustName.Text;
                mainCust.부서명 = etDeptName.Text;
                mainCust.담당직위 = etChargeName.Text;
                mainCust.기준동명 = myLocation.Dong;
                // Scales back to integers with truncation, e.g. 127.0 becomes 45720000.
                mainCust.LON = (int)(myLocation.Longitude * 360000.0);
                mainCust.LAT = (int)(myLocation.Latitude * 360000.0);
                mainCust.시도명 = myLocation.Sido;
                mainCust.군구명 = myLocation.GunGu;
                // The base dong keeps the raw value while the display dong and detail text use
                // ToSingleDong.
                mainCust.동이름 = myLocation.Dong.ToSingleDong();
                mainCust.리명 = myLocation.Ri;
                // Region parts and the user's extra detail are joined with " / ".
                mainCust.상세위치 = myLocation.Sido + " " + myLocation.GunGu + " " + myLocation.Dong.ToSingleDong() + " " + myLocation.Ri + " / " + edAddressExt.Text;
                string result = await App.RestService.SaveMainInfoByClass(mainCust);
                if (result == null)
                {
                    await DisplayAlert("", "연결 오류로 인해 고객수정 요청이 실패했습니다.", "확인");
                    isRunning = false;
                    indicator.IsVisible = false;
                    return;
                }

                Preferences.Set("cust_name", mainCust.고객명);
                Preferences.Set("dept_name", mainCust.부서명);
                Preferences.Set("charge_name", mainCust.담당직위);
                Preferences.Set("location", mainCust.상세위치.ToLocation());
                Preferences.Set("lat", mainCust.LAT);
                Preferences.Set("lon", mainCust.LON);
                Preferences.Set("sido", mainCust.시도명);
                Preferences.Set("gungu", mainCust.군구명);
                Preferences.Set("dong", mainCust.기준동명);
                Preferences.Set("ri", mainCust.리명);
            }

            // The shell view model is refreshed from Preferences, so both save paths update the
            // displayed name and contact.
            AppShell.Instance.VM.CustName = Preferences.Get("cust_name", null);
            AppShell.Instance.VM.ChargeName = Preferences.Get("charge_name", null);
            // Cleared before returning so the order page picks up the changed details.
            OrderRegist.ClearInstance();
            await Navigation.PopToRootAsync();
            Common.Toast("고객 정보가 수정되었습니다.", EToastDuration.SHORT);
            indicator.IsVisible = false;
            isRunning = false;
        }
    }
}
