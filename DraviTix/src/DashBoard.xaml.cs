/*
 * Drives a dashboard page that shows the customer's current delivery order, a network congestion
 * banner and a mileage summary. Each time the page appears, it refreshes the congestion banner at
 * most every ten minutes, waits for the app's basic info, and, when flagged, reloads today's
 * orders through RefreshLatestOrder and corrects the mileage. RefreshLatestOrder is the central
 * routine. It stops the 30-second polling timer, drops its SignalR message subscriptions and picks
 * the newest order whose status is neither "30" nor "90". Depending on that order's state, it
 * shows a fixed label, restarts the timer, or subscribes again to the SignalR messages that should
 * trigger the next refresh. The timer and the "RunStatusChanged", "RunSure" and "PickupDone"
 * handlers all loop back into RefreshLatestOrder, and disappearing stops the timer and removes
 * those subscriptions.
 */
using Common_QuickStd;
using DraviTix.CustomView;
using DraviTix.ETC;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.UI.Views;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashBoard : ContentPage
    {
        /// <summary>
        /// Holds the most recently constructed page, set in the constructor; after ClearInstance,
        /// Instance returns null until another DashBoard is built.
        /// </summary>
        private static DashBoard _instance;
        public static DashBoard Instance { get { return _instance; } }
        public static void ClearInstance() { _instance = null; }

        /// <summary>
        /// Set to null at the start of every refresh and then to the newest order whose status is
        /// neither "30" nor "90", so it stays null when the fetch fails or no such order exists;
        /// the tap handler and the PickupDone handler both read it.
        /// </summary>
        public OrderListData OrderInProgress { get; set; }
        /// <summary>
        /// DashBoard_Appearing clears this after its reload, so later appearances reload only while
        /// App.IsOrderProcessing is true or after other code sets it back to true.
        /// </summary>
        public bool ShouldCheckOrders { get; set; } = true;

        /// <summary>
        /// Today's orders for this customer, reused by DashBoard_Appearing to subtract pending
        /// credit charges from mileage; on the non-member paths it is a deferred Where query over
        /// temp, so each enumeration re-runs the filter.
        /// </summary>
        private IEnumerable<OrderListData> orderTodayList; 

        /// <summary>
        /// Customer code for non-member lookups, found through the destination-phone search; it is
        /// reset to null whenever no active order or no orders remain, so the next refresh searches
        /// again.
        /// </summary>
        public string m_CustCode;
        /// <summary>
        /// Makes SetExpanderVisible run only on the first appearance after basic info is ready.
        /// </summary>
        bool m_IsExpanderChecked = false;
        /// <summary>
        /// Polling period in seconds, turned into 30 × 1000 = 30000 ms for the timer.
        /// </summary>
        readonly double timerInterval = 30;
        /// <summary>
        /// Minimum gap in seconds between congestion fetches: 600 s, ten minutes.
        /// </summary>
        readonly double pdaCountInterval = 600;

        /// <summary>
        /// Its Elapsed handler calls RefreshLatestOrder; the timer is stopped at the start of every
        /// refresh and on disappearing, and restarted only by certain refresh branches.
        /// </summary>
        System.Timers.Timer TimerChkRider;
        /// <summary>
        /// True between Appearing and Disappearing; checked before restarting the timer, so a
        /// refresh that ends after the page is hidden does not resume polling.
        /// </summary>
        bool isAppearing = false;

        /// <summary>
        /// The default value means no fetch has happened yet, which forces a fetch on the first
        /// appearance.
        /// </summary>
        DateTime pdaCountTimeStamp = default;
        /// <summary>
        /// Last congestion weight from the server; shown as a percentage when positive.
        /// </summary>
        double envFeeWeight;

        public DashBoard()
        {
            _instance = this;

            InitializeComponent();

            // On iOS these same handlers are also driven by the app's "OnResume" and "OnSleep"
            // messages, which OnAppearing subscribes.
            this.Appearing += DashBoard_Appearing;
            this.Disappearing += DashBoard_Disappearing;

            TimerChkRider = new System.Timers.Timer();
            // System.Timers.Timer.Interval is in milliseconds, so the seconds value is scaled by
            // 1000.
            TimerChkRider.Interval = timerInterval * 1000;
            TimerChkRider.Elapsed += TimerChkRider_Elapsed;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.iOS)
            {
                // iOS는 appAppearing을 SubScribe하지 않아도 호출되는 이슈가 있어서 뒤늦게 subscribe?해도 App.OnCreate 이런게 호출됌. 따라서 한번만 subscribe되는걸 one-time으로 처리하기 위해 OnAppearing에서 명시적으로 네번 호출되는걸 방지함.
                MessagingCenter.Subscribe<App, EventArgs>(this, "OnResume", DashBoard_Appearing);
                // OnSleep runs DashBoard_Disappearing, so backgrounding the app stops polling and
                // drops the SignalR subscriptions.
                MessagingCenter.Subscribe<App, EventArgs>(this, "OnSleep", DashBoard_Disappearing); // OnSuspend

            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Removing these when the page is hidden stops resume and sleep messages from
                // driving this page while another page is on top.
                MessagingCenter.Unsubscribe<App, EventArgs>(this, "OnResume");
                MessagingCenter.Unsubscribe<App, EventArgs>(this, "OnSleep");
            }
        }

        /// <summary>
        /// Appearance flow: congestion banner, wait for basic info, one-time expander setup, then
        /// an order and mileage reload when ShouldCheckOrders or App.IsOrderProcessing is set.
        /// </summary>
        private async void DashBoard_Appearing(object sender, EventArgs e)
        {
            isAppearing = true;

            // 10분 경과 or null이면 호출, 아니면 패스.
            if (pdaCountTimeStamp == default ||
                    (DateTime.Now - pdaCountTimeStamp).TotalSeconds > pdaCountInterval)
            {
                // 최초 진입시 서버와 연결 오류로 값을 받아올 수 없을 때 퀵네트워크 주황색 배너를 표시하는 오류 해소
                envFeeWeight = await App.RestService.GetEnvFeeWeight();
                // 9999 is tested before the positive branch, so it shows the loading text instead
                // of a percentage; a weight of 0.25 shows "(25%)", and zero or a negative weight
                // shows the smooth message.
                if(envFeeWeight == 9999)
                {
                    lbQuickNetwork.Text = "퀵 네트워크 배차현황 불러오는중";
                }
                else if (envFeeWeight > 0)
                {
                    lbQuickNetwork.Text = $"퀵 네트워크 배차현황이 혼잡({envFeeWeight * 100}%) 입니다.";
                }
                else
                {
                    lbQuickNetwork.Text = $"퀵 네트워크 배차현황이 원활합니다.";
                }

                // Stamped only after a fetch, including one that returned 9999; the next fetch
                // happens on the first appearance more than 600 seconds later.
                pdaCountTimeStamp = DateTime.Now;
            }

            // Everything below depends on App.IsMember, which is reliable only after this task
            // completes.
            await App.IsBasicInfoCompleted.Task;

            if (m_IsExpanderChecked == false)
            {
                SetExpanderVisible(App.IsMember);
                m_IsExpanderChecked = true;
            }

            // The reload runs before the mileage step because the mileage correction reads the
            // orderTodayList that the reload produces.
            if (ShouldCheckOrders || App.IsOrderProcessing) 
            {
                await RefreshLatestOrder();
                ShouldCheckOrders = false;
                if (App.IsMember && (AppShell.Instance.VM.IsMileageEnabled))
                {
                    var TrueMileage = await App.RestService.GetSynetecMileage();
                    if (orderTodayList != null)
                    {
                        // Sums 기사요금 over distinct orders (by OrderListComparer) that are not
                        // status "30", are paid 신용 and have 형태 "M"; for example, a server mileage
                        // of 5000 and two such orders of 1200 and 800 give 5000 − 2000 = 3000.
                        var SubMileage = (int)orderTodayList.Distinct(new OrderListComparer()).Where(o => o.상태 != "30" && o.요금구분 == "신용" && o.형태 == "M").Sum(x => x.기사요금);

                        if (SubMileage > 0)
                            TrueMileage -= SubMileage;
                    }

                    // If orderTodayList is null, the server value is shown unchanged.
                    AppShell.Instance.VM.Mileage = TrueMileage;
                }
            }
        }

        /// <summary>
        /// Drops the three SignalR subscriptions so pushes no longer refresh a hidden page; only
        /// the next RefreshLatestOrder subscribes again.
        /// </summary>
        private void DashBoard_Disappearing(object sender, EventArgs e)
        {
            isAppearing = false;
            if (TimerChkRider.Enabled)
                TimerChkRider.Stop();

            MessagingCenter.Unsubscribe<SignalRService, MyCommon_OrderStatus>(this, "RunSure");
            MessagingCenter.Unsubscribe<SignalRService, MyCommon_RunStatus>(this, "PickupDone");
            MessagingCenter.Unsubscribe<SignalRService, MyCommon_OrderStatus>(this, "RunStatusChanged");
        }

        /// <summary>
        /// Runs on a thread-pool thread; RefreshLatestOrder posts its UI changes through
        /// BeginInvokeOnMainThread.
        /// </summary>
        private async void TimerChkRider_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            await RefreshLatestOrder();
        }

        /// <summary>
        /// Subscribed for both "RunStatusChanged" and "RunSure"; the refresh it runs removes these
        /// subscriptions first and subscribes again as the new state requires.
        /// </summary>
        async void SignalService_RefreshLatestOrder(object sender, MyCommon_OrderStatus args)
        {
            // 상태값이 변경될 수 있으니까(3번으로 아직 갱신되지 않은 서버에서는 서버에서 원하는 동작대로 동작하지 않을 수 있음) 2.5초 지연 갱신하게 수정.
            await Task.Delay(2500);
            await RefreshLatestOrder();
        }

        async void SignalService_OnOrderPickupDone(object sender, MyCommon_RunStatus args)
        {
            // OrderInProgress is set to null at the start of each refresh, so a PickupDone push
            // that arrives during a refresh finds it null and leaves the update to that refresh.
            var order = OrderInProgress;
            if (order == null || args.m_nSeqNo != order.SEQNO) // 진행중인 오더 seqno와 픽업완료된 seqno가 다르면 리턴.
                return;

            // Runs only when the pushed sequence number matches the order on screen, so pickups of
            // other orders are ignored.
            await RefreshLatestOrder();
        }

        /// <summary>
        /// Stops polling, clears subscriptions, fetches today's orders, picks the active order,
        /// then sets the UI, timer and subscriptions to fit that order's state; every path ends
        /// with the timer either stopped or restarted by a branch below.
        /// </summary>
        public async Task RefreshLatestOrder()
        {
            // 오더검색 > 조회 > 다시 되돌아오면 불필요한 통신이 발생하니까 여기서부터 TimerChkRider.Start() 까지 수정은 하지 마세요.
            if (TimerChkRider.Enabled)
                TimerChkRider.Stop();

            // Each branch below subscribes afresh only to the messages that fit the order's state,
            // so clearing all three first leaves no subscription from the previous state.
            MessagingCenter.Unsubscribe<SignalRService, MyCommon_OrderStatus>(this, "RunSure");
            MessagingCenter.Unsubscribe<SignalRService, MyCommon_RunStatus>(this, "PickupDone");
            MessagingCenter.Unsubscribe<SignalRService, MyCommon_OrderStatus>(this, "RunStatusChanged");

            // Hides the state row and shows the spinner; AnimationCurPosition hides the spinner
            // again one second after a branch posts its text.
            Device.BeginInvokeOnMainThread(() => {
                slCurState.IsVisible = false;
                slCurState.Opacity = 0;
                lbCurRiderPos.Opacity = 0;
                aiState.IsVisible = true;
            });

            // Cleared before the fetch, so the PickupDone handler and the tap handler see null
            // while the refresh is in progress.
            OrderInProgress = null;

            IEnumerable<OrderListData> temp;

            // Non-members have no stored customer code, so orders are matched to this device by
            // the phone number in the view model.
            if (!App.IsMember)
            {
                string mobile = AppShell.Instance.VM.TelNumber;

                // Once a customer code is known, matching is on the destination phone (도착지전화).
                if (m_CustCode != null)
                {
                    temp = await App.RestService.GetCustOrderToday(m_CustCode);
                    orderTodayList = temp?.Where(x => x.도착지전화 == mobile);
                }
                else
                {
                    // With no known code, the fixed code is queried and matched on TELNO; only if
                    // nothing matches is the destination-phone search below tried.
                    temp = await App.RestService.GetCustOrderToday("92806900");
                    orderTodayList = temp?.Where(x => x.TELNO == mobile);

                    // 출발지 고객사 오더가 존재하지 않을 때, 도착지 고객사에서 조회되었는지 확인
                    if (orderTodayList is null || !orderTodayList.Any())
                    {
                        // Searches the status list for an order whose destination phone is this
                        // number.
                        var ordersApi = (await App.RestService.GetOrderTodayStatusSome())?.Where(x => x.DESTTELNO == mobile);
                        if (ordersApi != null && ordersApi.Any())
                        {
                            // Keeps the first match's CCODE, so later refreshes take the branch at
                            // the top and match on 도착지전화 directly.
                            m_CustCode = ordersApi.First().CCODE.ToString();

                            temp = await App.RestService.GetCustOrderToday(m_CustCode);
                            orderTodayList = temp?.Where(x => x.도착지전화 == mobile);

                            App.AppEvent("도착지 고객오더");
                        }
                    }
                }
            }
            else
            {
                // Members use the stored cust_code with no phone filter.
                temp = await App.RestService.GetCustOrderToday(Preferences.Get("cust_code", null));
                orderTodayList = temp;
            }

            if (orderTodayList != null && orderTodayList.Any())
            {
                // Excludes status "30" and "90" and takes the latest 접수시간; for example, orders in
                // status "30" and "12" give the "12" one, and two active orders give the
                // later-received one.
                OrderInProgress = orderTodayList
                                .Where(x => x.상태 != "30" && x.상태 != "90")
                                .OrderByDescending(x => x.접수시간)
                                .FirstOrDefault();

                if (OrderInProgress != null)
                {
                    string startSingleDong = OrderInProgress.출발동.ToSingleDong();
                    string destSingleDong = OrderInProgress.도착동.ToSingleDong();

                    // 화물오더는 전용 푸시서버를 거치지 않기 때문에 csharp 서버 소켓에 직접 붙으면 모니터링 되지 않음.
                    if (OrderInProgress.차량 == "3" && OrderInProgress.KINDETC != "1t" && OrderInProgress.KINDETC != "1.4t")
                    {
                        // These truck orders (차량 "3" other than 1t and 1.4t) get a fixed label
                        // with zero progress, and the method returns without restarting the timer
                        // or subscribing to any message.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            AnimationCurState("화물오더");
                            AnimationCurPosition(startSingleDong + " → " + destSingleDong);
                            AnimationViewVisibility(btUpDown, false, true);
                            SetUIRunStatusRate(startSingleDong, destSingleDong, 0);
                        });
                        return;
                    }

                    // If SignalR does not connect, the label comes from the order record alone:
                    // status "12" with 픽업 null reads as picking up, otherwise delivering, and any
                    // other status reads as dispatching; polling is then restarted.
                    if (await App.SignalRService.ConnectAndStandByAsync() == false)
                    {
                        // 상시 연결이 정상적이지 않을 때, 오더트랙에서 SignalR 데이터 조회되지 않아서 작동하지 않음
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            string state;

                            if (OrderInProgress.상태 == "12")
                            {
                                state = OrderInProgress.픽업 == null ? "현재 픽업중" : "현재 배송중";
                            }
                            else
                            {
                                state = "현재 배차중"; // 접수-12 상태일 때 MyCommon_RunStatu.m_sTraceMode이 nullable이라 이건 따로 지금상태 뿌려줌.
                            }

                            AnimationCurState(state);
                            AnimationCurPosition(startSingleDong + " → " + destSingleDong);
                            AnimationViewVisibility(btUpDown, true, true); // 주문 진행중일 때 타이머로 돌면 접힘상태로 들어오는 이슈가 있어 펼침으로 고정
                            SetUIRunStatusRate(startSingleDong, destSingleDong, 0);
                        });

                        if (isAppearing)
                            TimerChkRider.Start();

                        return;
                    }

                    // Subscribed whenever SignalR is connected and the order is not a truck order,
                    // so any server status change triggers a refresh after the delay in the
                    // handler.
                    MessagingCenter.Subscribe<SignalRService, MyCommon_OrderStatus>(this, "RunStatusChanged", SignalService_RefreshLatestOrder);

                    // 오더 상태가 배차중일 떄 GetRunStatus 호출 시 실패하면 초기 상태로 내리는 것 밖에 할 게 없었음. 따라서 서버 코드 수정함.
                    // 12(배차중)이면서 라스트 마일만 있는 라이더일 경우, 상태값 12인 오더이나 접수완료 상태가 표시되지 않는 케이스
                    // 파일럿 오더에서 m_bHasEnd 쿼리 조건이 충족해서 수거지 없이 도착지만 있는 오더 발생
                    if (OrderInProgress.상태 == "12")
                    {
                        // Asks SignalR for live tracking of the order by its sequence number.
                        var status = await App.SignalRService.GetRunStatus(OrderInProgress.SEQNO.ToString());

                        // Without tracking data, GetStatusByOrderTime estimates the state from the
                        // order's time; only 픽업중 or 배송중 are shown directly, and any other result
                        // is treated as still dispatching and waits for "RunSure".
                        if (status == null || status.m_objArr == null)
                        {
                            var timeStatus = OrderInProgress.GetStatusByOrderTime();
                            if (timeStatus == "픽업중" || timeStatus == "배송중")
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    AnimationCurState(timeStatus);
                                    AnimationCurPosition(startSingleDong + " → " + destSingleDong);
                                    AnimationViewVisibility(btUpDown, true, true);
                                    SetUIRunStatusRate(startSingleDong, destSingleDong, 0);
                                });
                            }
                            else
                            {
                                MessagingCenter.Subscribe<SignalRService, MyCommon_OrderStatus>(this, "RunSure", SignalService_RefreshLatestOrder);

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    AnimationViewVisibility(btUpDown, false); // 접수완료상태일때는 화살표 안나오도록 고정
                                    AnimationCurState("현재 배차중");
                                    AnimationCurPosition(startSingleDong + " → " + destSingleDong);
                                    slProgress.IsVisible = false;
                                });
                            }
                        }
                        else
                        {
                            // Only the first element of m_objArr is used.
                            MyCommon_RunStatus runStatus = MyCommon_RunStatus.FromObject(status.m_objArr[0]);

                            // 아직 건물명까지만 받아와서 오더트래킹에서 한번 더 돌림. 2개정도만 상태가 바뀌기 때문에 궂이 콜백 설정해서 돌리지 않음.
                            if (runStatus.m_sTraceMode == "TOPICKUP" || runStatus.m_sTraceMode == "TOFINISH")
                            {
                                // m_bPickupGuess false is shown as still heading to pickup, and a
                                // "PickupDone" push for this order triggers the next refresh.
                                if (runStatus.m_bPickupGuess == false)
                                {
                                    MessagingCenter.Subscribe<SignalRService, MyCommon_RunStatus>(this, "PickupDone", SignalService_OnOrderPickupDone);

                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        AnimationCurState("현재 픽업중");
                                        AnimationCurPosition(startSingleDong + " → " + destSingleDong);
                                        AnimationViewVisibility(btUpDown, true, true);

                                        // Driver coordinates of 0 or a missing predicted time pass
                                        // rate 0, which SetUIRunStatusRate shows as the no-info
                                        // label.
                                        if (runStatus.m_nDriverLatCur == 0 || runStatus.m_nDriverLonCur == 0 || string.IsNullOrEmpty(runStatus.m_sTimePredictPickup))
                                        {
                                            SetUIRunStatusRate("기사님", startSingleDong, 0);
                                        }
                                        else
                                            SetUIRunStatusRate("기사님", startSingleDong, runStatus.m_dPickupRemainRate);
                                    });
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        AnimationCurState("현재 배송중");
                                        AnimationCurPosition(startSingleDong + " → " + destSingleDong);
                                        AnimationViewVisibility(btUpDown, true, true);

                                        if (runStatus.m_nDriverLatCur == 0 || runStatus.m_nDriverLonCur == 0 || string.IsNullOrEmpty(runStatus.m_sTimePredictFinish))
                                        {
                                            SetUIRunStatusRate(startSingleDong, destSingleDong, 0);
                                        }
                                        else
                                            SetUIRunStatusRate(startSingleDong, destSingleDong, runStatus.m_dFinishRemainRate);
                                    });
                                }
                            }

                            // Polling restarts only on this tracked path; when the trace mode is
                            // neither TOPICKUP nor TOFINISH, no label is posted and the timer's
                            // next refresh tries again.
                            if (isAppearing)
                                TimerChkRider.Start();
                        }
                    }
                    else // 접수완료(서버 TodayStatus=20)면 추적 필요없이 기사님 배차전 이라는 상태 설정. 대략 상태없음이 몇초 표시되지만 곧 표시될 내용
                    {
                        // Orders not in status "12" wait for a "RunSure" push instead of polling.
                        MessagingCenter.Subscribe<SignalRService, MyCommon_OrderStatus>(this, "RunSure", SignalService_RefreshLatestOrder);

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            AnimationViewVisibility(btUpDown, false, false);
                            AnimationCurState("현재 배차중");
                            AnimationCurPosition(startSingleDong + " → " + destSingleDong);
                            slProgress.IsVisible = false;
                        });
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        AnimationViewVisibility(btUpDown, false, false);
                        AnimationCurState(string.Empty);
                        AnimationCurPosition("현재 배송중인 오더가 없습니다.");
                        slProgress.IsVisible = false;
                    });

                    // With no active order, the code is cleared, SignalR is closed and
                    // App.IsOrderProcessing is reset, so later appearances reload only when
                    // ShouldCheckOrders is set.
                    m_CustCode = null;
                    App.SignalRService.CheckAndCloseIfConnected();
                    App.IsOrderProcessing = false;
                }
            }
            else
            {
                // A null or empty list means either a network error or no orders; after a network
                // error, m_CustCode, the connection and App.IsOrderProcessing are kept so a later
                // refresh can retry.
                if (App.RestService.eResultCode == EResultCode.NETWORK_ERROR)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        AnimationViewVisibility(btUpDown, false, false);
                        AnimationCurState(string.Empty);
                        AnimationCurPosition("배송현황을 불러올 수 없습니다.");
                        slProgress.IsVisible = false;
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        AnimationViewVisibility(btUpDown, false, false);
                        AnimationCurState(string.Empty);
                        AnimationCurPosition("오늘 주문하신 오더가 없습니다.");
                        slProgress.IsVisible = false;
                    });

                    m_CustCode = null;
                    App.SignalRService.CheckAndCloseIfConnected();
                    App.IsOrderProcessing = false;
                }
            }
        }

        /// <summary>
        /// async void, so callers do not wait; empty content leaves the state row hidden, as it was
        /// at the start of the refresh, and other text appears after one second and fades in.
        /// </summary>
        async private void AnimationCurState(string content)
        {
            if (!string.IsNullOrEmpty(content))
            {
                await Task.Delay(1000);

                lbCurState.Text = content;
                slCurState.IsVisible = true;
                await slCurState.FadeTo(1);
            }
        }

        /// <summary>
        /// Waits one second, like the state label, then swaps the spinner for the text.
        /// </summary>
        private async void AnimationCurPosition(string content)
        {
            await Task.Delay(1000);

            aiState.IsVisible = false;
            lbCurRiderPos.Text = content;
            await lbCurRiderPos.FadeTo(1);
        }

        /// <summary>
        /// Showing sets IsVisible before fading in; hiding fades out before clearing IsVisible, so
        /// the fade is seen in both directions.
        /// </summary>
        private async void AnimationViewVisibility(View view, bool isVisible, bool isDelay = false)
        {
            if (isDelay)
                await Task.Delay(1000);

            if (isVisible)
            {
                view.IsVisible = true;
                await view.FadeTo(1);
            }
            else
            {
                await view.FadeTo(0);
                view.IsVisible = false;
            }
        }

        /// <summary>
        /// Rate 0 hides the bar, marker and place names and shows the no-info label instead.
        /// </summary>
        private void SetUIRunStatusRate(string startDong, string destDong, double rate)
        {
            if (rate == 0)
            {
                bvProgress.IsVisible = false;
                imgPosition.IsVisible = false;
                slStartDestDong.IsVisible = false;
                lbNoInfo.IsVisible = true;
                return;
            }

            // The bar width scales from a fixed 350: a rate of 0.4 gives 350 × 0.6 = 210, and a
            // rate of 1 gives 0.
            bvProgress.WidthRequest = 350 * (1 - rate);

            bvProgress.IsVisible = true;
            imgPosition.IsVisible = true;
            slStartDestDong.IsVisible = true;
            lbNoInfo.IsVisible = false;

            lbStartTitle.Text = startDong;
            lbDestTitle.Text = destDong;
        }

        /// <summary>
        /// 과거 마일리지 로직이 활용되던 위치 - 여기 다시 원복
        /// </summary>
        /// <param name="isMileageEnabled"></param>
        public void SetExpanderVisible(bool isMileageEnabled)
        {
            // Collapses the expander and hides the mileage panel at opacity 0, so
            // MileageExpander_Tapped can fade it in later; non-members see the login row instead.
            mileageExp.IsExpanded = false;
            slLogin.IsVisible = !isMileageEnabled;
            slLatestMileage.IsVisible = isMileageEnabled;
            slLatestMileage.Opacity = 0;
        }

        private void FlyoutButton_Clicked(object sender, EventArgs e)
        {
            Shell.Current.FlyoutIsPresented = true;
        }

        /// <summary>
        /// Truck orders open a notice popup with a cancel option; all other orders open the
        /// tracking page.
        /// </summary>
        private async void OrderBrief_Tapped(object sender, EventArgs e)
        {
            if (OrderInProgress == null)
                return;

            if (OrderInProgress.차량 == "3" && OrderInProgress.KINDETC != "1t" && OrderInProgress.KINDETC != "1.4t")
            {
                PopupAlertHtml popupAlert = new PopupAlertHtml("notice_truck", true, "오더취소");
                if (await popupAlert.Show())
                {
                    if (await DisplayAlert("화물오더취소", "접수하신 화물오더를 취소할까요?", "예", "아니요"))
                    {
                        // The refresh below runs whether or not the cancel succeeded, so the
                        // dashboard shows the server's current state.
                        if (await App.SignalRService.Order_Req_ToCancel(OrderInProgress.SEQNO.ToString()))
                            Common.Toast("접수하신 화물오더가 취소되었습니다.", EToastDuration.SHORT);
                        else
                            Common.Toast("접수하신 화물오더 취소가 실패하였습니다.", EToastDuration.SHORT);

                        await RefreshLatestOrder();
                    }
                }
                return;
            }

            (sender as View).IsEnabled = false;
            // The sender is disabled around the push, so a second tap cannot open another tracking
            // page.
            await Navigation.PushAsync(new OrderTrack(OrderInProgress.SEQNO.ToString(), false));
            (sender as View).IsEnabled = true;
        }

        private void UpDownButton_Clicked(object sender, EventArgs e)
        {
            // Toggles the progress panel that the refresh branches hide.
            slProgress.IsVisible = !slProgress.IsVisible;
        }

        /// <summary>
        /// Non-members return at once; expanding fetches the last week's settlements, and
        /// collapsing only fades the panel out.
        /// </summary>
        private async void MileageExpander_Tapped(object sender, EventArgs e)
        {
            if (!App.IsMember)
                return;

            if (mileageExp.IsExpanded)
            {
                // The range runs from seven days ago to today in yyyyMMdd form, with both ends
                // built from DateTime.Now.
                var temp = await App.RestService.GetCustCalc(Preferences.Get("cust_code", null), DateTime.Now.AddDays(-7).ToString("yyyyMMdd"), DateTime.Now.ToString("yyyyMMdd"));
                // Zero fares are skipped, and the newest remaining 주문일시 is shown.
                var calc = temp?.Where(x => x.요금 != 0).OrderByDescending(x => x.주문일시).FirstOrDefault();

                if (calc != null)
                {
                    // + 아이콘 클릭시 가장 최근 내역을 표시하도록 수정.
                    // 파일럿에서 미발생하는 현상. 이력이 있는 특정 고객사에서 미세하게 아주 이따금 한번씩 요금이 0으로 내려옴...?
                    lbLatestTitle.Text = string.Format("{0:M'/'d}    {1} → {2}", calc.주문일시, calc.출발동.ToSingleDong(), calc.도착동.ToSingleDong());
                    // Mileage comes from CalcTruckVanMileage on the vehicle code and fare; the n0
                    // format adds group separators, so 1500 shows as "1,500원 적립".
                    lbLatestMileage.Text = string.Format("{0:n0}원 적립", calc.차량코드.CalcTruckVanMileage(calc.요금));
                }
                else
                {
                    // A null result after a network error shows an error text; otherwise it means
                    // there are no entries in the range.
                    if (App.RestService.eResultCode == EResultCode.NETWORK_ERROR)
                    {
                        lbLatestTitle.Text = "일시적인 오류로 인해 데이터를 불러오지 못했습니다.";
                        lbLatestMileage.Text = string.Empty;
                    }
                    else
                    {
                        lbLatestTitle.Text = "최근 일주일간 적립내역이 없습니다.";
                        lbLatestMileage.Text = string.Empty;
                    }
                }
                await slLatestMileage.FadeTo(1);
            }
            else
            {
                await slLatestMileage.FadeTo(0);
            }
        }

        private void ButtonLogin_Clicked(object sender, EventArgs e)
        {
            // Sends "UserLogin" with the button as sender; whatever subscribes to that message
            // handles the login.
            MessagingCenter.Send(sender, "UserLogin");
        }

        private async void MileagePage_Clicked(object sender, EventArgs e)
        {
            // Passes the sender and the push task to Common.PreventDoubleTapAsync.
            await Common.PreventDoubleTapAsync(sender, Navigation.PushAsync(new MileagePage()));
        }
    }
}
