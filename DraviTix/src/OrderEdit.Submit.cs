/*
 * Saves the changes made on the order edit screen. It uses one of two paths, chosen by the order's
 * current status code. For status "12", only the fee changes: the new fee goes to the SignalR
 * service, and the call is refused if the total did not change. For any other status, the payment
 * method is checked first (mileage balance, or the company credit limit), and the user must
 * confirm on a slide view. Then a MyCommon_IsOrder is built from the view model plus the unchanged
 * fields of the loaded order. Its dong text, memo and remark lines are adjusted, and it is sent by
 * REST (status "90") or SignalR (other statuses). The isRunning flag is shared across the whole
 * handler and blocks a second run while one is in progress.
 */
using Common_QuickStd;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using DraviTix.ETC;
using DraviTix.Util;
using DraviTix.Util.JsonModel;

namespace DraviTix
{
    public partial class OrderEdit
    {
        /// <summary>
        /// This is an async void event handler, so nothing awaits it. Exceptions from the awaited
        /// service calls are not caught here. Reaching the end resets isRunning, and each early
        /// return resets it first.
        /// </summary>
        private async void OnRegist(object sender, EventArgs e)
        {
            // Stops a repeated tap from starting a second submit while the awaited calls of the
            // first are still pending.
            if (this.isRunning)
            {
                return;
            }
            this.isRunning = true;

            // Status "12" sends only the fee. No route, remark or reservation data is built in
            // this branch.
            if (this.OrderInfo.상태 == "12")
            {
                // Comparing the stored order total with the edited total stops a change request
                // that would not alter anything. The guard is reset so the user can edit and try
                // again.
                if (this.OrderInfo.전체금액 == this.VM.TotalFee)
                {
                    Common.Toast("요금이 변경되지 않았습니다.");
                    this.isRunning = false;
                    return;
                }
                // The indicator is shown only after the unchanged-fee check, so that early exit
                // never shows it.
                this.indicator.IsVisible = true;
                // Mileage orders send one amount, VM.RunFee, in the seventh fee slot with the
                // other fee slots set to zero. Other payment types send basic, plus, minus and
                // connection fees instead. Both branches pass the order's stored car kind and
                // urgency value.
                if (this.VM.PayType.ID == EPayType.Mileage)
                {
                    bool flag = await App.SignalRService.Order_Req_ChangeFee(this.SeqNumber, 0, 0, 0, 0, 0, this.VM.RunFee, 0, this.OrderInfo.차량종류, this.OrderInfo.긴급구분);
                    if (flag)
                    {
                        // The run-delay interval is sent only after the fee change succeeds and
                        // only when it is positive. Zero or a negative value leaves the server
                        // setting as it was.
                        if (this.IntervalRunDelay > 0)
                        {
                            await App.SignalRService.RunDelay_SetInterval_Cust(this.SeqNumber, this.IntervalRunDelay);
                        }
                        Common.Feedback();
                        // The page is popped before the toast, so the message appears over the
                        // previous page.
                        await Navigation.PopAsync();
                        Common.Toast("요금이 변경되었습니다.");
                    }
                    else
                    {
                        // On failure the page stays open with the user's edits. The indicator is
                        // hidden below and the guard is cleared at the end of the method.
                        Common.Toast("요금변경 요청이 실패했습니다.");
                    }
                }
                else
                {
                    bool flag2 = await App.SignalRService.Order_Req_ChangeFee(this.SeqNumber, this.VM.BasicFee, this.VM.PlusFee, this.VM.MinusFee, this.VM.ConnFee, 0, 0, 0, this.OrderInfo.차량종류, this.OrderInfo.긴급구분);
                    if (flag2)
                    {
                        if (this.IntervalRunDelay > 0)
                        {
                            await App.SignalRService.RunDelay_SetInterval_Cust(this.SeqNumber, this.IntervalRunDelay);
                        }
                        Common.Feedback();
                        await Navigation.PopAsync();
                        Common.Toast("요금이 변경되었습니다.");
                    }
                    else
                    {
                        Common.Toast("요금변경 요청이 실패했습니다.");
                    }
                }
                this.indicator.IsVisible = false;
            }
            else
            {
                if (this.VM.PayType.ID == EPayType.Mileage)
                {
                    // The available balance is the user's current mileage plus the amount
                    // SelectTotalFee picks from this order's driver and total amounts. That amount
                    // is counted as available, because the new fee replaces it. The int cast
                    // truncates any fraction. Example: mileage 20,000 plus 15,000 gives 35,000, so
                    // a new total of 40,000 is refused.
                    int myMileage = (int)(AppShell.Instance.VM.Mileage +
                        this.OrderInfo.긴급구분.SelectTotalFee(this.OrderInfo.기사금액, this.OrderInfo.전체금액));
                    if (myMileage < this.VM.TotalFee)
                    {
                        // The guard is cleared before the alert is awaited, so the button works
                        // again while the alert is shown.
                        this.isRunning = false;
                        await DisplayAlert("마일리지 부족", $"보유 마일리지({myMileage:n0})가 요금({this.VM.TotalFee:n0})보다 적습니다.\n결제방법을 변경바랍니다.", "확인");
                        return;
                    }
                }
                else if (this.VM.PayType.ID == EPayType.Credit &&
                         AppShell.Instance.VM.CompLimitAmount > 0d)
                {
                    // The credit check runs only when the company has a positive limit. It starts
                    // from the amount used up to the previous day and adds today's orders fetched
                    // for the stored customer code.
                    double usedForThisMonth = AppShell.Instance.VM.CompUsedAmountAdayAgo;
                    // (오늘 한도 초과건 검사)
                    IEnumerable<OrderListData> compOrders = await App.RestService.GetCompOrderToday(Xamarin.Essentials.Preferences.Get("cust_code", "0"));
                    // Duplicates are removed with OrderListComparer before summing. Only orders
                    // whose fee type is "신용" and whose 형태 is not "M" count. If the fetch returns
                    // null, only the previous-day amount is used.
                    if (compOrders != null)
                        usedForThisMonth += compOrders.Distinct(new OrderListComparer()).Where(o => o.요금구분 == "신용" && o.형태 != "M").Sum(x => x.요금);
                    // This order's current fee is taken out of the used amount, because the edit
                    // replaces it. Example: limit 1,000,000, used 950,000 including this order's
                    // 30,000. That leaves 1,000,000 − 920,000 = 80,000, so a new total up to
                    // 80,000 passes and 80,001 fails.
                    if (AppShell.Instance.VM.CompLimitAmount - (usedForThisMonth - this.OrderInfo.긴급구분.SelectTotalFee(this.OrderInfo.기사금액, this.OrderInfo.전체금액)) < this.VM.TotalFee)
                    {
                        this.isRunning = false;
                        await DisplayAlert("이용한도초과", $"이용한도 초과입니다.\n(이번달 이용금액: {usedForThisMonth:n0}원)", "확인");
                        return;
                    }
                }

                // Only the first value of the tuple from Show() decides whether to continue. If
                // the user does not confirm, nothing is sent and the method falls through to clear
                // the guard.
                SlideConfirmView view = new SlideConfirmView(this.VM, isOrderEdit: true);
                (bool ok, bool _) = await view.Show();
                if (ok)
                {
                    // Route, contact, fee, car and pay fields come from the edited view model.
                    // Customer, rider, tax, share and SMS fields are copied unchanged from the
                    // loaded order. StartSiGuDong and DestSiGuDong are read at indexes 0, 1 and 3,
                    // so each must hold at least four entries. Coordinates are degrees × 360000
                    // truncated to int, for example 127.0 becomes 45,720,000. The memo is push
                    // token + "/@/INT" + a two-digit interval. A negative IntervalRunDelay falls
                    // back to the stored preference, default 10, giving "INT10"; an interval of 5
                    // gives "INT05". m_nRiderFee is set to the same total as m_nTotFee.
                    MyCommon_IsOrder orderInfo = new MyCommon_IsOrder
                    {
                        m_nS_CCode = this.VM.StartCCode.IntParse(),
                        m_sS_Name = this.VM.StartCustName.SelectNameOrDong(this.VM.StartSiGuDong),
                        m_sS_Tel = this.VM.ZeroToMyTel(this.VM.StartTelNum),
                        m_sS_Dept = this.VM.StartDeptName?.Trim(),
                        m_sS_Charge = this.VM.StartChargeName?.Trim(),
                        m_sS_SiDo = this.VM.StartSiGuDong[0],
                        m_sS_GuGun = this.VM.StartSiGuDong[1],
                        m_sS_Dong = this.VM.CheckDongName(this.VM.StartSiGuDong),
                        m_sS_Ri = this.VM.StartSiGuDong[3],
                        m_nS_LON = (int)(this.VM.StartPosition.Longitude * 360000d),
                        m_nS_LAT = (int)(this.VM.StartPosition.Latitude * 360000d),
                        m_sS_Locaton = $"{this.VM.StartAddress} / {this.VM.StartAddressExt?.Trim().CheckNewLineCharacter()}",
                        m_nD_CCode = this.VM.DestCCode.IntParse(),
                        m_sD_Name = this.VM.DestCustName.SelectNameOrDong(this.VM.DestSiGuDong),
                        m_sD_Tel = this.VM.ZeroToMyTel(this.VM.DestTelNum),
                        m_sD_Dept = this.VM.DestDeptName?.Trim(),
                        m_sD_Charge = this.VM.DestChargeName?.Trim(),
                        m_sD_SiDo = this.VM.DestSiGuDong[0],
                        m_sD_GuGun = this.VM.DestSiGuDong[1],
                        m_sD_Dong = this.VM.CheckDongName(this.VM.DestSiGuDong),
                        m_sD_Ri = this.VM.DestSiGuDong[3],
                        m_nD_LON = (int)(this.VM.DestPosition.Longitude * 360000d),
                        m_nD_LAT = (int)(this.VM.DestPosition.Latitude * 360000d),
                        m_sD_Locaton = $"{this.VM.DestAddress} / {this.VM.DestAddressExt?.Trim().CheckNewLineCharacter()}",
                        m_nBasicFee = this.VM.BasicFee,
                        m_nPlusFee = this.VM.PlusFee,
                        m_nMinusFee = this.VM.MinusFee,
                        m_nConnFee = this.VM.ConnFee,
                        m_nTotFee = this.VM.TotalFee,
                        m_nRiderFee = this.VM.TotalFee,
                        m_nRiderCharge = this.VM.RiderCharge,
                        m_sCarKind = ((int)this.VM.CarType.ID).ToString(),
                        m_sFeeGbn = ((int)this.VM.PayType.ID).ToString(),
                        m_sDeliverGbn = ((int)this.VM.CourseType.ID).ToString(),
                        m_sFast = this.VM.GetSFastValue(),
                        m_sItemType = this.VM.CarType.ID == ECarType.Auto ? this.VM.ItemType.Name : string.Empty,
                        m_sJukyo = null,
                        m_sOrderGbn = "3",
                        m_sCarWeight = "",
                        m_sCarType = null,
                        m_sOrdMemo = $"{Preferences.Get("fcm_token", null)}/@/INT{(this.IntervalRunDelay < 0 ? Preferences.Get("interval_in_app_run_delay", 10) : this.IntervalRunDelay):D2}",
                        m_sNewStatus = "10",
                        m_sReserveGbn = "1",
                        m_sRsvFreeTime = null,
                        m_nReserveFreeDtTime = 0,
                        m_dStDtDist = this.VM.TotalLength,
                        m_sTaxGbn = this.VM.IsTaxOrder ? "Y" : "N",
                        m_sDirectInput = this.VM.IsTaxOrder ? "N" : "Y",
                        m_dSeqNo = this.OrderInfo.오더번호,
                        m_nC_Code = (int)this.OrderInfo.고객코드,
                        m_sC_Name = this.OrderInfo.고객명,
                        m_sC_Mobile = this.OrderInfo.전화번호,
                        m_sC_Tel2 = this.OrderInfo.전화번호2,
                        m_sC_Dept = this.OrderInfo.고객부서명,
                        m_sC_Charge = this.OrderInfo.고객담당자,
                        m_sS_Tel2 = this.OrderInfo.출발지전화번호2,
                        m_sD_Tel2 = this.OrderInfo.도착지전화번호2,
                        m_sS_DongCode = this.OrderInfo.출발지동코드,
                        m_sD_DongCode = this.OrderInfo.도착지동코드,
                        m_nRiderMCode = this.OrderInfo.기사회원사코드.IntParse(),
                        m_sRiderCcCode = this.OrderInfo.기사콜센타코드,
                        m_nRiderCode = this.OrderInfo.기사코드.IntParse(),
                        m_sRiderName = this.OrderInfo.주선사기사ID,
                        m_sRiderTel = this.OrderInfo.기사전화,
                        m_sRiderCarNum = this.OrderInfo.차량번호,
                        m_sRiderBusiness = this.OrderInfo.기사사업자번호,
                        m_sTruckType = this.OrderInfo.트럭구분,
                        m_sCarTons = this.OrderInfo.차량톤수,
                        m_sConnGbn = this.OrderInfo.탁송구분,
                        m_sJustGbn = this.OrderInfo.지정여부,
                        m_sTaxType = this.OrderInfo.세금계산서구분,
                        m_sShareGbn = this.OrderInfo.공유여부,
                        m_s2ShareGbn = this.OrderInfo.공유2차,
                        m_sAutoDelay = this.OrderInfo.자동대기,
                        m_dDeliverDist = this.OrderInfo.배차거리,
                        m_sDistFeeGbn = this.OrderInfo.구간요금사용구분,
                        m_dFinishRate = this.OrderInfo.오더처리율,
                        m_sThisDayDeliver = this.OrderInfo.당일택배,
                        m_sMilageType = this.OrderInfo.마일리지사용구분,
                        m_sNoCharge = this.OrderInfo.수수료무,
                        m_sSmsDeny = this.OrderInfo.문자사절,
                        m_sSmsTelNo = this.OrderInfo.SMS번호,
                    };

                    // Collects the remark lines that become m_sJukyo. Null or blank entries are
                    // allowed here because they are filtered out when the lines are joined.
                    List<string> list = new List<string>();

                    // The user's remark comes first and the cargo remark second. Lines inserted at
                    // index 0 further down move ahead of both.
                    list.Add(this.VM.Jukyo.CheckNewLineCharacter());
                    list.Add(this.VM.JukyoCargo);

                    if (this.VM.ConnFee > 0)
                        list.Add("탁송료 변경시 의뢰자에게 요청바랍니다.");

                    // This notice is always added. The connection-fee notice above is added only
                    // when ConnFee is positive, and the VIP notice only when the account's VipCode
                    // is '1'.
                    list.Add("오더문의,요금조정은 [의뢰자]만 가능(앱오더) → 콜센터는 오더취소만 가능");

                    if (AppShell.Instance.VM.EtcCode.VipCode == '1')
                        list.Add("중요거래처 문제 생기지 않도록 부탁드립니다.");

                    // The stored "jukyo" preference is appended last. When it is missing it is
                    // null and gets dropped by the blank filter.
                    list.Add(Preferences.Get("jukyo", null));


                    // Card orders add the card key as another "/@/" segment of the memo. If
                    // CardDetail is null the segment is empty but the separator is still added.
                    if (this.VM.PayType.ID == EPayType.Card)
                    {
                        orderInfo.m_sOrdMemo += $"/@/{this.VM.CardDetail?.CardKey}";
                    }
                    else if (this.VM.PayType.ID == EPayType.Trans)
                    {
                        // An account-transfer order on an Auto car, when the account's own pay
                        // type is not transfer, gets a notice at the top of the remarks and fee
                        // code "1". Other transfer orders keep the numeric pay-type ID set in the
                        // initializer.
                        if (AppShell.Instance.VM.PayType != EPayType.Trans && this.VM.CarType.ID == ECarType.Auto)
                        {
                            list.Insert(0, "운임은 기사님께 계좌이체");
                            orderInfo.m_sFeeGbn = "1";
                        }
                    }
                    else if (this.VM.PayType.ID == EPayType.Mileage)
                    {
                        // Mileage orders override the fee code with "3" in place of the enum's
                        // numeric value.
                        orderInfo.m_sFeeGbn = "3";
                    }

                    /**** [차량종류] 정보 변환 시작 ****/
                    if (this.VM.CarType.ID == ECarType.Truck)
                    {
                        // The truck weight and body type come from the first two TruckDetail
                        // entries, so the array must hold at least two.
                        orderInfo.m_sCarWeight = this.VM.TruckDetail[0];
                        orderInfo.m_sCarType = this.VM.TruckDetail[1];

                        // For any weight other than "1t" or "1.4t", a stored push token is replaced
                        // with "푸시알림OFF". "INT10" also becomes "INT0", but only when the interval
                        // was exactly 10, because other values do not match that text.
                        if (orderInfo.m_sCarWeight != "1t" && orderInfo.m_sCarWeight != "1.4t")
                        {
                            string fcmToken = Preferences.Get("fcm_token", string.Empty);
                            if (!string.IsNullOrEmpty(fcmToken))
                                orderInfo.m_sOrdMemo = orderInfo.m_sOrdMemo.Replace(fcmToken, "푸시알림OFF");
                            // This runs after the card segment was appended, so the replacement
                            // also sees that text.
                            orderInfo.m_sOrdMemo = orderInfo.m_sOrdMemo.Replace("INT10", "INT0");
                        }
                    }
                    /**** [차량종류] 정보 변환 끝 ****/

                    if (App.IsMember)
                    {
                        // Only for members: if the stored "dong" preference has a slash, its first
                        // part is prefixed to the dong of whichever endpoint has the stored
                        // customer code. The start endpoint is checked first, so at most one side
                        // gets the prefix.
                        string[] dongs = Preferences.Get("dong", null).Split('/');

                        if (dongs.Length > 1)
                        {
                            if (orderInfo.m_nS_CCode.ToString() == Preferences.Get("cust_code", null))
                            {
                                orderInfo.m_sS_Dong = $"{dongs[0]}/{orderInfo.m_sS_Dong}";
                            }
                            else if (orderInfo.m_nD_CCode.ToString() == Preferences.Get("cust_code", null))
                            {
                                orderInfo.m_sD_Dong = $"{dongs[0]}/{orderInfo.m_sD_Dong}";
                            }
                        }
                    }

                    // The course type, item overload and reservation time each prepend to the
                    // start dong in that order, so the last one added ends up first. Example:
                    // Multi with overload, reserved at 14:30, on dong X gives "14:30/짐/경유/X".
                    switch (this.VM.CourseType.ID)
                    {
                        // Two, Multi and Urgent add a prefix. Any other course type leaves the
                        // start dong as it is.
                        case ECourseType.Two:
                            orderInfo.m_sS_Dong = $"왕복/{orderInfo.m_sS_Dong}";
                            break;
                        case ECourseType.Multi:
                            orderInfo.m_sS_Dong = $"경유/{orderInfo.m_sS_Dong}";
                            break;
                        case ECourseType.Urgent:
                            orderInfo.m_sS_Dong = $"급송/{orderInfo.m_sS_Dong}";
                            break;
                    }

                    if (this.VM.IsItemOverload())
                        orderInfo.m_sS_Dong = $"짐/{orderInfo.m_sS_Dong}";

                    /**** [예약] 정보 변환 시작 ****/
                    if (this.VM.RsvDateTime != default(DateTime))
                    {
                        orderInfo.m_sNewStatus = "90";
                        orderInfo.m_sReserveGbn = "3";
                        orderInfo.m_sRsvFreeTime = this.VM.RsvDateTime.ToString("yyyy-MM-dd HH:mm");
                        orderInfo.m_nReserveFreeDtTime = 60;
                        // An exact hour is shown as the hour plus "시", for example 14:00 becomes
                        // "14시". Any other minute keeps HH:mm.
                        if (this.VM.RsvDateTime.Minute == 0)
                            orderInfo.m_sS_Dong = $"{this.VM.RsvDateTime:HH'시'}/{orderInfo.m_sS_Dong}";
                        else
                            orderInfo.m_sS_Dong = $"{this.VM.RsvDateTime:HH:mm}/{orderInfo.m_sS_Dong}";

                        // The first slash-separated part of the start dong is the time just
                        // prefixed. Inserting at 0 also places this line above the transfer
                        // notice.
                        list.Insert(0, $"{orderInfo.m_sS_Dong.Split('/')[0]} 예약");
                    }
                    /**** [예약] 정보 변환 끝 ****/

                    orderInfo.m_sJukyo = string.Join("\r\n", list.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => $"● {x}"));

                    this.indicator.IsVisible = true;

                    bool result;
                    // The order's original status picks the transport. Status "90" goes through
                    // REST as a flat DataTable update. Every other status goes through SignalR
                    // with the whole object.
                    if (this.OrderInfo.상태 == "90")
                    {
                        // The arguments are passed in the positional order
                        // CreateUpdateOrderPureTable expects, so adding or reordering a field must
                        // match its signature. The fast value is computed again with GetSFastValue
                        // instead of reading m_sFast, and the last argument is passed as null.
                        DataTable registOrderTb = MySynetec.CreateUpdateOrderPureTable(
                                                      orderInfo.m_dSeqNo,
                                                      orderInfo.m_nC_Code,
                                                      orderInfo.m_sC_Name,
                                                      orderInfo.m_sC_Mobile,
                                                      orderInfo.m_sC_Dept,
                                                      orderInfo.m_sC_Charge,
                                                      orderInfo.m_nS_CCode,
                                                      orderInfo.m_sS_Name,
                                                      orderInfo.m_sS_Tel,
                                                      orderInfo.m_sS_Dept,
                                                      orderInfo.m_sS_Charge,
                                                      orderInfo.m_sS_SiDo,
                                                      orderInfo.m_sS_GuGun,
                                                      orderInfo.m_sS_Dong,
                                                      orderInfo.m_sS_Ri,
                                                      orderInfo.m_nS_LON,
                                                      orderInfo.m_nS_LAT,
                                                      orderInfo.m_sS_Locaton,
                                                      orderInfo.m_nD_CCode,
                                                      orderInfo.m_sD_Name,
                                                      orderInfo.m_sD_Tel,
                                                      orderInfo.m_sD_Dept,
                                                      orderInfo.m_sD_Charge,
                                                      orderInfo.m_sD_SiDo,
                                                      orderInfo.m_sD_GuGun,
                                                      orderInfo.m_sD_Dong,
                                                      orderInfo.m_sD_Ri,
                                                      orderInfo.m_nD_LON,
                                                      orderInfo.m_nD_LAT,
                                                      orderInfo.m_sD_Locaton,
                                                      orderInfo.m_sDirectInput,
                                                      orderInfo.m_nBasicFee,
                                                      orderInfo.m_nPlusFee,
                                                      orderInfo.m_nMinusFee,
                                                      orderInfo.m_nConnFee,
                                                      orderInfo.m_nTotFee,
                                                      orderInfo.m_nRiderFee,
                                                      orderInfo.m_nRiderCharge,
                                                      orderInfo.m_sC_Tel2,
                                                      orderInfo.m_sS_Tel2,
                                                      orderInfo.m_sD_Tel2,
                                                      orderInfo.m_sNewStatus,
                                                      orderInfo.m_sOrderGbn,
                                                      orderInfo.m_sJukyo,
                                                      orderInfo.m_sSmsTelNo,
                                                      orderInfo.m_sSmsDeny,
                                                      orderInfo.m_sOrdMemo,
                                                      orderInfo.m_sConnGbn,
                                                      orderInfo.m_sJustGbn,
                                                      orderInfo.m_sNoCharge,
                                                      orderInfo.m_sShareGbn,
                                                      orderInfo.m_dStDtDist,
                                                      orderInfo.m_sFeeGbn,
                                                      orderInfo.m_sItemType,
                                                      orderInfo.m_sAutoDelay,
                                                      orderInfo.m_sCarKind,
                                                      orderInfo.m_sCarType,
                                                      orderInfo.m_sCarWeight,
                                                      this.VM.GetSFastValue(),
                                                      orderInfo.m_sDeliverGbn,
                                                      orderInfo.m_sTaxGbn,
                                                      orderInfo.m_sCarTons,
                                                      orderInfo.m_sThisDayDeliver,
                                                      orderInfo.m_sDistFeeGbn,
                                                      orderInfo.m_dDeliverDist,
                                                      orderInfo.m_dFinishRate,
                                                      orderInfo.m_sTaxType,
                                                      orderInfo.m_s2ShareGbn,
                                                      orderInfo.m_sMilageType,
                                                      orderInfo.m_sTruckType,
                                                      orderInfo.m_nRiderCode,
                                                      orderInfo.m_nRiderMCode,
                                                      orderInfo.m_sRiderCcCode,
                                                      orderInfo.m_sRiderName,
                                                      orderInfo.m_sRiderTel,
                                                      orderInfo.m_sRiderBusiness,
                                                      orderInfo.m_sRiderCarNum,
                                                      orderInfo.m_sReserveGbn,
                                                      orderInfo.m_sRsvFreeTime,
                                                      orderInfo.m_nReserveFreeDtTime,
                                                      orderInfo.m_sS_DongCode,
                                                      orderInfo.m_sD_DongCode,
                                                      null
                                                  );
                        result = await App.RestService.UpdateOrderToday(registOrderTb);
                    }
                    else
                    {
                        result = await App.SignalRService.Order_Req_Update(orderInfo);
                    }
                    // The same success and failure handling applies to both transports. On failure
                    // the page stays open with the edits kept.
                    if (result)
                    {
                        Common.Feedback();
                        await Navigation.PopAsync();
                        Common.Toast("오더정보가 수정되었습니다.");
                    }
                    else
                    {
                        Common.Toast("오류로 인해 오더수정 요청이 실패했습니다. 긴급지원센터에 문의해주세요.");
                    }

                    this.indicator.IsVisible = false;
                }
            }
            // Reached after both the fee-change path and the full-edit path, including when the
            // confirm view was dismissed. This reopens the button for another submit.
            this.isRunning = false;
        }
    }
}
