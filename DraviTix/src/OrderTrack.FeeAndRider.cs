/*
 * Handles the customer's fee actions on an order-tracking page and polls the rider's position for
 * its map. A payment split updates the existing order on the server, then re-reads it, and when
 * both parts are non-zero it inserts a second order for the cash part. Fee changes go through
 * App.SignalRService. AdjustFeeDetail_Tapped only stages m_NewRunFee and m_NewConnFee, which
 * RequestChangeFee_Tapped later sends and compares against m_CurRunFee and OrderInfo.탁송료. The
 * timer handler calls RiderRealTime, which picks a status and a position and passes the position
 * to ChangeRiderMap.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.StoreReview;
using Xamarin.Forms.GoogleMaps;
using SQLite;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using DraviTix.Model;
using Common_QuickStd;
using System.Timers;

using Timer = System.Timers.Timer;
using Color = Xamarin.Forms.Color;
using Position = Xamarin.Forms.GoogleMaps.Position;

namespace DraviTix
{
    public partial class OrderTrack : ContentPage
    {
        /// <summary>
        /// Splits OrderInfo.전체금액 into a credit part and a cash part chosen in a slide popup. The
        /// existing order is updated to hold the credit part, and a new order is created for the
        /// cash part. When either part is zero, the whole amount is switched to one payment type
        /// and no new order is made. Every server failure shows a toast and is also sent to Slack;
        /// none of the failure paths undo earlier server changes.
        /// </summary>
        async void OrderDivFee_Clicked(object sender, EventArgs e)
        {
            // Once a split or a switch has succeeded, canDivFee is set to false, so later taps
            // only hide the button and return.
            if (!canDivFee)
            {
                Common.Toast("분할요청이 불가합니다.", EToastDuration.SHORT);
                btDivFee.IsVisible = false;
                return;
            }

            // Orders whose 기사타입 starts with "트럭" are refused before the button is disabled, so no
            // re-enable is needed on this path.
            if (OrderInfo.기사타입.StartsWith("트럭"))
            {
                Common.Toast("트럭기사는 분할요청이 불가합니다.", EToastDuration.SHORT);
                return;
            }

            // A zero total is refused here, so the popup below is always given a non-zero amount
            // to split.
            if (OrderInfo.전체금액 == 0)
            {
                Common.Toast("마일리지 결제건은 분할요청이 불가합니다.", EToastDuration.SHORT);
                return;
            }

            (sender as View).IsEnabled = false;

            // The popup returns a nullable value; null means the user cancelled, and the value is
            // the credit part of the total.
            var divPopup = new SlideFeeDivView(OrderInfo.전체금액, OrderInfo.요금구분);
            var divFee = await divPopup.Show();
            // This is the only early return after the sender was disabled that does not go through
            // the shared re-enable at the end, so it re-enables the sender itself.
            if (!divFee.HasValue)
            {
                Common.Toast("분할결제 취소", EToastDuration.SHORT);

                (sender as View).IsEnabled = true;
                return;
            }

            // Example: a total of 30,000 with creditFee 10,000 gives cashFee 20,000. The memo then
            // reads "[분할] 신용:10,000 + 착불:20,000 = 합계:30,000".
            var creditFee = divFee.Value;
            var cashFee = OrderInfo.전체금액 - creditFee;

            // These defaults are for a real split: the existing order keeps only the credit amount
            // under pay code "3".
            string payGbnUpdate = "3";
            double feeUpdate = creditFee;
            string newMemo = string.Format("[분할] 신용:{0:n0} + 착불:{1:n0} = 합계:{2:n0}", creditFee, cashFee, OrderInfo.전체금액);
            // When one part is zero, the existing order takes the whole total. A zero credit part
            // sends code "2", and a zero cash part sends code "3". The branch at 108 repeats this
            // check to skip creating a new order.
            if (creditFee == 0)
            {
                // 전액 변경
                payGbnUpdate = "2";
                feeUpdate = OrderInfo.전체금액;
                newMemo = "[변경] 신용 -> 착불";
            }
            else if (cashFee == 0)
            {
                // 전액 변경
                payGbnUpdate = "3";
                feeUpdate = OrderInfo.전체금액;
                newMemo = "[변경] 착불 -> 신용";
            }

            // Both charges are the fee times RateChargeNormal, truncated by the int cast. With a
            // rate of 0.8, 10,000 gives 8,000 and 20,000 gives 16,000; cashCharge is used only for
            // the new order.
            int chargedFee = (int)(feeUpdate * App.ConfigManager.MyConfig.RateChargeNormal);
            int cashCharge = (int)(cashFee * App.ConfigManager.MyConfig.RateChargeNormal);

            // The arguments are positional. The fee slots get feeUpdate, three zeros, feeUpdate
            // twice as int, and then chargedFee. The pay code is payGbnUpdate, the memo is
            // newMemo, the slot after 문자사절 is an empty string, and the last argument is the local
            // time formatted yyyyMMddHHmmss.
            var updateOrderPure = MySynetec.CreateUpdateOrderPureTable(OrderInfo.오더번호, (int)OrderInfo.고객코드, OrderInfo.고객명, OrderInfo.전화번호, OrderInfo.고객부서명, OrderInfo.고객담당자, (int)OrderInfo.출발지고객코드, OrderInfo.출발지고객, OrderInfo.출발지전화번호, OrderInfo.출발지부서명, OrderInfo.출발지담당직위, OrderInfo.출발지시도, OrderInfo.출발지군구, OrderInfo.출발지동명, OrderInfo.출발지리, (int)OrderInfo.출발지LON, (int)OrderInfo.출발지LAT, OrderInfo.출발지위치, (int)OrderInfo.도착지고객코드, OrderInfo.도착지고객, OrderInfo.도착지전화번호, OrderInfo.도착지부서, OrderInfo.도착지담당자, OrderInfo.도착지시도, OrderInfo.도착지군구, OrderInfo.도착지동명, OrderInfo.도착지리, (int)OrderInfo.도착지LON, (int)OrderInfo.도착지LAT, OrderInfo.도착지위치, OrderInfo.직접입력구분, feeUpdate, 0, 0, 0, (int)feeUpdate, (int)feeUpdate, chargedFee, OrderInfo.전화번호2, OrderInfo.출발지전화번호2, OrderInfo.도착지전화번호2, OrderInfo.상태, OrderInfo.오더구분, newMemo, OrderInfo.SMS번호, OrderInfo.문자사절, "", OrderInfo.탁송구분, OrderInfo.지정여부, OrderInfo.수수료무, OrderInfo.공유여부, OrderInfo.출도착거리, payGbnUpdate, OrderInfo.물품종류, OrderInfo.자동대기, OrderInfo.차량종류, OrderInfo.화물차량종류, OrderInfo.차중량, OrderInfo.긴급구분, OrderInfo.배송구분, OrderInfo.계산서발행구분, OrderInfo.차량톤수, OrderInfo.당일택배, OrderInfo.구간요금사용구분, OrderInfo.배차거리, OrderInfo.오더처리율, OrderInfo.세금계산서구분, OrderInfo.공유2차, OrderInfo.마일리지사용구분, OrderInfo.트럭구분, (int)OrderInfo.기사코드, (int)OrderInfo.기사회원사코드, OrderInfo.기사콜센타코드, OrderInfo.주선사기사ID, OrderInfo.기사전화, OrderInfo.기사사업자번호, OrderInfo.차량번호, OrderInfo.예약구분, OrderInfo.픽업일시, (int)OrderInfo.예약해제시간, OrderInfo.출발지동코드, OrderInfo.도착지동코드, DateTime.Now.ToString("yyyyMMddHHmmss"));

            // 기존오더 수정
            if (await App.RestService.UpdateOrderToday(updateOrderPure))
            {
                // The second argument true is also passed by the other GetOrderInfo call below. If
                // the re-read returns null, the condition that follows is false, and the flow
                // continues as though the row matched.
                var orderInfoNew = await App.RestService.GetOrderInfo(OrderInfo.오더번호.ToString(), true);
                // The request counts as failed when either the pay code or the total differs
                // from what was sent; only a server row matching both is accepted.
                if (orderInfoNew != null && (orderInfoNew.요금구분 != payGbnUpdate || orderInfoNew.전체금액 != feeUpdate))
                {
                    // The update call has already succeeded on the server at this point, and
                    // nothing here reverts it.
                    Common.Toast("분할결제 요청이 실패했습니다.", EToastDuration.SHORT);
                    (sender as View).IsEnabled = true;
                    return;
                }

                // 기사에게 전화연결
                var riderInfo = new ConnectRiderInfo()
                {
                    RiderName = OrderInfo.주선사기사ID.ExtractRiderName(),
                    RiderPhone = OrderInfo.기사전화.RemoveHyphen(),
                    StartDong = OrderInfo.출발지동명.ToSingleDong(),
                    DestDong = OrderInfo.도착지동명.ToSingleDong()
                };

                // In the whole-amount branch, only the local OrderInfo changes and the rider is
                // called with PayChanged. The server row was already updated above.
                if (creditFee == 0 || cashFee == 0)
                {
                    // 전액 변경이면, 기존 오더로 재배차

                    // 버튼 숨김
                    btDivFee.IsVisible = false;
                    canDivFee = false;

                    // Chained assignments give 기사금액, 기본요금 and 전체금액 the same value, feeUpdate. The
                    // other components are zeroed so the local copy is a single flat fee.
                    OrderInfo.기사금액 = OrderInfo.기본요금 = OrderInfo.전체금액 = feeUpdate;
                    OrderInfo.할인금액 = OrderInfo.탁송료 = OrderInfo.추가요금 = OrderInfo.기사처리비 = 0;
                    OrderInfo.요금구분 = payGbnUpdate;
                    OrderInfo.메모 = newMemo;

                    Common.Feedback();
                    Common.Toast("전액 변경되었습니다.", EToastDuration.SHORT);

                    // A failed call to the rider is reported only through Slack, with the dong
                    // names, rider and sErrorMsg. The change still counts as done on screen.
                    if (!await App.RestService.ConnectCallRider(riderInfo, ECallRiderType.PayChanged))
                    {
                        string slackText = $"[{riderInfo.StartDong}-{riderInfo.DestDong}] {riderInfo.RiderName}({riderInfo.RiderPhone}) 결제변경 전화실패!\n({App.RestService.sErrorMsg})";
                        App.RestService.SendSlack("분할요청", slackText);
                    }
                }
                else
                {
                    // The new order carries the cash part. It uses cashFee and cashCharge, status
                    // "11", pay code "2" and the original 오더메모, and it has no trailing timestamp
                    // argument, unlike the update table above.
                    var insertOrderPure = MySynetec.CreateSaveOrderPureTable((int)OrderInfo.고객코드, OrderInfo.고객명, OrderInfo.전화번호, OrderInfo.고객부서명, OrderInfo.고객담당자, (int)OrderInfo.출발지고객코드, OrderInfo.출발지고객, OrderInfo.출발지전화번호, OrderInfo.출발지부서명, OrderInfo.출발지담당직위, OrderInfo.출발지시도, OrderInfo.출발지군구, OrderInfo.출발지동명, OrderInfo.출발지리, (int)OrderInfo.출발지LON, (int)OrderInfo.출발지LAT, OrderInfo.출발지위치, (int)OrderInfo.도착지고객코드, OrderInfo.도착지고객, OrderInfo.도착지전화번호, OrderInfo.도착지부서, OrderInfo.도착지담당자, OrderInfo.도착지시도, OrderInfo.도착지군구, OrderInfo.도착지동명, OrderInfo.도착지리, (int)OrderInfo.도착지LON, (int)OrderInfo.도착지LAT, OrderInfo.도착지위치, OrderInfo.직접입력구분, cashFee, 0, 0, 0, (int)cashFee, (int)cashFee, cashCharge, OrderInfo.전화번호2, OrderInfo.출발지전화번호2, OrderInfo.도착지전화번호2, "11", OrderInfo.오더구분, newMemo, OrderInfo.SMS번호, OrderInfo.문자사절, OrderInfo.오더메모, OrderInfo.탁송구분, OrderInfo.지정여부, OrderInfo.수수료무, OrderInfo.공유여부, OrderInfo.출도착거리, "2", OrderInfo.물품종류, OrderInfo.자동대기, OrderInfo.차량종류, OrderInfo.화물차량종류, OrderInfo.차중량, OrderInfo.긴급구분, OrderInfo.배송구분, OrderInfo.계산서발행구분, OrderInfo.차량톤수, OrderInfo.당일택배, OrderInfo.구간요금사용구분, OrderInfo.배차거리, OrderInfo.오더처리율, OrderInfo.세금계산서구분, OrderInfo.공유2차, OrderInfo.마일리지사용구분, OrderInfo.트럭구분, (int)OrderInfo.기사코드, (int)OrderInfo.기사회원사코드, OrderInfo.기사콜센타코드, OrderInfo.주선사기사ID, OrderInfo.기사전화, OrderInfo.기사사업자번호, OrderInfo.차량번호, OrderInfo.예약구분, OrderInfo.픽업일시, (int)OrderInfo.예약해제시간, OrderInfo.출발지동코드, OrderInfo.도착지동코드);

                    // 오더추가로 분할결제 요청
                    var result = await App.RestService.InsertOrderToday(insertOrderPure);
                    // A non-null result is the new order's number, which is used below to fetch
                    // that order and change its status.
                    if (result != null)
                    {
                        // 버튼 숨김
                        btDivFee.IsVisible = false;
                        canDivFee = false;

                        // After a split, the local total becomes the credit part only. With the
                        // example numbers, 전체금액 drops from 30,000 to 10,000.
                        OrderInfo.기사금액 = OrderInfo.기본요금 = OrderInfo.전체금액 = feeUpdate;
                        OrderInfo.할인금액 = OrderInfo.탁송료 = OrderInfo.추가요금 = OrderInfo.기사처리비 = 0;
                        OrderInfo.요금구분 = payGbnUpdate;
                        OrderInfo.메모 = newMemo;

                        Common.Feedback();
                        Common.Toast("분할결제로 변경되었습니다.", EToastDuration.SHORT);

                        // The rider is called with PayDivided before the new order's status is
                        // changed, so a failure in the status step does not stop the call.
                        if (!await App.RestService.ConnectCallRider(riderInfo, ECallRiderType.PayDivided))
                        {
                            string slackText = $"[{riderInfo.StartDong}-{riderInfo.DestDong}] {riderInfo.RiderName}({riderInfo.RiderPhone}) 분할결제 전화실패!\n({App.RestService.sErrorMsg})";
                            App.RestService.SendSlack("분할요청", slackText);
                        }

                        // 신규 오더접수
                        var orderInfo = await App.RestService.GetOrderInfo(result, true);
                        // When the new order cannot be read back, its status change is skipped and
                        // nothing is reported.
                        if (orderInfo != null)
                        {
                            // The new order is moved to status "12". A failure is sent to Slack
                            // only, and the user sees no toast for it.
                            if (!await App.RestService.ChangeOrderStatus(orderInfo, "12"))
                            {
                                string slackText = $"[{OrderInfo.고객명}]:{OrderInfo.출발지동명} → {OrderInfo.도착지동명} 운행상태 변경실패! ({OrderInfo.오더번호})\n{App.RestService.sErrorMsg}";
                                App.RestService.SendSlack("분할요청", slackText);
                            }

                        }
                    }
                    else
                    {
                        // At this point the existing order already holds only the credit part on
                        // the server, but no cash order exists. The Slack message with newMemo is
                        // the only record of the amounts.
                        Common.Toast("분할결제 요청이 실패했습니다.", EToastDuration.SHORT);

                        string slackText = $"[{OrderInfo.고객명}]:{OrderInfo.출발지동명} → {OrderInfo.도착지동명} 신규오더 등록실패! ({OrderInfo.오더번호})\n{newMemo}";
                        App.RestService.SendSlack("분할요청", slackText);
                    }
                }
            }
            else
            {
                // The update itself failed, so neither the local OrderInfo nor the button state
                // has changed.
                Common.Toast("분할결제 요청이 실패했습니다.", EToastDuration.SHORT);

                string slackText = $"[{OrderInfo.고객명}]:{OrderInfo.출발지동명} → {OrderInfo.도착지동명} 오더수정 실패! ({OrderInfo.오더번호})\n{newMemo}";
                App.RestService.SendSlack("분할요청", slackText);
            }

            (sender as View).IsEnabled = true;
        }


        /// <summary>
        /// A value of zero or less means delay alerts are refused; otherwise the text shows the
        /// minutes, e.g. 10 gives "10분마다 지연알림".
        /// </summary>
        string GetIntervalString()
        {
            if (m_RunDelayInterval <= 0)
            {
                return "지연알림 거부중";
            }

            return $"{m_RunDelayInterval}분마다 지연알림";
        }

        /// <summary>
        /// The server is asked first, and the field and label change only after it confirms.
        /// </summary>
        async void ChangeRunDelayInterval_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            // A negative return from the picker is treated as a cancel, and nothing is sent.
            var popupPicker = new PopupPicker("지연알림 변경", PopupPickerData.TimePickerData, 0);
            var interval = await popupPicker.Show();
            if (interval >= 0)
            {
                // m_RunDelayInterval is also re-sent after every successful fee change, so the
                // confirmed value must be stored here.
                if (await App.SignalRService.RunDelay_SetInterval_Cust(SeqNumber, interval))
                {
                    m_RunDelayInterval = interval;
                    lbRunDelayInterval.Text = GetIntervalString();

                    Common.Toast("지연알림 변경이 완료되었습니다.", EToastDuration.SHORT);
                }
                else
                {
                    Common.Toast("지연알림 변경이 실패하였습니다.", EToastDuration.SHORT);
                }
            }

            (sender as View).IsEnabled = true;
        }

        /// <summary>
        /// Edits all four fee parts in one popup and sends them right away, with no separate
        /// staging step as in AdjustFeeDetail_Tapped. Customers flagged by m_IsDestCust are refused
        /// before the sender is disabled.
        /// </summary>
        async void FastChangeFee_Tapped(object sender, EventArgs e)
        {
            if (m_IsDestCust)
            {
                Common.Toast("요금변경은 의뢰하신 고객님만 가능합니다.", EToastDuration.SHORT);
                return;
            }

            (sender as View).IsEnabled = false;

            // Fee changes are blocked only when allocation tracking is active (allocStatus and
            // cts_Alloc both set) and a driver name is recorded in sLastRunDriver.
            if (allocStatus != null && cts_Alloc != null && !string.IsNullOrEmpty(allocStatus.sLastRunDriver))
            {
                Common.Toast("오더를 열람중인 기사님이 있습니다. 잠시후 다시 시도해주세요.", EToastDuration.SHORT);
                (sender as View).IsEnabled = true;
                return;
            }

            var feeView = new SlideFeeView(OrderInfo);
            var fees = await feeView.Show();
            // A result with all four values zero is treated as a cancel.
            if (fees.Item1 != 0 || fees.Item2 != 0 || fees.Item3 != 0 || fees.Item4 != 0)
            {
                // The run-fee difference is base plus extra minus discount minus the current run
                // fee. Example: 20,000 + 3,000 − 1,000 − 20,000 = 2,000.
                int diffRunFee = fees.Item1 + fees.Item2 - fees.Item3 - m_CurRunFee;
                int diffConnectFee = fees.Item4 - (int)OrderInfo.탁송료;
                if (diffRunFee == 0 && diffConnectFee == 0)
                {
                    Common.Toast("요금값이 변경되지 않았습니다.", EToastDuration.SHORT);
                }
                else
                {
                    indicator.IsVisible = true;

                    // This equals Item1 + Item2 − Item3, the new run fee before 탁송료; with the
                    // example, 22,000.
                    int chargedFee = (int)(m_CurRunFee + diffRunFee);
                    int nMember = 0;

                    // For 긴급구분 "M", only chargedFee is sent, and the four component slots are
                    // zero. Locally only 기사금액 changes, and the mileage is adjusted.
                    if (OrderInfo.긴급구분 == "M")
                    {
                        // 즉시배차는 추가금액만 반영
                        if (await App.SignalRService.Order_Req_ChangeFee(SeqNumber, 0, 0, 0, 0, 0, chargedFee, nMember, OrderInfo.차량종류, OrderInfo.긴급구분))
                        {
                            OrderInfo.기사금액 = chargedFee;

                            m_CurRunFee = chargedFee;

                            // The next suggested fee is the current fee plus a unit that depends
                            // on the car type and the fee. If the unit were 1,000, a fee of 22,000
                            // would suggest 23,000.
                            int nFeeUnit = CarType.GetRunDelayFeeUnit(OrderInfo.차량종류.CodeToECarType(), m_CurRunFee);
                            m_NewRunFee = m_CurRunFee + nFeeUnit;

                            // The local mileage drops by the difference; a negative difference
                            // raises it instead.
                            AppShell.Instance.VM.Mileage -= diffRunFee;

                            ChangeFeeUI();

                            // After a fee change, the status view goes back to Finding.
                            ChangeStatusUI(EOrderStatus.Finding);

                            // 지연알림
                            if (m_RunDelayInterval > 0)
                            {
                                // The stored interval is sent again after the fee change, and the
                                // result of that call is ignored.
                                await App.SignalRService.RunDelay_SetInterval_Cust(SeqNumber, m_RunDelayInterval);
                            }


                            Common.Feedback();
                        }
                        else
                        {
                            Common.Toast("요금변경 요청이 실패했습니다.", EToastDuration.SHORT);
                        }
                    }
                    else
                    {
                        // This path sends all four parts as chosen. The order's total is rebuilt
                        // from them only after the server accepts.
                        if (await App.SignalRService.Order_Req_ChangeFee(SeqNumber, (int)fees.Item1, (int)fees.Item2, (int)fees.Item3, (int)fees.Item4, 0, 0, nMember, OrderInfo.차량종류, OrderInfo.긴급구분))
                        {
                            OrderInfo.기본요금 = fees.Item1;
                            OrderInfo.추가요금 = fees.Item2;
                            OrderInfo.할인금액 = fees.Item3;
                            OrderInfo.탁송료 = fees.Item4;
                            // Example: 20,000 + 3,000 − 1,000 + 5,000 = 27,000, and 기사금액 is set to
                            // the same value.
                            OrderInfo.전체금액 = OrderInfo.기본요금 + OrderInfo.추가요금 - OrderInfo.할인금액 + OrderInfo.탁송료;
                            OrderInfo.기사금액 = OrderInfo.전체금액;

                            m_CurRunFee = chargedFee;

                            int nFeeUnit = CarType.GetRunDelayFeeUnit(OrderInfo.차량종류.CodeToECarType(), m_CurRunFee);
                            m_NewRunFee = m_CurRunFee + nFeeUnit;
                            // Setting m_NewConnFee to the new 탁송료 keeps the connect difference at
                            // zero for a later RequestChangeFee_Tapped.
                            m_NewConnFee = (int)OrderInfo.탁송료;

                            ChangeFeeUI();

                            ChangeStatusUI(EOrderStatus.Finding);

                            // 지연알림
                            if (m_RunDelayInterval > 0)
                            {
                                await App.SignalRService.RunDelay_SetInterval_Cust(SeqNumber, m_RunDelayInterval);
                            }

                            Common.Feedback();
                        }
                        else
                        {
                            Common.Toast("요금변경 요청이 실패했습니다.", EToastDuration.SHORT);
                        }
                    }

                    // The indicator is hidden after both success and failure; it is never shown on
                    // the no-change path.
                    indicator.IsVisible = false;
                }
            }

            (sender as View).IsEnabled = true;
        }

        /// <summary>
        /// Sends the fee staged in m_NewRunFee and m_NewConnFee, either from AdjustFeeDetail_Tapped
        /// or from the suggestion computed after the last change.
        /// </summary>
        async void RequestChangeFee_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            if (allocStatus != null && cts_Alloc != null && !string.IsNullOrEmpty(allocStatus.sLastRunDriver))
            {
                Common.Toast("오더를 열람중인 기사님이 있습니다. 잠시후 다시 시도해주세요.", EToastDuration.SHORT);
                (sender as View).IsEnabled = true;
                return;
            }

            // The fee panel is hidden while the request runs. It is shown again on no change, on a
            // mileage shortfall or on failure, and stays hidden after a success.
            slChangeFee.IsVisible = false;

            // Example: a staged 23,000 against a current 22,000 gives a difference of 1,000.
            int diffRunFee = m_NewRunFee - m_CurRunFee;
            int diffConnectFee = m_NewConnFee - (int)OrderInfo.탁송료;
            if (diffRunFee == 0 && diffConnectFee == 0)
            {
                slChangeFee.IsVisible = true;
                Common.Toast("요금값이 변경되지 않았습니다.", EToastDuration.SHORT);
            }
            else
            {
                indicator.IsVisible = true;

                int chargedFee = m_NewRunFee;
                int nMember = 0;

                // For 긴급구분 "M", the difference must be covered by the local mileage. A negative
                // difference always passes this check.
                if (OrderInfo.긴급구분 == "M")
                {
                    // 마일리지 충분한지 확인
                    if (AppShell.Instance.VM.Mileage < diffRunFee)
                    {
                        // Each field changed earlier in this method is restored by hand here,
                        // because this return skips the shared cleanup at the end.
                        Common.Toast("요금추가 마일리지가 부족합니다.", EToastDuration.SHORT);
                        (sender as View).IsEnabled = true;
                        indicator.IsVisible = false;
                        slChangeFee.IsVisible = true;
                        return;
                    }

                    // 즉시배차는 추가금액만 반영
                    if (await App.SignalRService.Order_Req_ChangeFee(SeqNumber, 0, 0, 0, 0, 0, chargedFee, nMember, OrderInfo.차량종류, OrderInfo.긴급구분))
                    {
                        OrderInfo.기사금액 = chargedFee;

                        m_CurRunFee = chargedFee;

                        int nFeeUnit = CarType.GetRunDelayFeeUnit(OrderInfo.차량종류.CodeToECarType(), m_CurRunFee);
                        m_NewRunFee = m_CurRunFee + nFeeUnit;

                        AppShell.Instance.VM.Mileage -= diffRunFee;

                        ChangeFeeUI();

                        ChangeStatusUI(EOrderStatus.Finding);

                        // 지연알림
                        if (m_RunDelayInterval > 0)
                        {
                            await App.SignalRService.RunDelay_SetInterval_Cust(SeqNumber, m_RunDelayInterval);
                        }


                        Common.Feedback();
                    }
                    else
                    {
                        Common.Toast("요금변경 요청이 실패했습니다.", EToastDuration.SHORT);
                        slChangeFee.IsVisible = true;
                    }
                }
                else
                {
                    // Outside "M", the difference is folded into one component. A rise is added to
                    // 추가요금 and a drop to 할인금액; 기본요금 is sent unchanged. Example: a difference of
                    // −2,000 on a 할인금액 of 1,000 sends 3,000.
                    int newPlusFee = (int)OrderInfo.추가요금;
                    int newMinusFee = (int)OrderInfo.할인금액;
                    if (diffRunFee > 0)
                    {
                        newPlusFee = newPlusFee + diffRunFee;
                    }
                    else if (diffRunFee < 0)
                    {
                        newMinusFee = newMinusFee - diffRunFee;
                    }

                    if (await App.SignalRService.Order_Req_ChangeFee(SeqNumber, (int)OrderInfo.기본요금, newPlusFee, newMinusFee, m_NewConnFee, 0, 0, nMember, OrderInfo.차량종류, OrderInfo.긴급구분))
                    {
                        if (diffRunFee > 0)
                        {
                            OrderInfo.추가요금 = newPlusFee;
                        }
                        else if (diffRunFee < 0)
                        {
                            OrderInfo.할인금액 = newMinusFee;
                        }

                        OrderInfo.탁송료 = m_NewConnFee;
                        // The total is taken from the staged run fee plus 탁송료, not re-summed from
                        // components: 23,000 + 5,000 = 28,000.
                        OrderInfo.전체금액 = chargedFee + m_NewConnFee;
                        OrderInfo.기사금액 = OrderInfo.전체금액;

                        // The current fee becomes the sent fee, so the next suggestion below is
                        // built from it.
                        m_CurRunFee = chargedFee;

                        int nFeeUnit = CarType.GetRunDelayFeeUnit(OrderInfo.차량종류.CodeToECarType(), m_CurRunFee);
                        m_NewRunFee = m_CurRunFee + nFeeUnit;

                        ChangeFeeUI();

                        ChangeStatusUI(EOrderStatus.Finding);

                        // 지연알림
                        if (m_RunDelayInterval > 0)
                        {
                            await App.SignalRService.RunDelay_SetInterval_Cust(SeqNumber, m_RunDelayInterval);
                        }

                        Common.Feedback();
                    }
                    else
                    {
                        Common.Toast("요금변경 요청이 실패했습니다.", EToastDuration.SHORT);
                        slChangeFee.IsVisible = true;
                    }
                }

                indicator.IsVisible = false;
            }

            (sender as View).IsEnabled = true;
        }

        /// <summary>
        /// Only stages new values and redraws the fee view; nothing is sent until
        /// RequestChangeFee_Tapped. The popup is kept in the slide field rather than in a local
        /// variable.
        /// </summary>
        async void AdjustFeeDetail_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            slide = new SlideFeeView(OrderInfo);
            var fees = await slide.Show();
            // A result with all four values zero counts as a cancel, and the staged values stay as
            // they were.
            if (fees.Item1 != 0 || fees.Item2 != 0 || fees.Item3 != 0 || fees.Item4 != 0)
            {
                // Example: 20,000 + 5,000 − 0 = 25,000 is staged as the run fee, and Item4 is
                // staged as the connect fee.
                m_NewRunFee = fees.Item1 + fees.Item2 - fees.Item3;
                m_NewConnFee = fees.Item4;

                ChangeFeeUI();
            }

            (sender as View).IsEnabled = true;
        }

        async void ContactRider_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            // The sender stays disabled until the popup is closed, so a second tap cannot open
            // another popup.
            var popup = new PopupContactRider(OrderInfo);
            await popup.Show();

            (sender as View).IsEnabled = true;
        }

        async void ContactCenter_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            // As with the rider contact, the sender is disabled while the popup is open.
            var popup = new PopupContactCenter();
            await popup.Show();

            (sender as View).IsEnabled = true;
        }

        async void ShowSign_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            // The signature image URL is built from the order number and loaded directly into an
            // Image shown in a one-button popup.
            string url = DraviTix.Util.TextExtensions.GetSignUrl(OrderInfo.오더번호.ToString());
            string title = "서명확인";
            var share = new Image()
            {
                Source = ImageSource.FromUri(new Uri(url)),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.Fill,
            };
            // The popup has zero padding and a height of 350, and the image uses Aspect.Fill, so
            // it is stretched to fill the space.
            var popup = new PopupAlert(title, share, isTwoButton: false, isLeftBtnTrue: false)
            {
                ContentPadding = new Thickness(0),
                ContentHeight = 350,
            };
            await popup.Show();

            (sender as View).IsEnabled = true;
        }

        /// <summary>
        /// Elapsed may run on a pool thread. The toasts, navigation and map updates reached from
        /// here are posted through Device.BeginInvokeOnMainThread.
        /// </summary>
        async void TimerChkRider_Elapsed(object sender, ElapsedEventArgs e)
        {
            await RiderRealTime(SeqNumber);
        }

        /// <summary>
        /// Finds the order's live state. It asks App.SignalRService for the run status first, and
        /// falls back to today's order list from App.RestService when there is no run data. Only
        /// the pickup and delivery stages change the UI, and each one sets isRunSureDone.
        /// </summary>
        async Task RiderRealTime(string seqNo)
        {
            // 배차확인

            var myRst = await App.SignalRService.GetRunStatus(seqNo);
            // A null result or a null m_objArr both lead to the REST fallback.
            if (myRst == null || (myRst.m_objArr == null))
            {
                var custOrders = await App.RestService.GetCustOrderToday(OrderInfo.고객코드.ToString());
                if (custOrders == null)
                {
                    // If today's list cannot be fetched at all, the page is popped and a toast is
                    // shown.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PopAsync();
                        Common.Toast("오더상세 정보를 받아올 수 없습니다. 잠시후 다시 확인바랍니다.", EToastDuration.SHORT);
                    });
                    return;
                }

                // Nothing is updated when the order is not in today's list.
                var orderData = custOrders.FirstOrDefault(o => o.SEQNO == OrderInfo.오더번호);
                if (orderData == null)
                {
                    return;
                }

                // The status is taken from the order row. Statuses other than 픽업중 and 배송중 leave
                // the UI and the map as they are.
                var status = orderData.GetStatusByOrderTime();
                if (status == "픽업중" || status == "배송중")
                {
                    // runStatus is cleared because this path has no run-matching data.
                    runStatus = null;

                    isRunSureDone = true;
                    if (status == "픽업중")
                    {
                        ChangeStatusUI(EOrderStatus.Pickuping);
                    }
                    else
                    {
                        // isPickupDone is set only for 배송중, and it is set before the status view
                        // changes.
                        isPickupDone = true;
                        ChangeStatusUI(EOrderStatus.Running);
                    }

                    // 운행UCODE로 기사 위치 추적
                    var riderPos = await App.RestService.GetRiderPosition(orderData.RIDERUCODE.ToString());
                    // A zero latitude or longitude is treated as no fix. Both values are cast to
                    // int before being passed on.
                    if (riderPos != null && riderPos.LAT != 0 && riderPos.LON != 0)
                    {
                        ChangeRiderMap((int)riderPos.LAT, (int)riderPos.LON);
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Common.Toast("기사님의 GPS 문제로 위치 조회가 실패했습니다.", EToastDuration.SHORT);
                        });
                    }
                }
            }
            else
            {
                // Only the first element of m_objArr is read.
                runStatus = MyCommon_RunStatus.FromObject(myRst.m_objArr[0]);

                // 운행매칭으로 기사 위치 추적
                isRunSureDone = true;
                // Only the TOPICKUP and TOFINISH trace modes update anything. m_bPickupGuess
                // chooses Running or Pickuping.
                if (runStatus.m_sTraceMode == "TOPICKUP" || runStatus.m_sTraceMode == "TOFINISH")
                {
                    if (runStatus.m_bPickupGuess)
                    {
                        isPickupDone = true;
                        ChangeStatusUI(EOrderStatus.Running);
                    }
                    else
                    {
                        ChangeStatusUI(EOrderStatus.Pickuping);
                    }

                    // As in the fallback path, a zero coordinate is treated as no fix and only a
                    // toast is shown.
                    if (runStatus.m_nDriverLatCur != 0 && runStatus.m_nDriverLonCur != 0)
                    {
                        ChangeRiderMap(runStatus.m_nDriverLatCur, runStatus.m_nDriverLonCur);
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Common.Toast("기사님의 GPS 문제로 위치 조회가 실패했습니다.", EToastDuration.SHORT);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Takes integer coordinates and divides each by 360000 to get degrees. Example: 13,500,000
        /// gives 37.5, and 45,360,000 gives 126.0.
        /// </summary>
        void ChangeRiderMap(int nLat, int nLon)
        {
            double latRider = nLat / 360000.0;
            double lonRider = nLon / 360000.0;

            Position riderPos = new Position(latRider, lonRider);

            Device.BeginInvokeOnMainThread(() =>
            {
                myMap.MoveCamera(CameraUpdateFactory.NewPosition(riderPos));

                // The first pin labelled "기사님" is removed before a new one is added, so each poll
                // moves the rider marker instead of adding another.
                myMap.Pins.Remove(myMap.Pins.Where(p => p.Label.Equals("기사님")).FirstOrDefault());
                // The same riderStream is reused on every call, so it is rewound to the start
                // before being read again for the pin icon.
                riderStream.Position = 0;
                myMap.Pins.Add(new Pin
                {
                    Label = "기사님",
                    Position = riderPos,
                    Icon = BitmapDescriptorFactory.FromStream(riderStream),
                });
            });
        }
    }
}
