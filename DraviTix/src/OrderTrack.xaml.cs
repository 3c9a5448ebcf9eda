/*
 * Loads one order by its sequence number and drives the tracking page from it: it checks whether
 * the viewer is the sender or the receiver, places the start and destination pins, works out the
 * current and re-request fees, and maps the server's status code to a status UI. The constructor
 * that takes a number hooks the page's Appearing and Disappearing events. OnAppearing also routes
 * the App's resume and sleep messages to the same two handlers, so backgrounding the app pauses
 * work the same way leaving the page does. State such as OrderInfo, MyOrderGroup, the timer and
 * the cancellation sources is shared by these handlers across repeated appearances. The
 * constructor without arguments skips loading and instead shows fixed sample addresses and fees,
 * with a row of buttons that switch the status UI directly.
 */
using Common_QuickStd;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using DraviTix.Model;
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

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderTrack : ContentPage
    {
        /// <summary>
        /// Stays null when the page comes from the constructor without arguments, and
        /// OrderTrack_Appearing then returns at once. CheckRealOrder can replace it with another
        /// order of the same group before the page reloads.
        /// </summary>
        public string SeqNumber { get; private set; } = null;
        private OrderInfoData OrderInfo = null;
        /// <summary>
        /// Filled at most once by GetMyGroupInfo. While it is null, CheckRealOrder finds nothing
        /// and returns null.
        /// </summary>
        private List<int> MyOrderGroup = null;
        private SlideFeeView slide = null;

        /// <summary>
        /// m_CurRunFee and m_NewRunFee leave out 탁송료, which is kept separately in m_NewConnFee.
        /// </summary>
        private int m_CurRunFee = 0;
        private int m_NewRunFee = 0;
        private int m_NewConnFee = 0;

        private System.Threading.CancellationTokenSource cts_Alloc = null;
        private const int INTERVAL_ALLOCATION_STATUS = 3000;

        /// <summary>
        /// Shared with ChangeStatusUI. OrderTrack_Disappearing cancels the token and sets both
        /// fields to null, so the next ChangeStatusUI has no completion source left to wait on.
        /// </summary>
        private System.Threading.CancellationTokenSource cts_Status = null;
        private System.Threading.Tasks.TaskCompletionSource<bool> tcs_Status = null;

        /// <summary>
        /// Each stream is opened once in the constructor from an embedded resource and reused.
        /// Before each pin is built from a stream, the stream is rewound.
        /// </summary>
        private System.IO.Stream startStream = null;
        private System.IO.Stream destStream = null;
        private System.IO.Stream riderStream = null;

        /// <summary>
        /// 30 * 1000 gives 30000, which System.Timers.Timer reads as milliseconds, so the rider
        /// check runs every 30 seconds.
        /// </summary>
        private const double INTERVAL_RUN_STATUS = 30 * 1000;
        /// <summary>
        /// Cleared after the first map setup. Pins, addresses and the camera are then set only once
        /// for each page instance, even across resumes.
        /// </summary>
        private bool canReloadPositionInfo = true;
        /// <summary>
        /// Set false by OrderTrack_Disappearing. The group-order path checks it after its await so
        /// the rider timer does not start on a page that has already gone away.
        /// </summary>
        private bool isAppearing = false;
        private bool isRunSureDone = false;
        private bool isPickupDone = false;
        private bool isFinished = false;
        private bool isOrderCanceled = false;
        /// <summary>
        /// -1 means no delay interval is known yet. It is replaced only by a result of 0 or more.
        /// </summary>
        private int m_RunDelayInterval = -1;
        private bool m_IsRunDelayed = false;
        private bool m_IsDestCust = false;
        private bool canDivFee = false;

        private System.Timers.Timer TimerChkRider;
        private MyCommon_AllocStatus allocStatus;
        private MyCommon_RunStatus runStatus;

        /// <summary>
        /// Builds a page with fixed sample data and no Appearing or Disappearing handlers.
        /// SeqNumber therefore stays null, and nothing here is loaded from the server.
        /// </summary>
        public OrderTrack()
        {
            InitializeComponent();

            OrderInfo = new OrderInfoData
            {
                전체금액 = 15000,
                도착사인여부 = "N",
            };

            // The current fee is 전체금액 minus 탁송료. The re-request fee adds the step from
            // GetRunDelayFeeUnit, so with 15,000 and a step of 2,000 the new fee is 17,000.
            m_CurRunFee = (int)(OrderInfo.전체금액 - OrderInfo.탁송료);
            int newDiff = CarType.GetRunDelayFeeUnit(OrderInfo.차량종류.CodeToECarType(), m_CurRunFee);
            m_NewRunFee = m_CurRunFee + newDiff;
            m_NewConnFee = (int)OrderInfo.탁송료;

            var stackTest = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End,
                Children =
                {
                    new Button { Text = "배차중", StyleId = "1", WidthRequest = 55 },
                    new Button { Text = "배차지연", StyleId = "2", WidthRequest = 55 },
                    new Button { Text = "배차완료", StyleId = "3", WidthRequest = 55 },
                    new Button { Text = "픽업중", StyleId = "4", WidthRequest = 55 },
                    new Button { Text = "픽업완료", StyleId = "5", WidthRequest = 55 },
                    new Button { Text = "배송중", StyleId = "6", WidthRequest = 55 },
                    new Button { Text = "배송완료", StyleId = "7", WidthRequest = 55 },
                }
            };
            // Every child of the row is a Button. Each is wired to Button_Clicked, which reads the
            // StyleId set above.
            foreach (var child in stackTest.Children)
            {
                (child as Button).Clicked += Button_Clicked;
            }
            gdMapArea.Children.Add(stackTest);

            lbStartAddress.Text = "경기도 성남시 분당구 야탑동 343-2";
            lbDestAddress.Text = "서울시 강남구 대치동 960";
            lbCurFee.Text = $"{m_CurRunFee:n0}원으로 배차중";
            lbNewFee.Text = $"{m_NewRunFee:n0}원으로 재요청";
            lbDiffFee.Text = $"현재요금 +{newDiff:n0}원";
            // cts_Status is still null here, so this first status change starts without waiting on
            // an earlier one.
            ChangeStatusUI(EOrderStatus.RunDelay);
            // This timer has no interval or handler and is never started. It exists because
            // OrderTrack_Disappearing reads TimerChkRider.Enabled without a null check when the
            // App sends its sleep message.
            TimerChkRider = new System.Timers.Timer();
        }

        /// <summary>
        /// Maps StyleId "1" to "7" onto the seven status screens. Statuses "2", "3", "5" and "7"
        /// also vibrate, and any other StyleId does nothing.
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        {
            Button button = sender as Button;
            switch (button.StyleId)
            {
                case "1": ChangeStatusUI(EOrderStatus.Finding); break;
                case "2":
                    {
                        ChangeStatusUI(EOrderStatus.RunDelay);
                        Common.Vibrate();
                    }
                    break;
                case "3":
                    {
                        ChangeStatusUI(EOrderStatus.RunSure);
                        Common.Vibrate();
                    }
                    break;
                case "4": ChangeStatusUI(EOrderStatus.Pickuping); break;
                case "5":
                    {
                        ChangeStatusUI(EOrderStatus.PickupDone);
                        Common.Vibrate();
                    }
                    break;
                case "6": ChangeStatusUI(EOrderStatus.Running); break;
                case "7":
                    {
                        ChangeStatusUI(EOrderStatus.Finished);
                        Common.Vibrate();
                    }
                    break;
            }
        }

        public OrderTrack(string seqNumber, bool isRunDelayed = false)
        {
            InitializeComponent();
            Appearing += OrderTrack_Appearing;
            Disappearing += OrderTrack_Disappearing;

            SeqNumber = seqNumber;
            m_IsRunDelayed = isRunDelayed;
            // Gives the map a starting camera before any order is loaded. OrderTrack_Appearing
            // moves the camera to the start position once the order has arrived.
            myMap.InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(new Position(37.566675, 126.978422), 17);
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            startStream = assembly.GetManifestResourceStream("DraviTix.Resources.start_pin.png");
            destStream = assembly.GetManifestResourceStream("DraviTix.Resources.dest_pin.png");
            riderStream = assembly.GetManifestResourceStream("DraviTix.Resources.rider_pin.png");

            TimerChkRider = new System.Timers.Timer();
            TimerChkRider.Interval = INTERVAL_RUN_STATUS;
            TimerChkRider.Elapsed += TimerChkRider_Elapsed;

            // Keeps aniIndicator 5 * SizeRatio to the right of the fee label's right edge. It is
            // recomputed on every size change because the fee text, and so the label width,
            // changes.
            lbCurFee.SizeChanged += (s, e) =>
            {
                aniIndicator.Margin = new Thickness(lbCurFee.X + lbCurFee.Width + 5 * App.SizeRatio, 0, 0, 0);
            };

            if (App.IsMember && AppShell.Instance.VM.IsMileageVisible)
            {
                lbMileage.IsVisible = true;
            }
            // Split payment is allowed only when Etc1 contains "분할". OrderTrack_Appearing turns it
            // off again for an order whose 메모 begins with "[분할]".
            if (AppShell.Instance.VM.Etc1 != null && AppShell.Instance.VM.Etc1.Contains("분할"))
            {
                canDivFee = true;
            }
        }

        /// <summary>
        /// OrderTrack_Appearing and OrderTrack_Disappearing fit the (App, EventArgs) callback, so
        /// an app resume or sleep replays the page's own appear and disappear logic. The
        /// subscriptions are removed in OnDisappearing.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Subscribe<App, EventArgs>(this, "OnResume", OrderTrack_Appearing);
            MessagingCenter.Subscribe<App, EventArgs>(this, "OnSleep", OrderTrack_Disappearing);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<App, EventArgs>(this, "OnResume");
            MessagingCenter.Unsubscribe<App, EventArgs>(this, "OnSleep");
        }

        /// <summary>
        /// Runs on every appearance and resume. It loads the order, settles who is viewing it and
        /// shows the status UI. When the viewer's order turns out to be a different one of the
        /// group, it sets SeqNumber and calls itself again without awaiting that call.
        /// </summary>
        public async void OrderTrack_Appearing(object sender, EventArgs e)
        {
            // Set before the early return, so the flag matches the page even when nothing is
            // loaded.
            isAppearing = true;
            if (SeqNumber == null || isFinished || isOrderCanceled)
                return;

            // The spinner is shown only if loading takes longer than 500 ms. Every exit below
            // hides it again through this token source.
            var cts_Indicator = new System.Threading.CancellationTokenSource();
            SetLazyIndicator(true, cts_Indicator);
            OrderInfo = await App.RestService.GetOrderInfo(SeqNumber, true);

            //오더정보를 받아오지 못했을 경우 실행
            if (OrderInfo == null || OrderInfo.오더번호 == 0)
            {
                SetLazyIndicator(false, cts_Indicator);
                // When the page is not yet on the navigation stack, it waits a second before
                // popping, so PopAsync has the page to remove.
                if (!Navigation.NavigationStack.Contains(this))
                    await Task.Delay(1000);
                await Navigation.PopAsync();
                Common.Toast("오더상세 정보를 받아올 수 없습니다. 잠시후 다시 확인바랍니다.", EToastDuration.SHORT);
                return;
            }

            if (!App.IsMember)
            {
                //비회원 오더가 본인 전화번호가 아닌 경우 보내는이 or 받는분 화면 출력함
                if (OrderInfo.전화번호 != AppShell.Instance.VM.TelNumber)
                {
                    //받는분인 경우 정보만 보는 모드
                    if (OrderInfo.도착지전화번호 == AppShell.Instance.VM.TelNumber)
                    {
                        // The receiver of a non-member order only views it. Cancel and edit are
                        // hidden, and loading goes on as normal.
                        m_IsDestCust = true;
                        btOrderCancel.IsVisible = false;
                        btOrderEdit.IsVisible = false;
                    }
                    else
                    {
                        //서버에서 오더 상태를 확인
                        string foundSeqNumber = await CheckRealOrder();
                        if (foundSeqNumber != null)
                        {
                            SetLazyIndicator(false, cts_Indicator);
                            SeqNumber = foundSeqNumber;
                            OrderTrack_Appearing(null, null);
                        }
                        else
                        {
                            SetLazyIndicator(false, cts_Indicator);
                            await Navigation.PopAsync();
                            Common.Toast("일시적으로 오더상태를 확인할 수 없습니다. 잠시후에 다시 확인바랍니다.", EToastDuration.SHORT);
                        }
                        return;
                    }
                }
            }
            else
            {
                bool isReceiver = false;
                // With a comp_code of "0" the whole 고객명 is compared. Otherwise only the first two
                // characters are compared, so "AB지점" and "AB본사" count as the same customer and the
                // viewer is not treated as the receiver.
                if (Preferences.Get("comp_code", "0") == "0")
                {
                    if (OrderInfo.고객명 != Preferences.Get("cust_name", null))
                    { 
                        isReceiver = true;
                    }
                }
                else if (OrderInfo.고객명.Substring(0, 2) != Preferences.Get("cust_name", null).Substring(0, 2))
                {
                    isReceiver = true;
                }

                if (isReceiver)
                {
                    //서버에서 오더 상태를 확인
                    string foundSeqNumber = await CheckRealOrder();
                    if (foundSeqNumber != null)
                    {
                        SetLazyIndicator(false, cts_Indicator);
                        SeqNumber = foundSeqNumber;
                        OrderTrack_Appearing(null, null);
                    }
                    else
                    {
                        SetLazyIndicator(false, cts_Indicator);
                        await Navigation.PopAsync();
                        Common.Toast("일시적으로 오더상태를 확인할 수 없습니다. 잠시후에 다시 확인바랍니다.", EToastDuration.SHORT);
                    }
                    return;
                }
            }

            //지도 표시
            if (canReloadPositionInfo)
            {
                canReloadPositionInfo = false;
                // The stored coordinates are divided by 360000 to give the degree values that
                // Position takes.
                Position startPosition = new Position(OrderInfo.출발지LAT / 360000, OrderInfo.출발지LON / 360000);
                Position destPosition = new Position(OrderInfo.도착지LAT / 360000, OrderInfo.도착지LON / 360000);
                // Removes the earlier pin with each label, if there is one, so a reload cannot
                // leave two start or two destination pins.
                myMap.Pins.Remove(myMap.Pins.Where(p => p.Label == "출발지").FirstOrDefault());
                myMap.Pins.Remove(myMap.Pins.Where(p => p.Label == "도착지").FirstOrDefault());
                // The streams are rewound because building a pin icon reads its stream. A stream
                // left at its end would give no image on the next use.
                startStream.Position = destStream.Position = 0;
                myMap.Pins.Add(new Pin { Label = "출발지", Position = startPosition, Icon = BitmapDescriptorFactory.FromStream(startStream, null) });
                myMap.Pins.Add(new Pin { Label = "도착지", Position = destPosition, Icon = BitmapDescriptorFactory.FromStream(destStream, null) });

                lbStartAddress.Text = OrderInfo.출발지시도 + " " + OrderInfo.출발지군구 + " " + OrderInfo.출발지동명.ToSingleDong() + " " + OrderInfo.출발지리;
                lbDestAddress.Text = OrderInfo.도착지시도 + " " + OrderInfo.도착지군구 + " " + OrderInfo.도착지동명.ToSingleDong() + " " + OrderInfo.도착지리;

                await Task.Delay(100);
                myMap.MoveCamera(CameraUpdateFactory.NewPositionZoom(startPosition, 17));
            }

            //요금정보 재설정
            m_CurRunFee = (int)(OrderInfo.긴급구분.SelectTotalFee(OrderInfo.기사금액, OrderInfo.전체금액) - OrderInfo.탁송료);
            int newDiff = CarType.GetRunDelayFeeUnit(OrderInfo.차량종류.CodeToECarType(), m_CurRunFee);
            m_NewRunFee = m_CurRunFee + newDiff;
            m_NewConnFee = (int)OrderInfo.탁송료;
            ChangeFeeUI();

            if (OrderInfo.메모 != null && OrderInfo.메모.StartsWith("[분할]"))
            {
                Common.Toast("분할결제 처리된 오더입니다.", EToastDuration.SHORT);
                canDivFee = false;
            }

            if (OrderInfo.긴급구분 == "M")
            {
                lbMileage.IsVisible = false;
            }

            // Starts the delay-interval request without awaiting it, so it runs alongside the
            // group and allocation calls. It is awaited only at the end of this method.
            Task<int> task_GetRunDelayInterval = null;

            //오더상태에 따른 UI 갱신
            if (OrderInfo.상태 == "40")
            {
                //오더가 접수완료 상태일 때 
                if (isOrderCanceled)
                {
                    ChangeStatusUI(EOrderStatus.Canceled);
                    SetLazyIndicator(false, cts_Indicator);
                    return;
                }
                else if (m_IsRunDelayed)
                {
                    //그룹오더 기점 오더가 배차지연 모드일 경우 그대로 화면에 출력함
                    OrderInfo.상태 = "10";
                    ChangeStatusUI(EOrderStatus.RunDelay);
                    GetAllocStatus();
                    task_GetRunDelayInterval = GetRunDelayInterval();
                }
                else
                {
                    //서버에서 오더 상태를 확인
                    string foundSeqNumber = await CheckRealOrder();
                    if (foundSeqNumber != null)
                    {
                        SetLazyIndicator(false, cts_Indicator);
                        SeqNumber = foundSeqNumber;
                        OrderTrack_Appearing(null, null);
                    }
                    else
                    {
                        SetLazyIndicator(false, cts_Indicator);
                        await Navigation.PopAsync();
                        Common.Toast("일시적으로 오더상태를 확인할 수 없습니다. 잠시후에 다시 확인바랍니다.", EToastDuration.SHORT);
                    }
                    return;
                }
            }
            else if (OrderInfo.상태 == "30")
            {
                //오더가 완료 상태일 때 
                isFinished = true;
                ChangeStatusUI(EOrderStatus.Finished);
                SetLazyIndicator(false, cts_Indicator);
                return;
            }
            else if (OrderInfo.상태 == "90")
            {
                //오더가 예약 상태일 때 
                ChangeStatusUI(EOrderStatus.Reserved);
                SetLazyIndicator(false, cts_Indicator);
                return;
            }
            else if (OrderInfo.상태 == "20")
            {
                //오더가 대기 상태일 때 
                ChangeStatusUI(EOrderStatus.Pending);
                SetLazyIndicator(false, cts_Indicator);
                return;
            }
            else if (OrderInfo.상태 == "12")
            {
                //그룹오더에 의한 오더 생성
                await RiderRealTime(SeqNumber);
                if (isRunSureDone)
                {
                    if (isAppearing)
                    {
                        // Checked again after the await, because the page may have disappeared
                        // while RiderRealTime was running.
                        TimerChkRider.Start();
                    }
                    if (isPickupDone)
                    {
                        SetNoticeBanner(EOrderStatus.Running);
                    }
                    else
                    {
                        SetNoticeBanner(EOrderStatus.Pickuping);
                    }
                }
                else
                {
                    ChangeStatusUI(EOrderStatus.Finding);
                    await GetMyGroupInfo();
                    GetAllocStatus();
                    task_GetRunDelayInterval = GetRunDelayInterval();
                }
            }
            else
            {
                if (m_IsRunDelayed)
                {
                    ChangeStatusUI(EOrderStatus.RunDelay);
                }
                else
                {
                    ChangeStatusUI(EOrderStatus.Finding);
                }
                // GetMyGroupInfo is awaited before GetAllocStatus starts, so MyOrderGroup is
                // filled for any code that reads it next.
                await GetMyGroupInfo();
                GetAllocStatus();
                task_GetRunDelayInterval = GetRunDelayInterval();
            }

            SetLazyIndicator(false, cts_Indicator);

            //그룹오더 리스너 식별자 오더번호배열, 탁송료 금액갱신
            MessagingCenter.Subscribe<SignalRService, List<int>>(this, "RunMultiShare", SignalService_OnRunMultiShare);
            MessagingCenter.Subscribe<SignalRService, MyCommon_RunDelay>(this, "RunDelayWarning", SignalService_OnRunDelayWarning);
            MessagingCenter.Subscribe<SignalRService, MyCommon_OrderStatus>(this, "RunSure", SignalService_OnOrderRunSure);
            MessagingCenter.Subscribe<SignalRService, MyCommon_RunStatus>(this, "PickupDone", SignalService_OnOrderPickupDone);
            MessagingCenter.Subscribe<SignalRService, MyCommon_OrderStatus>(this, "RunStatusChanged", SignalService_OnRunStatusChanged);

            if (task_GetRunDelayInterval != null)
            {
                // A negative result means the server gave no delay interval, and the label stays
                // hidden. m_RunDelayInterval is assigned before GetIntervalString is called.
                int interval = await task_GetRunDelayInterval;
                if (interval >= 0)
                {
                    m_RunDelayInterval = interval;
                    lbRunDelayInterval.Text = GetIntervalString();
                    slRunDelayInterval.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Stops all background work for the page: it cancels the allocation polling, stops the
        /// rider timer, cancels any status update in progress and unsubscribes from the server
        /// messages. Clearing tcs_Status here keeps the next ChangeStatusUI from waiting on a
        /// completion source that was never completed.
        /// </summary>
        public void OrderTrack_Disappearing(object sender, EventArgs e)
        {
            isAppearing = false;
            if (cts_Alloc != null)
            {
                cts_Alloc.Cancel();
                cts_Alloc = null;
            }
            if (TimerChkRider.Enabled)
            {
                TimerChkRider.Stop();
            }
            if (cts_Status != null)
            {
                lbStatus.AbortAnimation("FadeTo");
                cts_Status.Cancel();
                cts_Status = null;
                tcs_Status = null;
            }
            MessagingCenter.Unsubscribe<SignalRService, List<int>>(this, "RunMultiShare");
            MessagingCenter.Unsubscribe<SignalRService, MyCommon_RunDelay>(this, "RunDelayWarning");
            MessagingCenter.Unsubscribe<SignalRService, MyCommon_OrderStatus>(this, "RunSure");
            MessagingCenter.Unsubscribe<SignalRService, MyCommon_RunStatus>(this, "PickupDone");
            MessagingCenter.Unsubscribe<SignalRService, MyCommon_OrderStatus>(this, "RunStatusChanged");
        }

        /// <summary>
        /// With true, it waits 500 ms on a worker thread and then shows the spinner on the main
        /// thread, unless the token was cancelled first. A load that takes 300 ms therefore never
        /// shows it. With false, it cancels and hides at once. A null token source does nothing.
        /// </summary>
        private void SetLazyIndicator(bool isVisible, System.Threading.CancellationTokenSource cts)
        {
            if (cts == null)
                return;

            if (isVisible)
            {
                System.Threading.Tasks.Task.Run(async () =>
                {
                    await Task.Delay(500);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!cts.IsCancellationRequested)
                            indicator.IsVisible = true;
                    });
                });
            }
            else
            {
                try
                {
                    cts.Cancel();
                }
                catch (Exception e)
                {
                    // An exception from Cancel is only reported to App Center, so the spinner is
                    // still hidden below.
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                }
                indicator.IsVisible = false;
            }
        }

        /// <summary>
        /// Looks through the order's group for the order this viewer is actually tracking. It asks
        /// the server about each order number in turn and returns the first one whose status is not
        /// "40" and whose start and destination 동명 match the loaded order. It returns null when
        /// there is no group or nothing matches.
        /// </summary>
        private async Task<string> CheckRealOrder()
        {
            await GetMyGroupInfo();
            if (MyOrderGroup == null)
                return null;

            foreach (var seq in MyOrderGroup)
            {
                var response1 = await App.SignalRService.Order_Req_GroupInfo_Cust(seq.ToString());
                if (response1 != null && response1.m_sStatus != "40")
                {
                    if (response1.m_sStartDong == OrderInfo?.출발지동명)
                    {
                        if (response1.m_sDestDong == OrderInfo?.도착지동명)
                        {
                            return seq.ToString();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Caches the group list. Once MyOrderGroup is set, later calls return at once. A null
        /// response leaves it null, so the next call asks the server again.
        /// </summary>
        private async Task GetMyGroupInfo()
        {
            if (MyOrderGroup != null || OrderInfo == null)
                return;

            var response = await App.SignalRService.Order_Req_GroupInfo_Cust(OrderInfo.오더번호.ToString());
            MyOrderGroup = response?.m_ListLocalGroup;
        }
    }
}
