/*
 * Hosts the app's flyout shell and keeps it in step with the signed-in customer. The constructor
 * subscribes to MessagingCenter messages for sign-up, login, proxy profile switch, account
 * deletion, login and logout. Each handler resets or fills the view model through
 * ResetMyPreferences and SaveCustInfo, clears OrderRegist and toggles the DashBoard expander. Most
 * of them also swap the user-section tap between the login page and the my-info page. After a
 * login, LoadStartDestList reconciles local bookmarks with the server's frequent places in the
 * background. Other helpers write device info into the customer memo, report company credit-limit
 * usage and handle the back button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AppCenter.Crashes;

using DraviTix.ETC;
using DraviTix.Model;
using DraviTix.NativeService;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using DraviTix.ViewModel;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        /// <summary>
        /// Built lazily by the Instance getter; after ClearInstance the next access constructs a
        /// new shell, which runs the constructor and its subscriptions again.
        /// </summary>
        private static AppShell _instance = null;
        /// <summary>
        /// 논리적 싱글톤 구현
        /// </summary>
        public static AppShell Instance
        {
            get 
            { 
                if(_instance == null)
                    _instance = new AppShell();
                return _instance;
            }
        }

        /// <summary>
        /// 지연생성된 인스턴스를 해제합니다.
        /// </summary>
        public static void ClearInstance()
        {
            // Only drops the reference; the next Instance read creates a fresh AppShell.
            _instance = null;
        }


        /// <summary>
        /// Set by the first back press on the root page and cleared two seconds later by a
        /// background task, which gives the exit-on-second-press window.
        /// </summary>
        private bool backButtonPressedOnce = false;

        /// <summary>
        /// Subscriptions use this shell as the subscriber. The delete, login and logout messages
        /// carry only a sender, so lambdas adapt them to handlers that take an EventArgs (passed as
        /// null).
        /// </summary>
        public AppShell()
        {
            InitializeComponent();
            InitializeShell();

            // 신규유저 가입 후
            MessagingCenter.Subscribe<NewCustomer, CustTelData>(this, "UserRegisted", OnCustomerRegisted);
            // 기존유저 선택 후
            MessagingCenter.Subscribe<ExistCustomer, CustTelData>(this, "UserSelected", OnCustomerSelected);
            // 기존유저 Proxy로 강제선택 후
            MessagingCenter.Subscribe<ExistCustomer, CustTelData>(this, "UserChanged", OnUserChanged);
            // 회원탈퇴 후
            MessagingCenter.Subscribe<DeleteAccount>(this, "UserDeleted", (s) => OnUserDeleted(s, null));

            // 로그인
            MessagingCenter.Subscribe<object>(this, "UserLogin", (s) => this.Login_Tapped(s, null));

            // 로그아웃
            MessagingCenter.Subscribe<object>(this, "UserLogout", (s) => this.Logout(s));
        }

        /// <summary>
        /// 기존 고객정보가 없을 때 Preferences 정보를
        /// 재조정하고 사용자에게 알린 뒤 로그아웃 처리합니다.
        /// </summary>
        private async Task ForceLogout()
        {
            // The alert is awaited first, so preferences are reset only after the user confirms.
            await DisplayAlert("", "기존 고객정보가 존재하지 않아 로그아웃 됩니다.", "확인");
            this.ResetMyPreferences();
            // TrySetResult does nothing if the task is already complete, so reaching this after
            // startup has finished does not throw.
            App.IsBasicInfoCompleted.TrySetResult(true);
            // Startup ends here, so pushes and links waiting for it open for the guest.
            App.IsFirstLoadingCompleted.TrySetResult(true);
            Common.Toast("로그아웃 되었습니다.", EToastDuration.SHORT);
            // Removing before adding leaves at most one instance of each handler, because removing
            // a handler that is not attached does nothing.
            this.tgrUserSection.Tapped -= this.MyInfo_Tapped;   // 정보 + 마이페이지로 진입
            this.tgrUserSection.Tapped += this.Login_Tapped;    // 로그인으로 진입
        }

        /// <summary>
        /// 로그아웃 처리를 진행합니다.
        /// </summary>
        private void Logout(object sender)
        {
            Current.FlyoutIsPresented = false;

            // Replaces the view model and BindingContext. The latest order is refreshed in the
            // background only when the sender is an ImageButton; logouts sent through the message
            // pass a plain object and skip it.
            this.ResetMyPreferences();

            // 이전 단가표 상태 초기화
            OrderRegist.ClearInstance();

            // 로그인 이전 상태 체크(직접배차, 귀환예약 금지)
            DashBoard.Instance.SetExpanderVisible(false);

            // 설정 -> 로그아웃인 경우
            if (sender is ImageButton)
                _ = Task.Run(DashBoard.Instance.RefreshLatestOrder);

            Common.Toast("로그아웃 되었습니다.", EToastDuration.SHORT);
            this.tgrUserSection.Tapped -= this.MyInfo_Tapped;   // 정보 + 마이페이지로 진입
            this.tgrUserSection.Tapped += this.Login_Tapped;    // 로그인으로 진입
        }

        /// <summary>
        /// Loads stored bookmarks for the current cust_code in Position order, then the server's
        /// frequent places, and marks matching places as bookmarked. Any exception is sent to App
        /// Center Crashes and swallowed. App.IsMyCustomersCompleted is still completed, so code
        /// waiting on it is released even when loading fails.
        /// </summary>
        private async Task LoadStartDestList()
        {
            string custCode = Preferences.Get("cust_code", null);
            try
            {
                // 즐겨찾기
                App.MyBookmarks = (await App.SqliteService.DatabaseAsync.Table<MyBookmark>()
                                            .Where(x => x.MasterCode == custCode)
                                            .OrderBy(x => x.Position)
                                            .ToListAsync()).ToObservableCollection();

                
                // 자주가는 곳
                App.MyCustomers = await App.RestService.GetStartDestList(custCode, 1);

                // 자주가는 곳 리스트중 즐겨찾기 상태 변경
                if (App.MyCustomers.Count > 0)
                {
                    // Runs only when the server returned at least one place, so an empty server
                    // list leaves the stored bookmarks as they are.
                    for (int i = 0; i < App.MyBookmarks.Count; i++)
                    {
                        MyCustomer f = App.MyCustomers.FirstOrDefault(x => x.CustCode == App.MyBookmarks[i].CustCode);

                        // Sqlite 저장본과 서버정보가 다른 경우 저장본 정리
                        if (f != null)
                        {
                            f.IsBookmarked = true;
                        }
                        else
                        {
                            // A bookmark with no matching server place is deleted from SQLite and
                            // from the in-memory list.
                            await App.SqliteService.DatabaseAsync.DeleteAsync(App.MyBookmarks[i]);
                            App.MyBookmarks.RemoveAt(i);
                            // Steps back so the element that moved into slot i is checked.
                            // Example: bookmarks [A,B,C], B missing: at i=1 B is removed, the list
                            // becomes [A,C], i goes to 0 and then the loop moves it to 1, which is
                            // C.
                            i--;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            App.IsMyCustomersCompleted.TrySetResult(true);
        }

        /// <summary>
        /// Skipped for sub-members and shared-number customers. The memo holds "token/@/model",
        /// plus "/@/card" when a default card exists. It is rewritten and saved to the server
        /// unless it already matches this device and the card state.
        /// </summary>
        private async Task SaveDeviceInfoToMemo(CustCodeData custData)
        {
            if (this.VM.IsSubMember || this.VM.CustType == ECustType.SharingTelNumber)
                return;

            string cardDefault = Preferences.Get("card_default", null);
            if (custData.메모 != null)
            {
                // "tok/@/M1" gives two tokens (no card stored); "tok/@/M1/@/c" gives three, with
                // the card at index 2.
                string[] token = custData.메모.Split(new string[] { "/@/" }, StringSplitOptions.None);
                if (token.Length == 2)
                {
                    // A two-part memo is current only if the token and model match, no default
                    // card exists now, and the trade type is not "6".
                    if (token[0] == Preferences.Get("fcm_token", null)
                        && token[1].StartsWith(DeviceInfo.Model)
                        && cardDefault == null
                        && custData.거래구분 != "6")
                    {
                        return;
                    }
                }
                else if (token.Length > 2)
                {
                    // A memo with three or more parts is current only if the card also matches the
                    // stored default and the trade type is not "1".
                    if (token[0] == Preferences.Get("fcm_token", null)
                        && token[1].StartsWith(DeviceInfo.Model)
                        && token[2] == cardDefault
                        && custData.거래구분 != "1")
                    {
                        return;
                    }
                }
            }

            // Without an fcm_token the placeholder text is stored in place of the token.
            custData.메모 = Preferences.Get("fcm_token", "푸시토큰없음") + "/@/" + DeviceInfo.Model;
            custData.고객아이디 = $"m{custData.고객코드}";
            // With no default card, trade type "6" becomes "1" with PayType Pre. With a card, "1"
            // becomes "6" with PayType Card, and the card is appended to the memo.
            if (cardDefault == null)
            {
                if (custData.거래구분 == "6")
                {
                    this.VM.PayType = EPayType.Pre;
                    custData.거래구분 = "1";
                }
            }
            else
            { 
                if (custData.거래구분 == "1")
                {
                    this.VM.PayType = EPayType.Card;
                    custData.거래구분 = "6";
                }
                custData.메모 = custData.메모 + "/@/" + cardDefault;    
            }
            await App.RestService.SaveMainInfoByClass(custData); 
        }

        /// <summary>
        /// Runs only for a customer with a nonzero company number whose 기타1 contains "한도", and only
        /// when the company has a positive limit. Used amount = usage from the period start up to
        /// yesterday plus today's credit orders. It is shown in a toast, and the remaining or
        /// excess amount is toasted when under 100,000.
        /// </summary>
        private async Task LoadCompInfo(CustCodeData custData)
        {
            if (custData.거래처번호 == 0)
                return;

            if (custData.기타1 != null && custData.기타1.Contains("한도"))
            {
                // init comp info
                CompInfoData compInfo = await App.RestService.GetCompInfo(custData.거래처번호.ToString());
                if (compInfo != null && compInfo.LIMIT_AMT > 0)
                {
                    this.VM.CompLimitAmount = compInfo.LIMIT_AMT ;
                    
                    // A null LIMIT_DD is treated as "31"; unparsable text leaves limitDD at 0.
                    short.TryParse(compInfo.LIMIT_DD ?? "31", out short limitDD);
                    // DaysInMonth 안에서 계산
                    int addDays = 0;
                    // A limit day that is not below this month's day count leaves addDays at 0, so
                    // the period starts on the 1st.
                    if (limitDD < DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month))
                        addDays = limitDD;
                    // 한도일자 설정 시점에 따른 계산
                    DateTime calcStart = (addDays < DateTime.Now.Day)
                                        ? DateTime.Now.AddDays(addDays + 1 - DateTime.Now.Day)    // 한도일자 지난 다음달
                                        : DateTime.Now.AddDays(addDays + 1 - DateTime.Now.Day).AddMonths(-1); // 지난달
                    
                    // yyyyMMdd strings sort in date order, so the ordinal string comparison below
                    // compares dates.
                    string startDate = calcStart.ToString("yyyyMMdd");
                    string endDate = DateTime.Now.AddDays(-1).ToString("yyyyMMdd");
                    // 이번달 1일이 오늘이면 또는 한도일자가 오늘이면 쿼리하지 않음(지난 사용금액이 없으므로)
                    if (string.Compare(startDate, endDate) <= 0)
                    {
                        // When skipped or when it returns null, CompUsedAmountAdayAgo keeps
                        // whatever value the view model already holds.
                        OrderCompSummaryData compOrderSummarData = await App.RestService.GetCreditCompSummary(custData.거래처명, "", startDate, endDate);
                        if (compOrderSummarData != null)
                        {
                            this.VM.CompUsedAmountAdayAgo = compOrderSummarData.요금;
                        }
                    }

                    double usedTotal = this.VM.CompUsedAmountAdayAgo;

                    IEnumerable<OrderListData> ordList = await App.RestService.GetCompOrderToday(custData.고객코드.ToString());
                    if (ordList != null)
                    {
                        // Today's orders are de-duplicated with OrderListComparer, and only 요금구분
                        // "신용" orders whose 형태 is not "M" are summed.
                        double orderToday = ordList.Distinct(new OrderListComparer())
                                                   .Where(o => o.요금구분 == "신용" && o.형태 != "M")
                                                   .Sum(x => x.요금);
                        usedTotal += orderToday;
                    }
                        
                    // Toasts here are posted to the main thread through
                    // Device.BeginInvokeOnMainThread.
                    Device.BeginInvokeOnMainThread(() => Common.Toast($"이번달 {usedTotal:n0}원 이용중입니다.", EToastDuration.SHORT));

                    double remain = this.VM.CompLimitAmount - usedTotal;

                    // Example: limit 1,000,000 and used 950,000 give 50,000 remaining; used
                    // 1,020,000 gives −20,000, shown as an excess. A remainder of 100,000 or more
                    // shows nothing.
                    if (remain < 100000)
                    {
                        if (remain >= 0)
                            Device.BeginInvokeOnMainThread(() => Common.Toast($"잔여한도 {remain:n0}원입니다.", EToastDuration.SHORT));
                        else
                            Device.BeginInvokeOnMainThread(() => Common.Toast($"초과금액 {remain:n0}원입니다.", EToastDuration.SHORT));
                    }
                }
            }
        }

        /// <summary>
        /// 일반 전화번호 디바이스는 유지
        /// </summary>
        private void ResetMyPreferences()
        {
            // Values kept per device are read before Preferences.Clear wipes everything, then
            // written back. NoUsage comes from the old view model.
            string telNumber = Preferences.Get("tel_number", null);
            string fcmToken = Preferences.Get("fcm_token", null);
            string cardDefault = Preferences.Get("card_default", null);
            ENoUsage noUsage = this.VM.NoUsage;
            Preferences.Clear();
            // 전화번호가 있는 경우 복원
            this.VM = new AppViewModel();
            this.VM.TelNumber = telNumber;
            this.BindingContext = this.VM; // VM.PayType 복원하기 전에 BindingContext 연결 필요..
            // 디바이스별 유지
            Preferences.Set("tel_number", telNumber);
            Preferences.Set("fcm_token", fcmToken);
            Preferences.Set("card_default", cardDefault);
            // Restored onto the new view model after it has been bound.
            this.VM.NoUsage = noUsage;
        }

        /// <summary>
        /// Flyout 뷰의 로그아웃 탭 처리
        /// </summary>
        private async void LogoutButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            // The sender is disabled while the dialog is open so repeated taps cannot stack
            // dialogs. It is passed on to Logout, where an ImageButton sender triggers the order
            // refresh.
            if (await DisplayAlert("", "로그아웃 하시겠어요?", "예", "아니요"))
            {
                this.Logout(sender);
            }
            (sender as View).IsEnabled = true;
        }

        /// <summary>
        /// Unlike login, sign-up does not load bookmarks, frequent places or cards here.
        /// </summary>
        private void OnCustomerRegisted(object sender, CustTelData custInfo)
        {
            // 메뉴 탭 눌렀을 때 로그인 페이지로 이동하지 않도록 조정
            this.tgrUserSection.Tapped -= this.Login_Tapped;
            this.tgrUserSection.Tapped += this.MyInfo_Tapped;

            this.VM.SaveCustInfo(custInfo);

            // 이전 단가표 정보 정리
            OrderRegist.ClearInstance();

            // 로그인 후 상태 체크(직접배차, 귀환예약 허용)
            DashBoard.Instance.SetExpanderVisible(true);

            Common.Toast("신규가입 고객님! 환영합니다!", EToastDuration.SHORT);
            App.AppEvent("신규등록");
        }

        private async void OnCustomerSelected(object sender, CustTelData custInfo)
        {
            this.tgrUserSection.Tapped -= this.Login_Tapped;
            this.tgrUserSection.Tapped += this.MyInfo_Tapped;

            // Set before SaveCustInfo so the saved info is applied with the sub-member flag
            // already in place.
            this.VM.IsSubMember = custInfo.S소속 == "종속";
            this.VM.SaveCustInfo(custInfo);

            // 이전 단가표 정보 정리
            OrderRegist.ClearInstance();

            // 로그인 후 상태 체크(직접배차, 귀환예약 허용)
            DashBoard.Instance.ShouldCheckOrders = true;
            DashBoard.Instance.SetExpanderVisible(true);

            PopupIndicator indicator = new PopupIndicator();
            indicator.Show();

            // Started on the thread pool and not awaited; the indicator waits only for the card
            // list. Completion of this load is signalled through App.IsMyCustomersCompleted.
            _ = Task.Run(this.LoadStartDestList);
            await this.VM.LoadCardList();

            indicator.Close();

            Common.Toast("로그인 되었습니다.", EToastDuration.SHORT);
        }

        /// <summary>
        /// 프록시 로그인 단독으로는 다른 손님 검색화면으로 갈 수 없으므로
        /// 다한 손님 정보로 갱신하여 처리
        /// </summary>
        private async void OnUserChanged(object sender, CustTelData custInfo)
        {
            // Clears the previous customer's preferences and view model before the new profile is
            // saved. This handler does not change the user-section tap handler.
            this.ResetMyPreferences();

            this.VM.IsSubMember = custInfo.S소속 == "종속";
            this.VM.SaveCustInfo(custInfo);

            // 이전 단가표 정보 정리
            OrderRegist.ClearInstance();

            // 로그인 후 상태 체크(직접배차, 귀환예약 허용)
            DashBoard.Instance.ShouldCheckOrders = true;
            DashBoard.Instance.SetExpanderVisible(true);

            PopupIndicator indicator = new PopupIndicator();
            indicator.Show();

            _ = Task.Run(this.LoadStartDestList);
            await this.VM.LoadCardList();

            indicator.Close();


            Common.Toast("업무 프로필이 변경되었습니다.", EToastDuration.SHORT);
            App.AppEvent("프로필변경");
        }

        private void OnUserDeleted(object sender, EventArgs e)
        {
            // The EventArgs is always null here because the subscription lambda passes null.
            this.ResetMyPreferences();

            // 이전 단가표 정보 정리
            OrderRegist.ClearInstance();

            // 로그인 이전 상태 체크(직접배차, 귀환예약 금지)
            DashBoard.Instance.SetExpanderVisible(false);

            this.tgrUserSection.Tapped -= this.MyInfo_Tapped;
            this.tgrUserSection.Tapped += this.Login_Tapped;

            Common.Toast("탈퇴 요청이 정상적으로 처리되었습니다.", EToastDuration.SHORT);
            App.AppEvent("회원탈퇴");
        }

        private async void MyInfo_Tapped(object sender, EventArgs e)
        {
            await Common.SinglePagePushAsync<MyInfoPage>();
        }

        /// <summary>
        /// 마일리지 사용 설정 시에만 마일리지 페이지로 이동
        /// </summary>
        private async void Mileage_Tapped(object sender, EventArgs e)
        {
            // When mileage is disabled the tap does nothing.
            if (this.VM.IsMileageEnabled)
                await Common.SinglePagePushAsync<MileagePage>();
        }

        private async void OrderUsed_Clicked(object sender, EventArgs e)
        {
            await Common.SinglePagePushAsync<OrderUsed>();
        }

        private async void MyCustomerManager_Clicked(object sender, EventArgs e)
        {
            await Common.SinglePagePushAsync<MyCustomerManager>();
        }

        private async void PayManager_Clicked(object sender, EventArgs e)
        { 
            await Common.SinglePagePushAsync<PayManager>();
        }

        private async void CustomerCenter_Clicked(object sender, EventArgs e)
        {
            await Common.SinglePagePushAsync<CustomerCenter>();
        }

        private async void AppSetting_Clicked(object sender, EventArgs e)
        { 
            await Common.SinglePagePushAsync<AppSetting>();
        }

        private async void OwnerInfo_Tapped(object sender, EventArgs e)
        {
            // The PushAsync task is created when the arguments are evaluated, before
            // PreventDoubleTapAsync receives it.
            WebPage webView = new WebPage("owner");
            await Common.PreventDoubleTapAsync(sender, this.Navigation.PushAsync(webView));
        }

        /// <summary>
        /// 이용약관 페이지를 엽니다.
        /// </summary>
        private async void OpenTerms_Tapped(object sender, EventArgs e)
        {
            WebPage webView = new WebPage("terms");
            await Common.PreventDoubleTapAsync(sender, this.Navigation.PushAsync(webView));
        }

        /// <summary>
        /// 개인정보 처리방침 페이지를 엽니다.
        /// </summary>
        private async void OpenPrivacy_Tapped(object sender, EventArgs e)
        {
            WebPage webView = new WebPage("privacy");
            await Common.PreventDoubleTapAsync(sender, this.Navigation.PushAsync(webView));
        }

        /// <summary>
        /// Flyout이 열려 있으면 닫고, 페이지 스택이 있으면 이전 페이지로 이동하며,
        /// 루트 페이지에서는 두 번 누르면 앱을 종료합니다.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Back press priority: close an open flyout, then pop a pushed page, then apply the
            // two-press exit on the root page.
            if (Current.FlyoutIsPresented)
            {
                Current.FlyoutIsPresented = false;
                return true;
            }

            if (Navigation.NavigationStack.Count > 1) // go back at the page stack
            {
                return base.OnBackButtonPressed(); // pop page
            }
            else
            {
                if (this.backButtonPressedOnce)
                {
                    // Exit the app
                    DependencyService.Get<IExitService>().ExitApp();
                    return base.OnBackButtonPressed();
                }
                else // first push
                {
                    this.backButtonPressedOnce = true;

                    Common.Toast("이전버튼 한번 더 누르시면 종료됩니다.", EToastDuration.SHORT);
                    
                    _ = Task.Run( async () =>
                    {
                        // A second press within these 2000 ms exits; after that, the next press
                        // counts as a first press again.
                        await Task.Delay(2000); // toast duration as short
                        this.backButtonPressedOnce = false;
                    });

                    // Returning true consumes the press so the app stays open.
                    return true;
                }
            }
        }
    }
}
