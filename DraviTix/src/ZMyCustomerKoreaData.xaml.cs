using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DraviTix.Model;
using DraviTix.Util.JsonModel;
using DraviTix.Util;
using static DraviTix.Util.Common;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyCustomerKoreaData : ContentPage
    {
        bool isRunning;
        ObservableCollection<MyCustomer> m_SourceList;
        ObservableCollection<MyCustomer> m_SearchedList;
        List<string> m_SaveStartDestFailed;
        Dictionary<string, string> m_SaveConvertedFailed;

        public MyCustomerKoreaData()
        {
            InitializeComponent();

            Appearing += PayMngPage_Appearing;
            m_SaveStartDestFailed = new List<string>();
            m_SaveConvertedFailed = new Dictionary<string, string>();
        }

        async void PayMngPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                // Runs on every Appearing, including a return from the address popup, so the list
                // is reloaded and the source collection replaced each time.
                m_SourceList = await App.RestService.GetStartDestListKorea(Preferences.Get("cust_code", null));
                clvKoreaCustList.ItemsSource = m_SourceList;
            }
            catch (System.Net.WebException ex)
            {
                Toast("서버와 접속할 수 없습니다.", EToastDuration.SHORT);
                // The page cannot do anything useful without the partner list, so it closes
                // itself.
                await Navigation.PopAsync();
                return;
            }
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                clvKoreaCustList.ItemsSource = m_SourceList;
                return;
            }

            // m_SourceList is still null until the first load completes, so it is checked before
            // use.
            if (m_SourceList != null && m_SourceList.Any())
            {
                m_SearchedList = m_SourceList.SearchHan(e.NewTextValue).ToObservableCollection();
                clvKoreaCustList.ItemsSource = m_SearchedList;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Back first clears an active search and consumes the press. A second press leaves the
            // page.
            if (!string.IsNullOrWhiteSpace(etSearchBar.Text))
            {
                etSearchBar.Text = string.Empty;
                return true;
            }

            return base.OnBackButtonPressed();
        }

        async void MigrationButton_Clicked(object sender, EventArgs e)
        {
            // Guards against a second tap while awaits are pending. isRunning and the indicator
            // are reset after the catch so they clear even when an exception is caught.
            if (isRunning)
            {
                Toast("요청하신 작업이 진행중입니다.", EToastDuration.SHORT);
                return;
            }
            isRunning = true;
            indicator.IsVisible = true;

            try
            {
                // Captured before the loop because SelectedItems shrinks on every successful copy.
                // The summary toast compares this count with what is left selected, e.g. 5
                // selected and 2 left gives "2건 실패".
                var totalCount = clvKoreaCustList.SelectedItems.Count;
                for (int i = 0; i < clvKoreaCustList.SelectedItems.Count; ++i)
                {
                    var item = ((MyCustomer)clvKoreaCustList.SelectedItems[i]);

                    // An entry counts as a duplicate when the partner name and dong contain the
                    // existing customer's values and the phone numbers match exactly. Contains
                    // throws if the partner record's CustName or Dong is null.
                    if (App.MyCustomers.Any(myCust => item.CustName.Contains(myCust.CustName) && item.Dong.Contains(myCust.Dong) && myCust.TelNumber == item.TelNumber))
                    {
                        Toast($"{item.CustName}: 이미 등록되어 있습니다.", EToastDuration.SHORT);
                        continue;
                    }

                    var keyword = item.SubText;
                    var list = await App.RestService.GetSearchAddress(keyword);
                    MySearch addrResult = null;

                    // One match is used without asking. Several matches, or none, need the user to
                    // choose or enter an address, and declining leaves addrResult null.
                    if (list.Count == 1)
                    {
                        addrResult = list[0];
                    }
                    else if (list.Count > 1)
                    {
                        if (await DisplayAlert(item.CustName, item.CustName + "의 주소가 여러개 검색되었습니다.", "주소선택", "건너띄기"))
                        {
                            var p = new PopupSearchAddress(keyword, true);
                            addrResult = await p.Show();
                        }
                    }
                    else
                    {
                        if (await DisplayAlert(item.CustName, item.CustName + "의 주소 정보가 없습니다.", "주소입력", "건너띄기"))
                        {
                            var p = new PopupSearchAddress(string.Empty, false);
                            addrResult = await p.Show();
                        }
                    }

                    if (addrResult == null)
                    {
                        Toast($"{item.CustName}의 주소 정보가 없어서 건너띕니다.", EToastDuration.SHORT);
                        continue;
                    }

                    CustTelData newCust = new CustTelData
                    {
                        S거래구분 = "1",
                        S고객명 = item.CustName,
                        S부서명 = item.DeptName,
                        S담당직위 = item.ChargeName,
                        S전화번호 = item.TelNumber,
                        S기준동명 = addrResult.Dong,
                        NLON = (int)(addrResult.Longitude * 360000),
                        NLAT = (int)(addrResult.Latitude * 360000),
                        S시도명 = addrResult.Sido,
                        S군구명 = addrResult.GunGu,
                        S동명 = addrResult.Dong,
                        S리명 = addrResult.Ri,
                        S상세위치 = $"{addrResult.AddressJibun} / {item.AddressDetail}",
                    };

                    newCust.AddCustIdJukyo(true);
                    var newCustCode = await App.RestService.SaveMainInfo(newCust);
                    if (newCustCode == null)
                    {
                        // A failed main save stops the whole batch. The current item and
                        // everything after it stay selected and are counted as not copied.
                        break;
                    }

                    if (!await App.RestService.SaveStartDestList(Preferences.Get("cust_code", null), newCustCode))
                    {
                        // The customer already exists on the server at this point, so its new code
                        // is recorded here and reported once the loop finishes.
                        m_SaveStartDestFailed.Add(newCustCode);
                        break;
                    }

                    m_SourceList.Remove(item);
                    clvKoreaCustList.SelectedItems.Remove(item);
                    // Each success removes the item from SelectedItems, shifting later items down
                    // one index, so the counter steps back to revisit the same slot. Failures and
                    // skips never remove, so the loop moves past them.
                    --i;

                    // Only needed while a search is showing. The filtered list is a separate
                    // collection, so removing from m_SourceList alone would leave the row on
                    // screen.
                    if (clvKoreaCustList.ItemsSource == m_SearchedList)
                    {
                        m_SearchedList.Remove(item);
                    }

                    App.MyCustomers.Add(new MyCustomer()
                    {
                        MainText = newCust.S고객명,
                        SubText = newCust.S상세위치.ToAddress(),
                        CustCode = newCustCode,
                        CustName = newCust.S고객명,
                        DeptName = newCust.S부서명,
                        ChargeName = newCust.S담당직위,
                        TelNumber = newCust.S전화번호,
                        Dong = newCust.S기준동명,
                        AddressDetail = newCust.S상세위치.ToLocation(),
                    });

                    if (!await App.RestService.SaveConvertedCustCode(item.CustCode, newCustCode))
                    {
                        // The copy still counts as a success here because the item has already
                        // been removed and added to App.MyCustomers. Only the code mapping is
                        // queued for reporting. A duplicate source code in one batch would make
                        // Add throw.
                        m_SaveConvertedFailed.Add(item.CustCode, newCustCode);
                    }

                    addrResult = null;
                }

                if (clvKoreaCustList.SelectedItems.Count == 0)
                {
                    Toast("거래처 복사가 성공하였습니다.", EToastDuration.SHORT);
                }
                else if (clvKoreaCustList.SelectedItems.Count == totalCount)
                {
                    Toast("거래처 복사가 실패하였습니다.", EToastDuration.SHORT);
                }
                else
                {
                    Toast($"거래처 복사가 {clvKoreaCustList.SelectedItems.Count}건 실패하였습니다.", EToastDuration.SHORT);
                }

                if (m_SaveStartDestFailed.Any())
                {
                    App.RestService.SendSlack("거래처 복사 실패(SaveStartDest)", string.Join("\n", m_SaveStartDestFailed), nameof(MigrationButton_Clicked));
                }
                if (m_SaveConvertedFailed.Any())
                {
                    App.RestService.SendSlack("거래처 복사 실패(SaveConverted)", string.Join("\n", m_SaveConvertedFailed), nameof(MigrationButton_Clicked));
                }

                // These lists are fields, so clearing them keeps one run's failures out of the
                // next run's report. An exception before this point leaves them in place.
                m_SaveStartDestFailed.Clear();
                m_SaveConvertedFailed.Clear();
            }
            catch (Exception ex)
            {
                // The batch stops here; what is still selected was not copied. The failure lists
                // stay in place and go out with the next run's report.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Toast($"거래처 복사가 {clvKoreaCustList.SelectedItems.Count}건 실패하였습니다.", EToastDuration.SHORT);
            }

            isRunning = false;
            indicator.IsVisible = false;
        }
    }
}
