using Common_QuickStd;
using Microsoft.AppCenter.Analytics;
using Plugin.CloudFirestore;
using DraviTix.CustomView;
using DraviTix.Model;
using DraviTix.Util;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    public partial class OrderTrack : ContentPage
    {
        void GetAllocStatus()
        {
            Task.Run(async () =>
            {
                // Only one polling loop may run. Cancelling the previous token source stops the
                // earlier loop at its next check or delay before the new source replaces it.
                if (cts_Alloc != null)
                {
                    cts_Alloc.Cancel();
                    cts_Alloc = null;
                }
                cts_Alloc = new CancellationTokenSource();

                int countFailed = 0;

                try
                {
                    while (cts_Alloc?.IsCancellationRequested == false)
                    {
                        allocStatus = await App.SignalRService.AllocStatus_Req_Info_Cust(SeqNumber);

                        string content = string.Empty;
                        if (allocStatus == null)
                        {
                            var order = await App.RestService.GetOrderInfo(SeqNumber, true);
                            if (order == null)
                            {
                                content = "오더상태 수신중..";

                                // Three consecutive rounds with neither an allocation status nor
                                // order info close the page. Any successful order fetch resets the
                                // counter.
                                if (++countFailed >= 3)
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await Navigation.PopAsync();
                                        DraviTix.Util.Common.Toast("오더상세 정보를 받아올 수 없습니다. 잠시후 다시 확인바랍니다.", EToastDuration.SHORT);
                                    });
                                    // Cancelled here as well as by returning, so that anything
                                    // still holding this token source also sees the stop.
                                    cts_Alloc.Cancel();
                                    return;
                                }
                            }
                            else
                            {
                                // Status 10 and 20 mean no rider has taken the order yet. Any
                                // other status shows the rider name taken from 주선사기사ID, masked.
                                if (order.상태 == "10" || order.상태 == "20")
                                    content = "주변에 대기중인 기사님을 찾는중..";
                                else
                                    content = $"{order.주선사기사ID.ExtractRiderName().SetMask()} 기사님이 오더를 열람중..";

                                countFailed = 0;
                            }

                            await Device.InvokeOnMainThreadAsync(() =>
                            {
                                lbStatus.Text = content;
                                if (order?.상태 == "12")
                                    lbStatus.TextColor = (Color)Application.Current.Resources["colorMain"];
                                else
                                    lbStatus.TextColor = (Color)Application.Current.Resources["colorTextBase"];
                            });
                        }
                        else
                        {
                            // Counts how many riders have opened the order, in either direction
                            // (to allocation or to running); only the sum is shown to the
                            // customer.
                            int nConfused = allocStatus.nSumChangeToAlloc + allocStatus.nSumChangeToRun;
                            if (string.IsNullOrEmpty(allocStatus.sLastRunDriver))
                            {
                                content = "주변에 대기중인 기사님을 찾는중..\n";
                                if (nConfused > 0)
                                    content += $"({(DateTime.Now - DateTime.Parse(allocStatus.sCreateTime)).Minutes}분동안 {nConfused}명이 열람)";
                            }
                            else
                                content = $"{allocStatus.sLastRunDriver.SetMask()} 기사님이 오더를 열람중..";

                            await Device.InvokeOnMainThreadAsync(() =>
                            {
                                // The loop may be cancelled while this callback is waiting for the
                                // main thread. Checking here keeps a stale status text from
                                // overwriting the screen after a rider has been confirmed or the
                                // order cancelled.
                                if (cts_Alloc == null)
                                    return;

                                if (cts_Alloc.IsCancellationRequested)
                                    return;

                                lbStatus.Text = content;
                                if (string.IsNullOrEmpty(allocStatus.sLastRunDriver))
                                    lbStatus.TextColor = (Color)Application.Current.Resources["colorTextBase"];
                                else
                                    lbStatus.TextColor = (Color)Application.Current.Resources["colorMain"];
                            });
                        }

                        // cts_Alloc can be set to null by another handler between checks. The
                        // delay also throws TaskCanceledException on cancel, which ends the loop
                        // quietly.
                        if (cts_Alloc != null)
                            await Task.Delay(INTERVAL_ALLOCATION_STATUS, cts_Alloc.Token);
                    }
                }
                catch (TaskCanceledException) { }
                catch (Exception e)
                {
                    // A failed round (a reply that does not parse, say) starts the polling again
                    // after the usual interval, unless it has been stopped meanwhile.
                    await Task.Delay(INTERVAL_ALLOCATION_STATUS);
                    if (cts_Alloc?.IsCancellationRequested == false)
                        GetAllocStatus();
                }
            });
        }

        Task<int> GetRunDelayInterval()
        {
            // The interval is requested from the server only while it is unset, which is marked by
            // a negative value. Otherwise the method returns a null Task, so callers must check
            // the interval first, as SignalService_OnRunMultiShare does.
            if (m_RunDelayInterval < 0)
                return App.SignalRService.RunDelay_ReqInterval_Cust(SeqNumber);

            return null;
        }

        private async void SignalService_OnRunMultiShare(object sender, List<int> seqList)
        {
            if (seqList.Any(seqNo => seqNo.ToString() == SeqNumber))
            {
                // The group is stored so that a later run confirmation for any order in it can be
                // matched back to this page.
                MyOrderGroup = seqList;
                if (m_RunDelayInterval < 0)
                {
                    m_RunDelayInterval = await GetRunDelayInterval();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lbRunDelayInterval.Text = GetIntervalString();
                        slRunDelayInterval.IsVisible = true;
                    });
                }
            }
        }

        private void SignalService_OnRunDelayWarning(object sender, MyCommon_RunDelay runDelay)
        {
            if (runDelay.m_ListSame.Any(seqNo => seqNo.ToString() == SeqNumber))
            {
                ChangeStatusUI(EOrderStatus.RunDelay);
                DraviTix.Util.Common.Vibrate();
            }
        }

        private async void SignalService_OnOrderRunSure(object sender, MyCommon_OrderStatus orderStatus)
        {
            // Only the first run confirmation is handled. The flag is reset in the re-dispatch
            // branch of SignalService_OnRunStatusChanged so that a later rider can be confirmed.
            if (isRunSureDone)
                return;

            // Another order in the same shared run group may be confirmed instead of this one. In
            // that case this page switches SeqNumber to the confirmed order so the tracking that
            // follows follows it; otherwise the event belongs to someone else.
            if (orderStatus.m_nSeqNo.ToString() != SeqNumber)
            {
                if (MyOrderGroup != null && MyOrderGroup.Contains(orderStatus.m_nSeqNo))
                    SeqNumber = orderStatus.m_nSeqNo.ToString();
                else
                    return;
            }

            if (cts_Alloc != null)
            {
                cts_Alloc.Cancel();
                cts_Alloc = null;
            }

            isRunSureDone = true;
            ChangeStatusUI(EOrderStatus.RunSure);
            DraviTix.Util.Common.Vibrate();

            OrderInfo = await App.RestService.GetOrderInfo(SeqNumber, true);
            if (OrderInfo == null || OrderInfo.오더번호 == 0)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();
                    DraviTix.Util.Common.Toast("오더상세 정보를 받아올 수 없습니다. 잠시후 다시 확인바랍니다.", EToastDuration.SHORT);
                });
                return;
            }

            await RiderRealTime(SeqNumber);
            TimerChkRider.Start();
            SetNoticeBanner(EOrderStatus.Pickuping);

            if (PopupNavigation.Instance.PopupStack.Any(p => p == slide))
                await PopupNavigation.Instance.RemovePageAsync(slide, true);
        }

        private void SignalService_OnOrderPickupDone(object sender, MyCommon_RunStatus runStatus)
        {
            if (!isPickupDone && runStatus.m_nSeqNo.ToString() == SeqNumber)
            {
                isPickupDone = true;
                ChangeStatusUI(EOrderStatus.PickupDone);
                DraviTix.Util.Common.Vibrate();

                // A zero latitude or longitude is treated as no position, so the rider marker and
                // banner are left as they are.
                if (runStatus.m_nDriverLatCur != 0 && runStatus.m_nDriverLonCur != 0)
                {
                    TimerChkRider.Stop();
                    ChangeRiderMap(runStatus.m_nDriverLatCur, runStatus.m_nDriverLonCur);
                    SetNoticeBanner(EOrderStatus.Running);
                    TimerChkRider.Start();
                }

                // Kept for the cancel request, which writes elapsed time, distance and pickup
                // progress into the order memo.
                this.runStatus = runStatus;
            }
        }

        private void SignalService_OnRunStatusChanged(object sender, MyCommon_OrderStatus orderStatus)
        {
            if (orderStatus.m_nSeqNo.ToString() == SeqNumber)
            {
                TimerChkRider.Stop();
                DraviTix.Util.Common.Vibrate();

                OrderInfo.상태 = orderStatus.m_sStatus;
                // 30 means finished, 40 cancelled and 20 pending. Any other status means the rider
                // dropped the order: the rider UI is reset, the flags are cleared and allocation
                // polling restarts.
                if (orderStatus.m_sStatus == "30")
                    ChangeStatusUI(EOrderStatus.Finished);
                else if (orderStatus.m_sStatus == "40")
                {
                    if (cts_Alloc != null)
                    {
                        cts_Alloc.Cancel();
                        cts_Alloc = null;
                    }

                    isOrderCanceled = true;
                    ChangeStatusUI(EOrderStatus.Canceled);
                }
                else if (orderStatus.m_sStatus == "20")
                    ChangeStatusUI(EOrderStatus.Pending);
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        DisplayAlert("", "기사님 사정으로 다시 배차중입니다.", "확인");

                        if (cts_Status != null)
                        {
                            lbStatus.AbortAnimation("FadeTo");
                            lbStatus.Opacity = 1;
                            cts_Status.Cancel();

                            // Waits until the running status animation has observed its
                            // cancellation before dropping the token source and completion source.
                            // Clearing them first would let the old animation keep touching
                            // lbStatus.
                            await tcs_Status.Task;
                            cts_Status = null;
                            tcs_Status = null;
                        }

                        slNoticeBanner.IsVisible = false;

                        myMap.Pins.Remove(
                            myMap.Pins.Where(p => p.Label.Equals("기사님")).FirstOrDefault()
                            );

                        // Stored coordinates are integers scaled by 360000, so dividing by 360000
                        // gives degrees; 45000000 / 360000 = 125.0. The camera returns to the
                        // pickup point at zoom 17 while a new rider is sought.
                        myMap.MoveCamera(CameraUpdateFactory.NewPositionZoom(
                            new Position((double)OrderInfo.출발지LAT / 360000, (double)OrderInfo.출발지LON / 360000), 17));
                    });

                    // Both flags are cleared so that the run-confirmed and pickup-done events are
                    // accepted again for the next rider.
                    isRunSureDone = false;
                    isPickupDone = false;

                    GetAllocStatus();
                }
            }
        }

        #region 기사 상세 정보

        void SetNoticeBanner(EOrderStatus status)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (status == EOrderStatus.Pickuping)
                    lbNoticeBanner.Text = "비정상적인 위치에서 배차된 경우 체크바랍니다.";
                else if (status == EOrderStatus.Running)
                    lbNoticeBanner.Text = "긴급오더가 아닌 경우 경로에서 벗어날 수 있습니다.";

                slNoticeBanner.IsVisible = true;
            });
        }

        private void CloseNoticeBanner_Tapped(object sender, EventArgs e)
        {
            slNoticeBanner.IsVisible = false;
        }

        private async void OrderDetail_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            var view = new SlideOrderDetailView(OrderInfo, MyOrderGroup, m_IsDestCust, m_RunDelayInterval);
            await view.Show();

            (sender as View).IsEnabled = true;
        }
        #endregion

        #region 취소 처리
        private async void OrderCancel_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            // 실시간 운행형
            if (OrderInfo.상태 == "12")
            {
                // 운행중 취소 요청
                if (isRunSureDone)
                {
                    var viewAlert = new PopupWarnView("기사님이 운행중입니다. 지금 취소할까요?", "(이동거리와 소요시간에 따라 취소 수수료가 발생할 수 있습니다.)");
                    var customAlert = new PopupAlert("운행오더 취소요청", viewAlert, true, false)
                    {
                        ContentPadding = new Thickness(0),
                        BtnLeftText = "유지하기",
                        BtnRightText = "취소하기"
                    };

                    if (await customAlert.Show() == true)
                    {
                        indicator.IsVisible = true;
                        ConnectRiderInfo info = new ConnectRiderInfo()
                        {
                            RiderName = OrderInfo.주선사기사ID.ExtractRiderName(),
                            RiderPhone = OrderInfo.기사전화.RemoveHyphen(),
                            StartDong = OrderInfo.출발지동명.ToSingleDong(),
                            DestDong = OrderInfo.도착지동명.ToSingleDong()
                        };

                        if (await App.RestService.ConnectCallRider(info, ECallRiderType.Canceled))
                        {
                            OrderInfo.메모 = $"☎취소요청({OrderInfo.전체금액:n0}원)";
                            OrderInfo.전체금액 = OrderInfo.기사금액 = OrderInfo.기본요금 = OrderInfo.할인금액 = OrderInfo.추가요금 = OrderInfo.탁송료 = 0;

                            if (runStatus != null)
                            {
                                // m_dPickupRemainRate is the share of the pickup leg still left,
                                // so 1 minus it is progress. A rate of 0.25 gives (1 - 0.25) * 100
                                // = 75%, and the cast truncates any fraction.
                                int nPer = (int)((1 - runStatus.m_dPickupRemainRate) * 100);
                                // Remove(0, 3) drops the first three characters of the
                                // elapsed-time string, so that string must be at least three
                                // characters long or Remove throws.
                                string sStatus = $"경과시간: {runStatus.m_sTimeFromAlloc.Remove(0, 3)}, 남은거리: {runStatus.m_dDistToStartCur}, " +
                                    $"픽업예상: {runStatus.m_sTimePredictPickup}, 진행률: {nPer}%";

                                OrderInfo.메모 += $" -> ({sStatus})";
                            }

                            // This runs only after the rider has been notified. If the status
                            // change fails, the rider already has the message, so the customer is
                            // sent to the call center instead of being asked to retry.
                            if (await App.RestService.ChangeOrderStatus(OrderInfo, "20"))
                            {
                                OrderInfo.상태 = "20";
                                ChangeStatusUI(EOrderStatus.Pending);
                                DraviTix.Util.Common.Vibrate();
                            }
                            else
                            {
                                App.RestService.SendSlack("오더대기실패", $"[{info.StartDong}-{info.DestDong}] " +
                                    $"{info.RiderName}({info.RiderPhone}) 오더대기 실패!\n({App.RestService.sErrorMsg})", "OrderCancel_Tapped");

                                // 전화연결을 유도
                                if (await DisplayAlert("오더취소", "기사님에게 메시지는 전달했으나 오더취소는 실패하였습니다. 콜센터로 문의해주세요.", "전화하기", "확인"))
                                    DraviTix.Util.Common.OpenPhoneDialer("1600-0000");
                            }
                        }
                        else
                            await DisplayAlert("오더취소", "오더취소 요청이 실패하였습니다. 잠시후 다시 시도해주세요.", "확인");

                        indicator.IsVisible = false;
                    }
                }

                /* 오더 열람중 취소 -> 수수료가 없으므로 사유X */
                else if (await App.SignalRService.Order_Req_ToCancel(SeqNumber))
                {
                    isOrderCanceled = true;
                    OrderInfo.상태 = "40";
                    TimerChkRider.Stop();
                    if (cts_Alloc != null)
                    {
                        cts_Alloc.Cancel();
                        cts_Alloc = null;
                    }

                    ChangeStatusUI(EOrderStatus.Canceled);
                    DraviTix.Util.Common.Vibrate();
                }
                else
                    await DisplayAlert("오더 열람중 취소요청", "오더를 열람중이므로 잠시후 다시 시도해주세요.", "확인");
            }
            // 오더예약
            else if (OrderInfo.상태 == "90")
            {
                if (await DisplayAlert("", "예약하신 오더를 취소할까요?", "예", "아니요"))
                {
                    if (await App.RestService.ChangeOrderStatus(OrderInfo, "40"))
                    {
                        isOrderCanceled = true;
                        OrderInfo.상태 = "40";
                        ChangeStatusUI(EOrderStatus.Canceled);
                        DraviTix.Util.Common.Vibrate();
                    }
                    else
                        await DisplayAlert("예약취소", "오더취소 요청이 실패하였습니다. 잠시후 다시 시도해주세요.", "확인");
                }
            }
            // 오더 대기중 취소
            else
            {
                if (await DisplayAlert("", "열심히 기사님을 찾는중입니다.\n정말로 취소할까요?", "예", "아니요"))
                {
                    indicator.IsVisible = true;

                    if (await App.SignalRService.Order_Req_ToCancel(SeqNumber))
                    {
                        isOrderCanceled = true;
                        OrderInfo.상태 = "40";
                        TimerChkRider.Stop();
                        if (cts_Alloc != null)
                        {
                            cts_Alloc.Cancel();
                            cts_Alloc = null;
                        }

                        ChangeStatusUI(EOrderStatus.Canceled);
                        DraviTix.Util.Common.Vibrate();
                    }
                    else
                        DraviTix.Util.Common.Toast("오더취소 요청이 실패하였습니다. 잠시후 다시 시도해주세요.", EToastDuration.SHORT);

                    indicator.IsVisible = false;
                }
            }

            (sender as View).IsEnabled = true;
        }
        #endregion

        private async void OrderEdit_Clicked(object sender, EventArgs e)
        {
            if (OrderInfo.상태 == "30")
            {
                DraviTix.Util.Common.Toast("완료된 오더는 수정할 수 없습니다.", EToastDuration.SHORT);
                return;
            }
            else if (OrderInfo.상태 == "40")
            {
                DraviTix.Util.Common.Toast("취소된 오더입니다.", EToastDuration.SHORT);
                return;
            }

            (sender as View).IsEnabled = false;

            // Flags that the position info should be reloaded when the page shows again after the
            // edit page returns.
            canReloadPositionInfo = true;

            await Navigation.PushAsync(new OrderEdit(OrderInfo.오더번호.ToString(), MyOrderGroup, m_RunDelayInterval));

            (sender as View).IsEnabled = true;
        }
    }
}
