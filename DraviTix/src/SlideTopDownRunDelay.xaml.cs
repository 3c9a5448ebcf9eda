/*
 * Shows a delayed-dispatch popup for one order group and lets the customer re-request it at a new
 * fee. Both constructors work out the current run fee as the total minus the consignment fee. They
 * then propose that fee plus a car-type delay unit. Show pushes the popup and starts a one-second
 * countdown that removes it after ten ticks, and the interval picker, fee-detail and background
 * taps stop that countdown. While the popup is visible, a "RunSure" message for any order in the
 * group closes it. The re-request handler turns the fee difference into an additional-fee or
 * discount change before sending it.
 */
using Common_QuickStd;
using DraviTix.Model;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Rg.Plugins.Popup.Enums.MoveAnimationOptions;
using static System.Net.Mime.MediaTypeNames;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideTopDownRunDelay : PopupPage
    {
        /// <summary>
        /// Order key passed to every server call made from this popup.
        /// </summary>
        public string SomeSeqNumber { get; private set; }     // 해당 문서번호(잡힐때까지 계속 유지됨)
        private OrderInfoData OrderInfo { get; set; }
        /// <summary>
        /// Stays null in the parameterless constructor, so there "RunSure" messages never close the
        /// popup.
        /// </summary>
        private List<int> MyOrderGroup { get; set; }

        /// <summary>
        /// Number of countdown ticks before auto-close, also shown on the close button.
        /// </summary>
        private const int INTERVAL_POPUP_CLOSING_TIME = 10;   // 지연팝업 초기 종료시간
        private System.Timers.Timer timer;
        private int timerCount;

        /// <summary>
        /// Notice period in minutes; zero shows the "off" label and is not re-sent after a fee
        /// change.
        /// </summary>
        private int m_RunDelayInterval; // 지연팝업 주기
        private SlideFeeView slide;     // 요금상세팝업

        private int m_CurRunFee;        // 현재 요금상태
        private int m_NewRunFee;        // 요청 요금상태
        private int m_NewConnFee;       // 요청 탁송료
        public SlideTopDownRunDelay()
        {
            InitializeComponent();
            SomeSeqNumber = "000000000";
            OrderInfo = new OrderInfoData { 차량종류 = "1", 기본요금 = 10000, 추가요금 = 5000, 할인금액 = 0, 탁송료 = 0, 전체금액 = 15000 };  // Test Default 1
            
            // Run fee excludes the consignment fee; with these values it is 15000 - 0 = 15000.
            m_CurRunFee = (int)(OrderInfo.전체금액 - OrderInfo.탁송료);
            // The new fee is the current run fee plus a unit chosen from the car type code and
            // that fee.
            int delayUnit = CarType.GetRunDelayFeeUnit(OrderInfo.차량종류.CodeToECarType(), m_CurRunFee);
            m_NewRunFee = m_CurRunFee + delayUnit;
            m_NewConnFee = (int)OrderInfo.탁송료;

            // UI 설정
            lbStartDong.Text = string.Format("대치동");
            lbDestDong.Text = string.Format("야탑동");
            lbFee.Text = string.Format("{0:n0}원", m_CurRunFee);
            // Shows the saved preference, falling back to 10, but m_RunDelayInterval stays zero
            // here.
            lbIntervalSelector.Text = string.Format("{0}분 마다 알림", Preferences.Get("interval_in_app_run_delay", INTERVAL_POPUP_CLOSING_TIME)); // UI표시만 하고 ByPass
            btClose.Text = string.Format("닫기 ({0})", INTERVAL_POPUP_CLOSING_TIME);
            btOk.Text = string.Format("{0:n0}원으로 재요청", m_NewRunFee);
        }
        public SlideTopDownRunDelay(MyCommon_RunDelay runDelay)
        {
            InitializeComponent();
            // The first order of the group serves as the key for all requests.
            SomeSeqNumber = runDelay.m_ListSame[0].ToString();
            OrderInfo = new OrderInfoData
                {
                    차량종류 = runDelay.m_sCarGbn,
                    기본요금 = runDelay.m_nBasicFee,
                    추가요금 = runDelay.m_nPlusFee,
                    할인금액 = runDelay.m_nMinuFee,
                    탁송료 = runDelay.m_nConsignFee,
                    전체금액 = runDelay.m_nTotalFee,
                    기사금액 = runDelay.m_nTotalFee,
                };
            MyOrderGroup = runDelay.m_ListSame;

            // For example, a total of 20000 with a consignment fee of 3000 gives a run fee of
            // 17000.
            m_CurRunFee = (int)(OrderInfo.전체금액 - OrderInfo.탁송료);
            int delayUnit = CarType.GetRunDelayFeeUnit(OrderInfo.차량종류.CodeToECarType(), m_CurRunFee);
            m_NewRunFee = m_CurRunFee + delayUnit;
            m_NewConnFee = (int)OrderInfo.탁송료;

            // UI 설정
            lbStartDong.Text = runDelay.m_sStartDong.ToSingleDong();
            lbDestDong.Text = runDelay.m_sDestDong.ToSingleDong();
            lbFee.Text = string.Format("{0:n0}원", m_CurRunFee);
            m_RunDelayInterval = runDelay.m_nWarnNoRunMin;
            lbIntervalSelector.Text = string.Format("{0}분 마다 알림", m_RunDelayInterval);
            btClose.Text = string.Format("닫기 ({0})", INTERVAL_POPUP_CLOSING_TIME);
            btOk.Text = string.Format("{0:n0}원으로 재요청", m_NewRunFee);
        }

        // 이벤트핸들러 등록
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribing here and unsubscribing in OnDisappearing limits dispatch messages to the
            // time the popup is shown.
            MessagingCenter.Subscribe<SignalRService, MyCommon_OrderStatus>(this, "RunSure", SignalService_OnOrderRunSure);
        }

        // 이벤트핸들러 해제
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<SignalRService, MyCommon_OrderStatus>(this, "RunSure");
        }

        // 배차 여부 이벤트 수신
        private void SignalService_OnOrderRunSure(object sender, MyCommon_OrderStatus orderStatus)
        {
            // Any order in the group counts, not only the one held in SomeSeqNumber.
            if (MyOrderGroup != null && MyOrderGroup.Any(seq => seq == orderStatus.m_nSeqNo))
            {
                this.Close();
                Common.Toast("배차가 완료되었습니다!", EToastDuration.SHORT);
            }
        }

        // 외부에서 호출하는 Show 함수<=>Hide() 함수는 없음. 대신 CLOSE 버튼을 이용하자!
        public void Show()
        {
            // The push is not awaited, so vibration and the countdown start at once.
            PopupNavigation.Instance.PushAsync(this, true);
            Common.Vibrate();
            timer = new System.Timers.Timer();
            timer.Interval = 1000; // 1초마다
            // Elapsed fires off the UI thread, so the button text is changed through the main
            // thread.
            timer.Elapsed += (s, e) =>
            {
                timerCount += 1;
                Device.BeginInvokeOnMainThread(() => { btClose.Text = string.Format("닫기 ({0})", INTERVAL_POPUP_CLOSING_TIME - timerCount); });
                // After ten ticks the popup removes itself and the timer stops, so this branch
                // runs once per timer.
                if (timerCount == INTERVAL_POPUP_CLOSING_TIME)
                {
                    PopupNavigation.Instance.RemovePageAsync(this, true);
                    timer.Stop();
                }
            };
            timer.Start();
            App.AppEvent("배차지연 팝업");
        }
        public void Close()
        {
            // Also removes a still-open fee-detail popup so it does not outlive this one.
            timer.Stop();
            if(PopupNavigation.Instance.PopupStack.Any(p => p == slide))
                PopupNavigation.Instance.RemovePageAsync(slide, true);
            PopupNavigation.Instance.RemovePageAsync(this, true);
        }

        // Android 뒤로가기 버튼 예외처리 부분
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        // 외부 클릭 시
        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        // 닫기 버튼
        private async void CloseButton_Clicked(object sender, EventArgs e)
        {
            // The removal task has already started when it is handed to the double-tap guard.
            await Common.PreventDoubleTapAsync(sender, PopupNavigation.Instance.RemovePageAsync(this, true));
        }

        // 재요청하기
        private async void RequestChangeFee_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            // If a driver is currently viewing the order, the request is refused and the button
            // re-enabled.
            var orderStatus = await App.SignalRService.AllocStatus_Req_Info_Cust(SomeSeqNumber);
            if (orderStatus != null && !string.IsNullOrEmpty(orderStatus.sLastRunDriver))
            {
                Common.Toast("오더를 열람중인 기사님이 있습니다. 잠시후 다시 확인바랍니다.", EToastDuration.SHORT);
                (sender as View).IsEnabled = true;
                return;
            }

            // Both differences are measured against the stored order, so an unchanged fee sends
            // nothing.
            int delayRun = m_NewRunFee - m_CurRunFee;
            int delayCons = (int)(m_NewConnFee - OrderInfo.탁송료);
            if(delayRun == 0 && delayCons == 0)
            {
                Common.Toast("요금값이 변경되지 않았습니다.", EToastDuration.SHORT);
            }
            else
            {
                // A rise adds to the additional fee and a drop adds to the discount: with an
                // additional fee of 5000, +2000 gives 7000; with a discount of 0, -1000 gives a
                // discount of 1000.
                int newRunFee = (int)OrderInfo.추가요금;
                int newMinuFee = (int)OrderInfo.할인금액;
                // 변경요금이 증가할 경우, 추가요금에 반영
                if (delayRun > 0)
                    newRunFee = (int)(OrderInfo.추가요금 + delayRun);
                // 변경요금이 감소할경우, 할인금액에 반영
                else if (delayRun < 0)
                    newMinuFee = (int)(OrderInfo.할인금액 - delayRun);

                // The admin amount and the two values before it are sent as zero.
                int adminAmt = 0;
                if (await App.SignalRService.Order_Req_ChangeFee(SomeSeqNumber, (int)OrderInfo.기본요금, newRunFee, newMinuFee, m_NewConnFee, 0, 0, adminAmt))
                {
                    // After a successful change, a positive notice period is sent again for the
                    // order.
                    if (m_RunDelayInterval > 0)
                    {
                        await App.SignalRService.RunDelay_SetInterval_Cust(SomeSeqNumber, m_RunDelayInterval);
                    }
                    Common.Feedback();
                    // A "RunSure" message may already have closed the popup, so removal happens
                    // only if it is still on the stack.
                    if (PopupNavigation.Instance.PopupStack.Contains(this))
                    {
                        await PopupNavigation.Instance.RemovePageAsync(this, true);
                    }
                    Common.Toast($"{m_NewRunFee:n0}원으로 재배차를 요청했습니다.", EToastDuration.SHORT);
                }
                else
                {
                    Common.Toast("요금변경 요청이 실패했습니다.", EToastDuration.SHORT);
                }
            }
            (sender as View).IsEnabled = true;
        }

        // 지연팝업 알림주기 변경
        private async void ChangeIntervalTime_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            // Stops the countdown so the popup is not removed while the picker is open.
            StopTimer();

            var alert = new PopupPicker("알림주기 변경", PopupPickerData.TimePickerData, 0);
            int nInterval = await alert.Show();
            // A negative picker result leaves the interval and label unchanged.
            if (nInterval >= 0)
            {
                // The local interval and label change only after the server accepts the new value.
                if (await App.SignalRService.RunDelay_SetInterval_Cust(SomeSeqNumber, nInterval))
                {
                    m_RunDelayInterval = nInterval;
                    lbIntervalSelector.Text = m_RunDelayInterval > 0 ? $"{m_RunDelayInterval}분 마다 알림" : "수신안함";
                    Common.Toast("지연알림 변경이 완료되었습니다.", EToastDuration.SHORT);
                }
                else
                {
                    Common.Toast("지연알림 변경이 실패하였습니다.", EToastDuration.SHORT);
                }
            }

            (sender as View).IsEnabled = true;
        }
        // 요금상세 팝업
        private async void AdjustFeeDetail_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            StopTimer();
            slide = new SlideFeeView(OrderInfo);
            var ffTuple = await slide.Show();
            // An all-zero result is taken as no change, so the proposed fees stay as they were.
            if (ffTuple != (0, 0, 0, 0))
            {
                // 요금재계산
                m_NewRunFee = ffTuple.defFee + ffTuple.addFee - ffTuple.disFee;
                m_NewConnFee = ffTuple.connFee;
                btOk.Text = string.Format("{0:n0}원으로 재요청", m_NewRunFee);
            }
            (sender as View).IsEnabled = true;
        }

        // 배차현황 상세화면으로 Push
        private async void OpenOrderTrack_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            // The popup removal is not awaited before the order-tracking page is pushed.
            PopupNavigation.Instance.RemovePageAsync(this, true);
            await base.Navigation.PushAsync(new OrderTrack(SomeSeqNumber, true));

            (sender as View).IsEnabled = true;
        }

        // 팝업 클릭시 타이머 중지 및 닫기 버튼 텍스트 변경
        private void BackGround_Tapped(object sender, EventArgs e)
        {
            StopTimer();
        }
        private void StopTimer()
        {
            timer.Stop();
            // Drops the countdown number so the button no longer suggests an auto-close.
            btClose.Text = "닫기";
        }
    }
}
