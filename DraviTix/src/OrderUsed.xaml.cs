/*
 * Drives a page with two lists: today's orders and a usage history over a chosen date range.
 * Today's orders load through RequestOrderToday when the page appears, when the app resumes while
 * the page is shown, on pull to refresh and when the group box changes. The result is kept in
 * orderTodayList so the state checkboxes can filter it without another request. The same load
 * decides whether the SignalR connection stays open and, for orders in state "12", fills the
 * duration text and progress from live run status. History loads only on the button; presets or
 * the two date pickers set the range, and for company accounts a department and a 담당 picker narrow
 * the result kept in compCalcList, while isCompanyType, fixed in the constructor, picks the
 * company or customer path.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AppCenter.Crashes;
using Plugin.StoreReview;
using DraviTix.ETC;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.UI.Views;
using Rg.Plugins.Popup.Extensions;
using System.Windows.Input;
using System.Security.Principal;
using Lottie.Forms;
using Newtonsoft.Json.Linq;
using ClosedXML.Excel;
using Plugin.CloudFirestore;
using DraviTix.CustomView;
using Common_QuickStd;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderUsed : ContentPage
    {
        /// <summary>
        /// isRequestRunning blocks a second history load while one is in flight. hasDeptLoaded
        /// makes the department list load once per page instance, and stays false after a failed
        /// fetch so the next tab switch retries.
        /// </summary>
        bool isRequestRunning = false, isCompanyType = false, hasDeptLoaded = false;
        /// <summary>
        /// Holds a deferred LINQ query: Distinct and the ordering run again each time it, or a
        /// filter built on it, is enumerated.
        /// </summary>
        IEnumerable<OrderListData> orderTodayList = null;
        /// <summary>
        /// Unfiltered company history from the last load; the 담당 picker always filters from this,
        /// not from the list currently shown.
        /// </summary>
        IEnumerable<OrderCompCalcData> compCalcList = null;
        public ICommand RefreshCommand { get; private set; }
        public OrderUsed()
        {
            // Appearing and the "OnResume" message both lead to RequestOrderToday, so the list
            // reloads on every return to the page and on app resume.
            Appearing += OrderUsedPage_Appearing;

            // IsRefreshing is cleared only after the load finishes, so the pull spinner stays up
            // for the whole request.
            RefreshCommand = new Command(async () =>
            {
                await RequestOrderToday();
                myRefreshView.IsRefreshing = false;
            });

            // InitializeComponent must run first, as it creates the controls the following lines
            // configure.
            InitializeComponent();
            cvOrderTodayList.ItemTemplate = new DataTemplate(CreateOrderItemView);
            cvOrderCalcList.ItemTemplate = new DataTemplate(LoadDataTemplate);

            pkDuration.ItemsSource = new string[] { "오늘", "1일전", "1주일", "1개월", "이번달", "저번달" };
            pkDuration.SelectedIndex = 0;

            // A missing comp_code reads as "0", which keeps the customer path; any other value
            // switches the page to the company path.
            if (Preferences.Get("comp_code", "0") != "0")
            {
                isCompanyType = true;
            }

            if (isCompanyType)
            {
                slGroupCheck.IsVisible = true;
                slCompTypePick.IsVisible = true;
                // Company accounts replace the code-built calc template with the XAML one,
                // matching the OrderCompCalcData rows they load.
                cvOrderCalcList.ItemTemplate = (DataTemplate)Resources["companyTemplate"];
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The subscription lives only while the page is visible, so a resume while another
            // page is on top does not reload this one.
            MessagingCenter.Subscribe<App, EventArgs>(this, "OnResume", OrderUsedPage_Appearing);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<App, EventArgs>(this, "OnResume");
        }

        async void OrderUsedPage_Appearing(object sender, EventArgs e)
        {
            await RequestOrderToday();
        }

        async void TabView_SelectionChanged(System.Object sender, Xamarin.CommunityToolkit.UI.Views.TabSelectionChangedEventArgs e)
        {
            // Only the second tab, and only for company accounts, needs the department list.
            if (e.NewPosition == 1 && isCompanyType && !hasDeptLoaded)
            {
                var compDeptArr = await App.RestService.GetCompDeptList(Preferences.Get("comp_code", null));
                if (compDeptArr != null)
                {
                    var deptList = compDeptArr.ToList();
                    // "전체" goes first, so a stored dept_name found at IndexOf 2 in ["전체","A","B"]
                    // is preselected; a missing or unknown name gives -1 and falls back to index
                    // 0.
                    deptList.Insert(0, "전체");
                    int defaultIndex = deptList.IndexOf(Preferences.Get("dept_name", null));
                    pkDept.ItemsSource = deptList;
                    pkDept.SelectedIndex = defaultIndex < 0 ? 0 : defaultIndex;
                    // The 담당 list is only a placeholder until history is loaded.
                    pkCharge.ItemsSource = new string[] { "전체" };
                    hasDeptLoaded = true;
                }
            }
        }

        private async Task RequestOrderToday()
        {
            indicator.IsVisible = true;

            // The filters are cleared because the fresh result replaces whatever filtered view was
            // shown.
            chkAllocation.IsChecked = false;
            chkDriving.IsChecked = false;
            chkComplete.IsChecked = false;
            chkReservation.IsChecked = false;

            // Non-members are matched by the phone number in the shell's view model rather than by
            // their own customer code.
            if (App.IsMember == false)
            {
                string pref_tel = AppShell.Instance.VM.TelNumber;

                if (DashBoard.Instance.m_CustCode != null)
                {
                    // ★★고객코드가 조회되면 하차지 판단하여 응대
                    var tempList = (await App.RestService.GetCustOrderToday(DashBoard.Instance.m_CustCode));

                    orderTodayList = tempList?.Where(x => x.도착지전화 == pref_tel);
                }
                else 
                {
                    // Without a known customer code, the fixed code's orders are matched on TELNO;
                    // if none match, shared orders are searched by DESTTELNO, and the first hit's
                    // CCODE is stored in m_CustCode so later loads take the branch above.
                    orderTodayList = (await App.RestService.GetCustOrderToday("92806900"))?.Where(x => x.TELNO == pref_tel);

                    // ★★고객코드가 없으면 공유된 오더에서 검색
                    if (orderTodayList == null || orderTodayList.Any() == false)
                    {
                        IEnumerable<OrderTodayData> shareOrderTodayList = (await App.RestService.GetOrderTodayStatusSome())?.Where(x => x.DESTTELNO == pref_tel);

                        if (shareOrderTodayList != null && shareOrderTodayList.Any())
                        {
                            DashBoard.Instance.m_CustCode = shareOrderTodayList.First().CCODE.ToString();
                            orderTodayList = (await App.RestService.GetCustOrderToday(DashBoard.Instance.m_CustCode))?.Where(x => x.도착지전화 == pref_tel);
                            App.AppEvent("도착지 고객오더");
                        }
                    }
                    
                }
            }
            else
            {
                // chkGroup picks company-wide orders over the member's own.
                if (chkGroup.IsChecked)
                {
                    orderTodayList = await App.RestService.GetCompOrderToday(Preferences.Get("cust_code", null));
                }
                else
                {
                    orderTodayList = await App.RestService.GetCustOrderToday(Preferences.Get("cust_code", null));
                }
            }

            // The indicator is hidden before the SignalR status requests below, which therefore
            // run without it.
            indicator.IsVisible = false;

            if (orderTodayList != null && orderTodayList.Any())
            {
                // OrderBy on a bool puts false before true, so the keys move "90" orders last,
                // "30" just before them and "12" before those; states 12, 30, 10, 90 end up as 10,
                // 12, 30, 90, each group by ORDERDATE ascending.
                orderTodayList = orderTodayList.Distinct(new OrderListComparer())
                                                .OrderBy(x => x.상태 == "90")
                                                .ThenBy(x => x.상태 == "30")
                                                .ThenBy(x => x.상태 == "12")
                                                .ThenBy(x => x.ORDERDATE);

                cvOrderTodayList.ItemsSource = orderTodayList;


                // 256-1.(배차: 화물, 콜밴, 캡, 용달원 제외)
                if (orderTodayList.All(x => x.상태 == "30"
                                   || x.상태 == "90"
                                   || x.차량 == "3" && x.KINDETC != "1t" && x.KINDETC != "1.4t"))
                {
                    App.SignalRService.CheckAndCloseIfConnected();
                    App.IsOrderProcessing = false;
                }
                else // 하나라도 조건에 만족하지 않으면
                {
                    // Otherwise the connection is opened before any status is requested.
                    await App.SignalRService.ConnectAndStandByAsync();

                    foreach (var order in orderTodayList.Where(x => x.상태 == "12"))
                    {
                        MyJson jsonResult = await App.SignalRService.GetRunStatus(order.SEQNO.ToString());

                        if (jsonResult == null || jsonResult.m_objArr == null)
                        {
                            order.예상소요시간 = order.GetStatusByOrderTime();
                            return;
                        }
                        else
                        {
                            // Only the first element of m_objArr is read. While m_bPickupGuess is
                            // false the text measures to the start; once true it measures to the
                            // destination. A zero latitude or longitude means no usable driver
                            // position, so a fixed word replaces the distance.
                            var status = MyCommon_RunStatus.FromObject(jsonResult.m_objArr[0]);
                            if (status.m_bPickupGuess == false)
                            {
                                if (status.m_nDriverLatCur == 0 || status.m_nDriverLonCur == 0)
                                {
                                    order.예상소요시간 = "픽업중";
                                }
                                else
                                {
                                    order.예상소요시간 = $"픽업까지 {status.m_dDistToStartCur.ToDistanceFormat()} 남음";
                                }
                            }
                            else if (status.m_nDriverLatCur == 0 || status.m_nDriverLonCur == 0)
                            {
                                order.예상소요시간 = "배송중";
                            }
                            else
                            {
                                order.예상소요시간 = $"도착까지 {status.m_dDistToDestCur.ToDistanceFormat()} 남음";
                                // Progress is set only here: a remaining rate of 0.25 shows 0.75.
                                // In the other branches the bar keeps its previous value.
                                order.진행률 = 1 - status.m_dFinishRemainRate;
                            }
                        }
                    }
                }
            }
            else
            {
                // This branch also takes an empty non-null result. On a network error the SignalR
                // state is left as it was; otherwise the connection is closed.
                if (App.RestService.eResultCode == EResultCode.NETWORK_ERROR)
                {
                    cvOrderTodayList.EmptyView = "일시적인 오류로 인해 데이터를 불러오지 못했습니다.";
                    cvOrderTodayList.ItemsSource = null;
                }
                else
                {
                    cvOrderTodayList.EmptyView = "오늘 이용하신 내역이 없습니다.";
                    cvOrderTodayList.ItemsSource = null;

                    // 258-1.
                    App.SignalRService.CheckAndCloseIfConnected();
                    App.IsOrderProcessing = false;
                }
            }
        }

        void CheckState_CheckChanged(object sender, bool e)
        {
            // The sender is expected to be a PurpleCheckBox whose StyleId names the filter.
            PurpleCheckBox checkBox = sender as PurpleCheckBox;

            // Only a null list is refused; an empty one passes and filters to nothing.
            if (orderTodayList == null)
            {
                Common.Toast("오더 내역이 없습니다.", EToastDuration.SHORT);
                checkBox.IsChecked = false;
                return;
            }

            // Unchecking restores the full list, so no box checked means no filter.
            if (e == false)
            {
                cvOrderTodayList.ItemsSource = orderTodayList;
                return;
            }

            // The boxes act like radio buttons: all are cleared, then the sender alone is checked
            // again, and the switch sets the source last so its filter is what stays shown.
            chkAllocation.IsChecked = false;
            chkDriving.IsChecked = false;
            chkComplete.IsChecked = false;
            chkReservation.IsChecked = false;

            checkBox.IsChecked = true;

            // An unknown StyleId leaves the current source in place; 배차 covers three states, 10,
            // 11 and 20.
            switch (checkBox.StyleId)
            {
                case "배차":
                    cvOrderTodayList.ItemsSource = orderTodayList.Where(x => x.상태 == "10" || x.상태 == "11" || x.상태 == "20");
                    break;
                case "운행":
                    cvOrderTodayList.ItemsSource = orderTodayList.Where(x => x.상태 == "12");
                    break;
                case "완료":
                    cvOrderTodayList.ItemsSource = orderTodayList.Where(x => x.상태 == "30");
                    break;
                case "예약":
                    cvOrderTodayList.ItemsSource = orderTodayList.Where(x => x.상태 == "90");
                    break;
            }
        }

        async void CheckGroupOrder_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            await RequestOrderToday();
        }

        void GroupOrderSection_Tapped(object sender, EventArgs e)
        {
            // Only the box changes here; RequestOrderToday reads it to choose between company-wide
            // and own orders.
            chkGroup.IsChecked = !chkGroup.IsChecked;
        }

        async void OpenOrderDetail_Tapped(object sender, EventArgs e)
        {
            indicator.IsVisible = true;
            // The sender is the StackLayout built by CreateOrderItemView, whose BindingContext is
            // the tapped order.
            OrderListData item = (sender as StackLayout).BindingContext as OrderListData;

            // 256-2. (예약 화물 수정/취소 불가)
            if (item.상태 == "90")
            {
                // 예약배차
                if (item.RIDERUCODE != null)
                {
                    // The indicator is hidden before the alert so it does not stay over the
                    // dialog. A state "90" order with no RIDERUCODE falls through to the checks
                    // below.
                    indicator.IsVisible = false;
                    if (await DisplayAlert("예약배차", "예약배차가 완료되어 오더수정 및 취소가 불가능합니다. 콜센터로 문의해주세요.", "전화하기", "닫기"))
                    {
                        Common.OpenPhoneDialer("1600-0000");
                    }
                    return;
                }
                
            }

            // Orders of 차량 "3" outside "1t" and "1.4t" never open tracking here; they only offer
            // cancellation, after the notice popup and a confirmation.
            if (item.차량 == "3" && item.KINDETC != "1t" && item.KINDETC != "1.4t") //화물인 경우만 해당
            {
                PopupAlertHtml popup = new PopupAlertHtml("notice_truck", true, "오더취소");
                if (await popup.Show())
                {
                    if (await DisplayAlert("화물오더취소", "접수하신 화물오더를 취소할까요?", "예", "아니요"))
                    {
                        if (await App.SignalRService.Order_Req_ToCancel(item.SEQNO.ToString()))
                        {
                            Common.Toast("접수하신 화물오더가 취소되었습니다.", EToastDuration.SHORT);
                        }
                        else
                        {
                            Common.Toast("접수하신 화물오더 취소가 실패하였습니다.", EToastDuration.SHORT);
                        }
                        await RequestOrderToday();
                        // Set after the reload, which may clear it, so the flag ends up true.
                        App.IsOrderProcessing = true;
                    }
                }

                indicator.IsVisible = false;
                return;
            }

            OrderTrack page = new OrderTrack(item.SEQNO.ToString(), false);
            await Navigation.PushAsync(page);
            indicator.IsVisible = false;
        }

        void From_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Picking a date by hand clears the preset, since the range no longer matches its
            // name.
            pkDuration.SelectedItem = null;
        }

        void To_DateSelected(object sender, DateChangedEventArgs e)
        {
            pkDuration.SelectedItem = null;
        }

        void Duration_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The handlers are detached while a preset writes the dates, so those writes do not
            // clear the preset just chosen; they are attached again at the end on every path.
            pkFromDate.DateSelected -= From_DateSelected;
            pkToDate.DateSelected -= To_DateSelected;

            string selectedItem = (sender as Picker).SelectedItem as string;
            // A null item, as after a manual date pick cleared it, leaves the dates unchanged.
            if (selectedItem != null)
            {
                switch (selectedItem)
                {
                    case "오늘":
                        pkFromDate.Date = DateTime.Now;
                        pkToDate.Date = DateTime.Now;
                        break;
                    case "1일전":
                        pkFromDate.Date = DateTime.Now.AddDays(-1);
                        pkToDate.Date = DateTime.Now.AddDays(-1);
                        break;
                    case "1주일":
                        pkFromDate.Date = DateTime.Now.AddDays(-7);
                        pkToDate.Date = DateTime.Now;
                        break;
                    case "1개월":
                        pkFromDate.Date = DateTime.Now.AddMonths(-1);
                        pkToDate.Date = DateTime.Now;
                        break;
                    case "이번달":
                        // On the 15th, AddDays(1 - 15) moves 14 days back to the 1st.
                        pkFromDate.Date = DateTime.Now.AddDays(1 - DateTime.Now.Day);
                        pkToDate.Date = DateTime.Now;
                        break;
                    case "저번달":
                        // On the 15th, AddDays(-15) lands on the last day of the previous month,
                        // say its 30th; AddDays(1 - 30) then gives that month's 1st.
                        DateTime someDay = DateTime.Now.AddDays(-DateTime.Now.Day);
                        DateTime lastDatePrevMonth = someDay;
                        DateTime firstDatePrevMonth = lastDatePrevMonth.AddDays(1 - lastDatePrevMonth.Day);
                        pkFromDate.Date = firstDatePrevMonth;
                        pkToDate.Date = lastDatePrevMonth;
                        break;
                }
            }

            pkFromDate.DateSelected += From_DateSelected;
            pkToDate.DateSelected += To_DateSelected;
        }

        void Dept_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The 담당 list belongs to the last load's department, so it is hidden until history is
            // loaded again.
            pkCharge.IsVisible = false;
        }

        void Charge_SelectedIndexChanged(object sender, EventArgs e)
        {
            IEnumerable<OrderCompCalcData> filteredCalcList;
            // Count and total follow the filtered rows; a total of 12500 shows as "12,500원" with
            // the current culture's group separator.
            if (pkCharge.SelectedItem.Equals("전체"))
            {
                filteredCalcList = compCalcList;
            }
            else
            {
                filteredCalcList = compCalcList.Where(x => x.담당.Equals(pkCharge.SelectedItem));
            }
            cvOrderCalcList.ItemsSource = filteredCalcList;
            lbCount.Text = filteredCalcList.Count().ToString();
            lbTotalFee.Text = string.Format("{0:n0}원", filteredCalcList.Sum(x => x.총금액));
        }

        async void LoadButton_Clicked(object sender, EventArgs e)
        {
            // The flag is set only once validation passes and cleared at the end of the load.
            if (isRequestRunning)
            {
                Common.Toast("자료를 조회중입니다.\n잠시만 기다려주세요.", EToastDuration.SHORT);
                return;
            }

            // Equal start and end dates are allowed, giving a one-day range.
            if (pkFromDate.Date > pkToDate.Date)
            {
                Common.Toast("시작날짜는 종료날짜보다 이전이어야 합니다.", EToastDuration.SHORT);
                return;
            }

            // ★ 데이터 조회 범위를 3개월까지만 허용
            if (pkFromDate.Date.AddMonths(3) < pkToDate.Date)
            {
                // Reached only when the end is later than three months after the start; a start on
                // the 10th allows an end up to the 10th three months on.
                Common.Toast("조회날짜는 3개월 이내어야 합니다.", EToastDuration.SHORT);
                return;
            }
            
            if (isCompanyType && pkDept.SelectedItem == null)
            {
                Common.Toast("부서를 선택하여 주세요.", EToastDuration.SHORT);
                return;
            }

            indicator.IsVisible = true;
            isRequestRunning = true;

            if (isCompanyType)
            {
                // Dates go to the service as yyyyMMdd text; the selected department is sent as its
                // text, "전체" included.
                compCalcList = await App.RestService.GetCompCalc(Preferences.Get("comp_code", null),
                                                                            pkDept.SelectedItem.ToString(),
                                                                            pkFromDate.Date.ToString("yyyyMMdd"),
                                                                            pkToDate.Date.ToString("yyyyMMdd"));

                if (compCalcList != null)
                {
                    cvOrderCalcList.ItemsSource = compCalcList;
                    lbCount.Text = compCalcList.Count().ToString();
                    lbTotalFee.Text = string.Format("{0:n0}원", compCalcList.Sum(x => x.총금액));

                    // Distinct 담당 names, sorted, behind "전체": rows with B, A, B give
                    // ["전체","A","B"].
                    string[] chargeList = compCalcList.Select(x => x.담당).Distinct().OrderBy(x => x).ToArray();
                    if (chargeList.Count() > 0)
                    {
                        string[] result = new string[chargeList.Count() + 1];
                        result[0] = "전체";
                        Array.Copy(chargeList, 0, result, 1, chargeList.Count());
                        // The handler is detached while the items are replaced, so the swap does
                        // not run Charge_SelectedIndexChanged.
                        pkCharge.SelectedIndexChanged -= Charge_SelectedIndexChanged;
                        pkCharge.ItemsSource = result;
                        pkCharge.SelectedIndexChanged += Charge_SelectedIndexChanged;
                        pkCharge.IsVisible = true;
                    }
                    else
                    {
                        pkCharge.IsVisible = false;
                    }
                }
                else
                {
                    if (App.RestService.eResultCode == EResultCode.NETWORK_ERROR)
                    {
                        cvOrderCalcList.EmptyView = "일시적인 오류로 인해 데이터를 불러오지 못했습니다.";
                        cvOrderCalcList.ItemsSource = null;
                    }
                    else
                    {
                        cvOrderCalcList.EmptyView = "이용내역이 없습니다.";
                        cvOrderCalcList.ItemsSource = null;
                    }

                    pkCharge.IsVisible = false;
                    lbCount.Text = "0";
                    lbTotalFee.Text = $"0원";
                }
            } else // 고객/비회원
            {
                IEnumerable<OrderCustCalcData> tmporderCalcList = null;

                // ★★고객/비회원 분기
                if (App.IsMember == false)
                {
                    // Non-members share one fixed customer code, so rows are narrowed to the
                    // user's 전화번호.
                    tmporderCalcList = (await App.RestService.GetCustCalc("92806900",
                                                                                pkFromDate.Date.ToString("yyyyMMdd"),
                                                                                pkToDate.Date.ToString("yyyyMMdd")))?.Where(x => x.전화번호 == AppShell.Instance.VM.TelNumber);
                }
                else
                {
                    tmporderCalcList = await App.RestService.GetCustCalc(Preferences.Get("cust_code", null),
                                                                          pkFromDate.Date.ToString("yyyyMMdd"),
                                                                          pkToDate.Date.ToString("yyyyMMdd"));
                }

                // An empty but non-null result also lands here, showing 0 and "0원" with whatever
                // EmptyView was set last.
                if (tmporderCalcList != null)
                {
                    cvOrderCalcList.ItemsSource = tmporderCalcList;
                    lbCount.Text = tmporderCalcList.Count().ToString();
                    lbTotalFee.Text = string.Format("{0:n0}원", tmporderCalcList.Sum(x => x.총금액));
                }
                else
                {
                    if (App.RestService.eResultCode == EResultCode.NETWORK_ERROR)
                    {
                        cvOrderCalcList.EmptyView = "일시적인 오류로 인해 데이터를 불러오지 못했습니다.";
                        cvOrderCalcList.ItemsSource = null;
                    }
                    else
                    {
                        cvOrderCalcList.EmptyView = "이용내역이 없습니다.";
                        cvOrderCalcList.ItemsSource = null;
                    }

                    lbCount.Text = "0";
                    lbTotalFee.Text = $"0원";
                }
            }

            indicator.IsVisible = false;
            isRequestRunning = false;
        }
    }
}
