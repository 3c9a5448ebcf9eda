/*
 * Application entry point that sets up shared state, picks the first page and reacts to lifecycle
 * and notification events. Services are created lazily and kept in static fields, and flags and
 * task sources give other screens a common view of the app's state. The constructor resets that
 * state and chooses the start page from a stored phone number. OnStart and OnResume stop the app
 * when there is no network, and OnStart also starts App Center and creates the local SQLite
 * tables. The PushTo methods run on the main thread and wait for IsFirstLoadingCompleted before
 * they navigate, ask for a store review or show a popup.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using DraviTix.Configuration;
using DraviTix.Model;
using DraviTix.NativeService;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DraviTix.Util;
using System.Linq;
using Plugin.StoreReview;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        #region --- 공용객체 ---
        /// <summary>
        /// Each of the four service properties creates its object on first access and returns that
        /// same object afterwards. The backing fields are static, so the instances last for the
        /// whole process, not for one App object.
        /// </summary>
        private static ConfigManager _configManager;
        public static ConfigManager ConfigManager
        {
            get
            {
                if (_configManager == null)
                    _configManager = new ConfigManager();
                return _configManager;
            }
        }
        private static RestService _restService;
        public static RestService RestService
        {
            get
            {
                if (_restService == null)
                    _restService = new RestService();
                return _restService;
            }
        }
        private static SignalRService _signalRService;
        public static SignalRService SignalRService
        {
            get
            {
                if (_signalRService == null)
                    _signalRService = new SignalRService();
                return _signalRService;
            }
        }
        private static SqliteService _sqliteService;
        public static SqliteService SqliteService
        {
            get
            {
                if (_sqliteService == null)
                    _sqliteService = new SqliteService();
                return _sqliteService;
            }
        }
        #endregion

        #region --- 전역변수 ---
        /// <summary>
        /// 앱이 백그라운드(OnSleep) 상태인지 나타냅니다.
        /// </summary>
        public static bool IsOnSleep { get; private set; } = false;
        /// <summary>
        /// 기준 화면 너비(411.43dp) 대비 현재 디바이스 화면 너비의 비율을 저장합니다.
        /// </summary>
        public static double SizeRatio { get; private set; }
        /// <summary>
        /// 화주로그인 여부를 나타냅니다.
        /// </summary>
        public static bool IsMember { get; set; } = false;
        /// <summary>
        /// 주문 처리가 진행 중인지 나타냅니다.
        /// </summary>
        public static bool IsOrderProcessing { get; set; } = false;
        /// <summary>
        /// RemoteConfig 읽기의 최종 완료 여부를 나타냅니다.
        /// </summary>
        public static TaskCompletionSource<bool> IsRemoteConfigFetched { get; set; }
        /// <summary>
        /// SellerInfo와 CustomerInfo를 받아오는 작업의 최종 완료 여부를 나타냅니다.
        /// </summary>
        public static TaskCompletionSource<bool> IsBasicInfoCompleted { get; set; }
        /// <summary>
        /// 화주의 업무리스트 로드 완료 여부를 나타냅니다 (각 위치에서 사용함)
        /// </summary>
        public static TaskCompletionSource<bool> IsMyCustomersCompleted { get; set; }
        /// <summary>
        /// 첫 화면(DashBoard) 로딩 후 처리가 필요한 작업(푸시알림, 답장링크 등) 수행 여부를 나타냅니다.
        /// </summary>
        public static TaskCompletionSource<bool> IsFirstLoadingCompleted { get; set; }
        /// <summary>
        /// 화주의 업무리스트
        /// </summary>
        public static ObservableCollection<MyCustomer> MyCustomers { get; set; }
        /// <summary>
        /// 화주의 즐겨찾기 리스트
        /// </summary>
        public static ObservableCollection<MyBookmark> MyBookmarks { get; set; }
        #endregion

        /// <summary>
        /// The steps run in order: reset the shared state, compute globals, force the culture, then
        /// choose the start page.
        /// </summary>
        public App()
        {
            InitializeComponent();
            #region --- 객체 초기화 ---
            // Each new App object gets fresh, uncompleted sources, so any PushTo handler queued
            // after this waits for this instance's first loading, not an earlier one's.
            IsRemoteConfigFetched = new TaskCompletionSource<bool>();
            IsBasicInfoCompleted = new TaskCompletionSource<bool>();
            IsMyCustomersCompleted = new TaskCompletionSource<bool>();
            IsFirstLoadingCompleted = new TaskCompletionSource<bool>();
            AppShell.ClearInstance();
            DashBoard.ClearInstance();
            OrderRegist.ClearInstance();
            MyCustomers = new ObservableCollection<MyCustomer>();
            MyBookmarks = new ObservableCollection<MyBookmark>();
            #endregion
            #region --- 전역변수 셋팅 ---
            IsOnSleep = false;
            // Width is in pixels, so dividing by density gives dp. For example, 1080 px at density
            // 2.625 is 411.43 dp and gives a ratio of 1.0, while 720 px at density 2.0 is 360 dp
            // and gives about 0.875.
            SizeRatio = (DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) / 411.42857142857144;
            #endregion
            #region --- 언어/지역 변경 ---
            // Any culture other than ko-KR is replaced with ko-KR as the default thread culture,
            // and an analytics event records that this happened.
            if (CultureInfo.CurrentCulture.Name != "ko-KR")    // 아이폰 강제 언어설정 이슈 해결
            {
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("ko-KR");
                AppEvent("CultureInfo");
            }
            #endregion

            // A tel_number that is missing or empty sends the user to PermissionPage. Any stored
            // value opens the shell directly.
            if (string.IsNullOrEmpty(Preferences.Get("tel_number", null)))
                MainPage = new DraviTix.PermissionPage();
            else
                MainPage = AppShell.Instance;
        }

        // 최초 실행
        protected override async void OnStart()
        {
            // The network check comes before App Center and the database setup, so an offline
            // launch ends after the alert and does neither.
            if (!await CheckInternet())
            {
                var exitService = DependencyService.Get<IExitService>();
                exitService.ExitApp();
                return;
            }

            // Analytics and Crashes are started together, so the Crashes.TrackError calls in the
            // PushTo handlers report through this session.
            AppCenter.Start("android={ANDROID_APP_SECRET};" + "ios={IOS_APP_SECRET};",
                   typeof(Analytics), typeof(Crashes));
            // When no tel_number is stored, the user id is set to an empty string.
            AppCenter.SetUserId(Preferences.Get("tel_number", string.Empty));

            // sqlite-net creates each table only if it is absent, so repeating this on every start
            // keeps existing bookmarks and history.
            await SqliteService.DatabaseAsync.CreateTableAsync<MyBookmark>(CreateFlags.None);
            await SqliteService.DatabaseAsync.CreateTableAsync<MyHistory>(CreateFlags.None);
        }
        #region --- OnSleep / OnResume ---
        protected override void OnSleep()
        {
            // MessagingCenter delivers synchronously, so subscribers handle OnSleep while
            // IsOnSleep is still false.
            MessagingCenter.Send(this, "OnSleep", EventArgs.Empty);
            IsOnSleep = true;
        }

        protected override async void OnResume()
        {
            // A resume without network shows the same alert and exits, and the OnResume message is
            // never sent.
            if (!await CheckInternet())
            {
                var exitService = DependencyService.Get<IExitService>();
                exitService.ExitApp();
                return;
            }

            // Subscribers receive OnResume while IsOnSleep is still true, because the flag is
            // cleared afterwards.
            MessagingCenter.Send(this, "OnResume", EventArgs.Empty);
            IsOnSleep = false;
        }
        #endregion

        // 인터넷 연결 확인하기
        private async Task<bool> CheckInternet()
        {
            // Only NetworkAccess.None counts as offline. Local, constrained and unknown access all
            // return true.
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                // The alert is shown on whatever MainPage the constructor chose, and the caller
                // exits once the user closes it.
                await Application.Current.MainPage.DisplayAlert("인터넷 연결 확인", "인터넷 연결 또는 WIFI 상태를 확인하신 후 앱을 다시 실행해주세요.", "확인");
                return false;
            }
            return true;
        }

        #region --- PushTo~ / 알림 처리 ---
        /// <summary>
        /// The values are order sequence numbers. A null or empty array does nothing.
        /// </summary>
        public void PushToPage(string[] values)
        {
            if (values == null)
                return;

            // Navigation is queued on the main thread and held until first loading completes. If
            // that task is faulted or cancelled, the await throws and the error is reported to
            // Crashes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await IsFirstLoadingCompleted.Task;

                    var navigation = Application.Current.MainPage.Navigation;
                    var stack = navigation.NavigationStack;
                    var lastPage = stack.LastOrDefault();
                    // With a single number, an OrderTrack already showing that number is left
                    // alone. An OrderTrack showing a different number is removed before the new
                    // one is pushed, so the two never stack.
                    if (values.Length == 1)
                    {
                        if (lastPage is OrderTrack orderTrackPage)
                        {
                            if (orderTrackPage.SeqNumber == values[0])
                                return;
                            else
                                navigation.RemovePage(lastPage);
                        }
                        await navigation.PushAsync(new OrderTrack(values[0], false));
                    }
                    else if (values.Length > 1)
                    {
                        // With several numbers, an open OrderTrack whose number is among them is
                        // updated in place through SetRunDelayUI. For example, with values
                        // ["A","B"], an open page for "B" is kept, while an open page for "C" is
                        // replaced with OrderTrack("A", true).
                        if (lastPage is OrderTrack multiOrderTrackPage)
                        {
                            if (values.Any(x => x == multiOrderTrackPage.SeqNumber))
                            {
                                multiOrderTrackPage.SetRunDelayUI();
                                return;
                            }
                            else
                                navigation.RemovePage(lastPage);
                        }
                        // Only the first number is passed to the page, and the true flag marks the
                        // multi-order case.
                        await navigation.PushAsync(new OrderTrack(values[0], true));
                    }
                    else
                        return;
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            });
        }
        public void PushToReview()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // The review request waits for first loading to finish, the same as the other
                    // PushTo handlers.
                    await IsFirstLoadingCompleted.Task;
                    await CrossStoreReview.Current.RequestReview(false);
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
                return;
            });
        }
        public void PushToPopup(string content)
        {
            // Null, empty or whitespace-only content shows no popup.
            if (string.IsNullOrWhiteSpace(content))
                return;

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await IsFirstLoadingCompleted.Task;
                    await new PopupAlert("전달사항", content, false, false) { ContentPadding = new Thickness(10, 10, 10, 30) }.Show();
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            });
        }
        #endregion

        #region --- App Center 로깅 ---
        public static void AppEvent(string eventName)
        {
            // Every event carries the stored cust_code, which is "0" when none has been saved.
            var parameters = new Dictionary<string, string>
            {
                { "cust_code", Preferences.Get("cust_code", "0") }
            };
            Analytics.TrackEvent(eventName, parameters);
        }
        #endregion
    }
}
