using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;


using DraviTix.Util;


namespace DraviTix
{
    public partial class OrderTrack : ContentPage
    {
        //-------------------------------------------------------------------------------------------------------
        CancellationTokenSource cts;
        
        /// <summary>
        /// The indicator appears only if the wait is not cancelled within one second, so short
        /// operations never flash it.
        /// </summary>
        private async void IndicatorStart(bool bStart)
        {
            if (bStart)
            {
                cts = new CancellationTokenSource();
                try
                {
                    // Cancellation during the delay throws; the exception is swallowed and the
                    // check below decides whether to show the indicator.
                    await Task.Delay(1000, cts.Token);                
                }
                catch(Exception ex)
                {
                }
                
                // Each start replaces cts, so a stop cancels only the most recent start; an
                // earlier pending start still shows the indicator after its second.
                if (!cts.Token.IsCancellationRequested)
                    Device.BeginInvokeOnMainThread(() => { indicator.IsVisible = true; });
            }
            else
            {
                // cts is null if stop comes before any start, hence the null-conditional cancel.
                cts?.Cancel();
                indicator.IsVisible = false;
            }
        }
                

        /// <summary>
        /// The status worker: the dispatcher ChangeStatusUI(EOrderStatus) in OrderTrack.StatusUI runs it
        /// after the previous update has finished.
        /// </summary>
        private void ChangeStatusUI(EOrderStatus status, bool _)
        {
            // The whole update runs on the main thread because it touches views and runs label
            // fades; callers may invoke it from any thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                string stateText = string.Empty;
                string subText = string.Empty;

                switch (status)
                {
                    case EOrderStatus.RunSure:
                        btOrderCancel.IsVisible = true;
                        btDivFee.IsVisible = this.canDivFee;
                        slFinding.IsVisible = false;
                        slRunDelayWarning.IsVisible = false;
                        slRunSure.IsVisible = true;
                        stateText = "배차가 완료되었습니다!";
                        subText = "기사님이 출발지로 이동을 시작합니다.";
                        lbStatus.TextColor = (Color)Application.Current.Resources["colorTextBase"];
                        SetAnimationRunSure();
                        break;

                    case EOrderStatus.Pickuping:
                        btOrderCancel.IsVisible = true;
                        btDivFee.IsVisible = this.canDivFee;
                        slFinding.IsVisible = false;
                        slRunDelayWarning.IsVisible = false;
                        slRunSure.IsVisible = true;
                        stateText = "기사님이 출발지로 이동을 하고 있습니다...";
                        // A driver coordinate of zero is taken as no position yet, so a
                        // placeholder is shown instead of a distance.
                        if (runStatus == null || runStatus.m_nDriverLatCur == 0 || runStatus.m_nDriverLonCur == 0)
                            subText = "픽업 남은거리 확인하고 있습니다...";
                        else
                            subText = "픽업까지 " + runStatus.m_dDistToStartCur.ToDistanceFormat() + " 남았습니다.";
                        lbStatus.TextColor = (Color)Application.Current.Resources["colorTextBase"];
                        SetAnimationInvisible();
                        break;

                    // PickupDone changes only the buttons and texts, so panels, label colour and
                    // animation stay as the previous state left them.
                    case EOrderStatus.PickupDone:
                        btOrderCancel.IsVisible = false;
                        btDivFee.IsVisible = this.canDivFee;
                        stateText = "픽업이 완료되었습니다!";
                        subText = "기사님이 도착지로 이동을 시작합니다.";
                        break;

                    case EOrderStatus.Running:
                        btOrderCancel.IsVisible = false;
                        btDivFee.IsVisible = this.canDivFee;
                        slFinding.IsVisible = false;
                        slRunDelayWarning.IsVisible = false;
                        slRunSure.IsVisible = true;
                        stateText = "기사님이 고객님의 소중한 물품을 배송중입니다...";
                        // Same zero-coordinate rule as Pickuping; the remaining rate is appended
                        // only when a position is known.
                        if (runStatus == null || runStatus.m_nDriverLatCur == 0 || runStatus.m_nDriverLonCur == 0)
                            subText = "도착 남은거리 확인하고 있습니다...";
                        else
                            subText = "도착까지 " + runStatus.m_dDistToDestCur.ToDistanceFormat() + " 남았습니다.(" + runStatus.m_dFinishRemainRate.ToRemainFormat() + ")";
                        lbStatus.TextColor = (Color)Application.Current.Resources["colorTextBase"];
                        SetAnimationInvisible();
                        break;

                    case EOrderStatus.Finished:

                        btOrderCancel.IsVisible = false;
                        btOrderEdit.IsVisible = false;
                        btDivFee.IsVisible = false;
                        slFinding.IsVisible = false;
                        slRunDelayWarning.IsVisible = false;
                        slRunSure.IsVisible = false;
                        slFinished.IsVisible = true;
                        slNoticeBanner.IsVisible = false;
                        // Only the pin labelled as the driver is removed; if none matches,
                        // FirstOrDefault gives null and Remove is called with null.
                        myMap.Pins.Remove(this.myMap.Pins.Where(p => p.Label.Equals("기사님")).FirstOrDefault());
                        // Destination coordinates are stored as integers scaled by 360000 per
                        // degree, so 45360000 becomes 126.0.
                        myMap.MoveCamera(CameraUpdateFactory.NewPositionZoom(new Position(OrderInfo.도착지LAT / 360000d, OrderInfo.도착지LON / 360000d), 17));

                        stateText = "배송이 완료되었습니다!";
                        subText = "이용해주셔서 감사합니다!";
                        lbFinalFee.Text = string.Format("최종요금 {0:n0}원", this.m_CurRunFee);
                        lbMileage.Text = string.Format("적립금 +{0:n0}원", OrderInfo.차량종류.CalcTruckVanMileage(this.m_CurRunFee));
                        SetAnimationInvisible();
                        break;

                    case EOrderStatus.Reserved:
                        btOrderCancel.IsVisible = true;
                        btOrderEdit.IsVisible = true;
                        btDivFee.IsVisible = false;
                        slFinding.IsVisible = false;
                        slRunDelayWarning.IsVisible = false;
                        slRunSure.IsVisible = false;
                        slNoticeBanner.IsVisible = false;
                        stateText = "예약시간 1시간전에 배차를 시작합니다.";
                        // DateTime.Parse throws on a malformed pickup time; the exception escapes
                        // the try block below because it is raised before it.
                        subText = string.Format("{0:M\\/d(ddd) tt h:mm} 픽업 예정입니다.", System.DateTime.Parse(OrderInfo.픽업일시));
                        break;
                        
                    case EOrderStatus.Canceled:
                        btOrderCancel.IsVisible = false;
                        btOrderEdit.IsVisible = false;
                        btDivFee.IsVisible = false;
                        slFinding.IsVisible = false;
                        slRunDelayWarning.IsVisible = false;
                        slRunSure.IsVisible = false;
                        slFinished.IsVisible = false;
                        slNoticeBanner.IsVisible = false;
                        stateText = "주문하신 오더가 취소 되었습니다.";
                        subText = "다음 기회에 이용 부탁드립니다.";
                        lbStatus.TextColor = (Color)Application.Current.Resources["colorTextBase"];
                        SetAnimationInvisible();
                        break;

                    case EOrderStatus.Pending:
                        btOrderCancel.IsVisible = false;
                        btOrderEdit.IsVisible = false;
                        btDivFee.IsVisible = false;
                        slFinding.IsVisible = false;
                        slRunDelayWarning.IsVisible = false;
                        slRunSure.IsVisible = false;
                        slFinished.IsVisible = false;
                        slNoticeBanner.IsVisible = false;
                        stateText = "주문하신 오더가 보류중입니다.";
                        subText = "잠시후에 다시 확인바랍니다.";
                        lbStatus.TextColor = (Color)Application.Current.Resources["colorTextBase"];
                        SetAnimationInvisible();
                        break;

                    case EOrderStatus.Unknown:
                        btOrderCancel.IsVisible = false;
                        btOrderEdit.IsVisible = false;
                        btDivFee.IsVisible = false;
                        slFinding.IsVisible = false;
                        slRunDelayWarning.IsVisible = false;
                        slRunSure.IsVisible = false;
                        slFinished.IsVisible = false;
                        slNoticeBanner.IsVisible = false;
                        stateText = "오더 상태가 확인되지 않습니다.";
                        subText = "잠시후 다시 확인바랍니다.";
                        SetAnimationInvisible();
                        break;



                    case EOrderStatus.Finding:
                        btOrderCancel.IsVisible = !m_IsDestCust;
                        btOrderEdit.IsVisible = !m_IsDestCust;
                        btDivFee.IsVisible = false;     // 재배차 중에는 찾는 애니로 다시 보여야 한다.
                        slFinding.IsVisible = true;
                        slRunDelayWarning.IsVisible = false;
                        slRunSure.IsVisible = false;
                        slNoticeBanner.IsVisible = false;
                        SetAnimationFinding();
                        // Finding returns before the status text loop, so no state or sub text is
                        // cycled while the finding panel and animation are shown.
                        return;

                    case EOrderStatus.RunDelay:
                        btOrderCancel.IsVisible = !m_IsDestCust;
                        btOrderEdit.IsVisible = !m_IsDestCust;
                        btDivFee.IsVisible = false;
                        slFinding.IsVisible = false;
                        slRunDelayWarning.IsVisible = !m_IsDestCust;
                        slRunSure.IsVisible = false;
                        // slChangeFee is only turned on here; no other case in this method hides
                        // it.
                        slChangeFee.IsVisible = true;        // 배차지연시 1회동안만 뜬다.
                        Common.SnackBar("배차가 지연되고 있어요..요금 조정으로 배차확률을 좀 더 높일 수 있습니다.", 5000);
                        SetAnimationFinding();
                        // RunDelay shows its warning for ten seconds and then falls back to
                        // Finding, unless a later status has cancelled cts_Status meanwhile.
                        try
                        {
                            await Task.Delay(10000, cts_Status.Token);
                        }
                        catch (TaskCanceledException)
                        {
                            return;
                        }
                        finally
                        {
                            tcs_Status?.TrySetResult(true);
                        }
                        ChangeStatusUI(EOrderStatus.Finding);
                        return;

                }

                // A destination customer never gets cancel or edit buttons or the delay warning,
                // whatever the case above set.
                if (m_IsDestCust)
                {
                    btOrderCancel.IsVisible = false;
                    btOrderEdit.IsVisible = false;
                    slRunDelayWarning.IsVisible = false;
                }

                try
                {
                    // The loop runs only while cts_Status exists and is not cancelled; if
                    // cts_Status is null the texts are never shown and tcs_Status is completed at
                    // once.
                    while (cts_Status?.IsCancellationRequested == false)
                    {
                        await lbStatus.FadeTo(0, 500);
                        lbStatus.Text = stateText;
                        await lbStatus.FadeTo(1, 500);

                        // Cancelling cts_Status ends the loop here with TaskCanceledException
                        // rather than at the loop check.
                        await Task.Delay(INTERVAL_ALLOCATION_STATUS, cts_Status.Token);

                        // An empty or blank sub text leaves only the state text repeating.
                        if (!string.IsNullOrWhiteSpace(subText))
                        {
                            await lbStatus.FadeTo(0, 500);
                            lbStatus.Text = subText;
                            await lbStatus.FadeTo(1, 500);

                            await Task.Delay(INTERVAL_ALLOCATION_STATUS, cts_Status.Token);
                        }
                    }

                    // tcs_Status is completed on both normal exit and cancellation, so code
                    // awaiting it can tell the status loop has stopped before starting another.
                    tcs_Status?.TrySetResult(true);
                }
                catch (TaskCanceledException)
                {
                    tcs_Status?.TrySetResult(true);
                }
                catch (Exception ex)            // 들어오지 않는다. 상태창이 닫히면서 비동기 FadeTo가 오동작한다. TaskCanceledException가 일어난다.
                {
                }
            });
        }
    }
}
