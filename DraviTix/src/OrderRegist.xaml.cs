/*
 * Drives the order-entry page. It keeps one lazily created page instance and binds it to an
 * OrderViewModel (VM). It opens slide-up editors, search pages and a map page that change that
 * model, and recalculates the fee when the page appears or the map position changes. Registration
 * runs as one guarded sequence: fee and service-hour checks, a confirmation slide, a
 * duplicate-order check, payment-type checks, then a single-row DataTable built from preferences
 * and VM values and inserted through App.RestService. The isRunning flag guards that sequence and
 * is cleared on each return path. ResetOrderForm swaps in a new VM and rebinds the page, so the
 * fee-completed handler is attached again to each new model.
 */
using Plugin.CloudFirestore.Attributes;
using DraviTix.CustomView;
using DraviTix.ETC;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using DraviTix.ViewModel;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Common_QuickStd;

namespace DraviTix {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderRegist : ContentPage {
        /// <summary>
        /// Backing field for the shared page; it stays null until Instance is first read or after
        /// ClearInstance.
        /// </summary>
        private static OrderRegist _instance;
        /// <summary>
        /// Set while RegistOrder_Clicked is in progress so a second tap returns at once instead of
        /// registering a second order.
        /// </summary>
        private bool isRunning = false;

        /// <summary>
        /// Creates the page on first access and returns the same object afterwards, so its form
        /// state survives navigation until ClearInstance is called.
        /// </summary>
        public static OrderRegist Instance {
            get {
                if(_instance == null) {
                    _instance = new OrderRegist();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Returns the current page without creating one, so callers get null when no page exists
        /// yet or after ClearInstance.
        /// </summary>
        public static OrderRegist GetRealInstance {
            get {
                return _instance;
            }
        }

        /// <summary>
        /// Drops the shared page so the next Instance read builds a fresh page with a new view
        /// model.
        /// </summary>
        public static void ClearInstance() {
            _instance = null;
        }

        /// <summary>
        /// Subscribes to fee-completion on the VM created by XAML initialisation; ResetOrderForm
        /// repeats the subscription for each replacement model.
        /// </summary>
        public OrderRegist() {
            InitializeComponent();
            VM.OnCalcFeeCompleted += OrderRegist_OnCalcFeeCompleted;
        }

        /// <summary>
        /// Attaches the appearing handler; each call adds another subscription, so it should be
        /// paired with RemoveAppearingEvent to avoid recalculating the fee twice per appearance.
        /// </summary>
        public void SetAppearingEvent() {
            Appearing += OrderRegist_Appearing;
        }

        public void RemoveAppearingEvent() {
            this.Appearing -= OrderRegist_Appearing;
        }

        /// <summary>
        /// Waits 100 ms after the page appears before asking the VM to recompute the
        /// start-to-destination fee.
        /// </summary>
        private async void OrderRegist_Appearing(object sender, EventArgs e) {
            await Task.Delay(100);
            await VM.CalcStartDestFee();
        }

        /// <summary>
        /// Sizes the map from the page height: for a height of 800 a tablet gets 200 and other
        /// devices about 266.7.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);
            if (Device.Idiom == TargetIdiom.Tablet) {
                map.HeightRequest = Height / 4;
            } else {
                map.HeightRequest = Height / 3;
            }
        }

        /// <summary>
        /// The button stays disabled while the yes/no dialog is open; the form resets and the map
        /// recentres on the new start position only when the user answers yes.
        /// </summary>
        private async void ResetButton_Clicked(object sender, EventArgs e) {
            (sender as View).IsEnabled = false;
            if(await DisplayAlert("확인", "입력하신 정보를 초기화 할까요?", "예", "아니요")) {
                ResetOrderForm();
                this.map.MoveMapPosition(VM.StartPosition);
            }
            (sender as View).IsEnabled = true;
        }

        /// <summary>
        /// The map page receives the shared VM, and its position-changed callback recomputes the
        /// fee each time the user moves a point there; the push itself is not awaited.
        /// </summary>
        private void MainMap_MapClicked(object sender, MapClickedEventArgs e) {
            MapPage mapPage = new MapPage(VM, true);
            mapPage.OnMapPositionChanged += async () => {
                await VM.CalcStartDestFee();
            };
            Navigation.PushAsync(mapPage, false);
        }

        /// <summary>
        /// The bool passed to SearchPage selects the start point here and the destination in
        /// SearchDest_Tapped.
        /// </summary>
        private async void SearchStart_Tapped(object sender, EventArgs e) {
            await Util.Common.PreventDoubleTapAsync(sender, Navigation.PushAsync(new SearchPage(VM, true)));
        }

        private async void SearchDest_Tapped(object sender, EventArgs e) {
            await Util.Common.PreventDoubleTapAsync(sender, Navigation.PushAsync(new SearchPage(VM, false)));
        }

        private void SwapStartDest_Clicked(object sender, EventArgs e) {
            VM.InterChangeStartDest();
        }

        /// <summary>
        /// Recentres the map on the start or destination position depending on which slide raised
        /// the event.
        /// </summary>
        private void Slide_OnShowMapTapped(object sender, bool isStart) {
            if (isStart) {
                map.MoveMapPosition(VM.StartPosition);
            } else {
                map.MoveMapPosition(VM.DestPosition);
            }
        }

        /// <summary>
        /// The sender is disabled until the slide closes, so repeated taps cannot stack several
        /// editors on the same VM; the other Change handlers below follow the same pattern.
        /// </summary>
        private async void ChangeStartInfo_Clicked(object sender, EventArgs e) {
            (sender as View).IsEnabled = false;
            SlideInfoView view = new SlideInfoView(VM, true);
            await view.Show();
            (sender as View).IsEnabled = true;
        }

        private async void ChangeDestInfo_Clicked(object sender, EventArgs e) {
            (sender as View).IsEnabled = false;
            SlideInfoView view = new SlideInfoView(VM, false);
            await view.Show();
            (sender as View).IsEnabled = true;
        }

        private async void ChangeOption_Clicked(object sender, EventArgs e) {
            (sender as View).IsEnabled = false;
            SlideOptionView view = new SlideOptionView(VM);
            await view.Show();
            (sender as View).IsEnabled = true;
        }

        private async void ChangeDateTime_Tapped(object sender, EventArgs e) {
            (sender as View).IsEnabled = false;
            SlideDateTimeView view = new SlideDateTimeView(VM);
            await view.Show();
            (sender as View).IsEnabled = true;
        }

        private async void ChangeMemo_Clicked(object sender, EventArgs e) {
            (sender as View).IsEnabled = false;
            SlideMemoView view = new SlideMemoView(VM);
            await view.Show();
            (sender as View).IsEnabled = true;
        }

        /// <summary>
        /// The tip popup is shown without awaiting so it stays visible beside the fee slide, and it
        /// is removed only after that slide closes.
        /// </summary>
        private async void ChangeFee_Tapped(object sender, EventArgs e) {
            (sender as View).IsEnabled = false;
            PopupFeeTip tipView = new PopupFeeTip();
            tipView.Show();

            SlideFeeView view = new SlideFeeView(VM);
            await view.Show();

            await PopupNavigation.Instance.RemovePageAsync(tipView);
            (sender as View).IsEnabled = true;
        }

        private async void ChangePayType_Tapped(object sender, EventArgs e) {
            (sender as View).IsEnabled = false;
            SlidePayTypeView view = new SlidePayTypeView(VM);
            await view.Show();
            (sender as View).IsEnabled = true;
        }

        /// <summary>
        /// Runs the whole registration. Each early return clears isRunning, and VM.IsLoading as
        /// well once loading has begun, so the button works again afterwards.
        /// </summary>
        private async void RegistOrder_Clicked(object sender, EventArgs e) {

            if(isRunning) {
                return;
            }
            isRunning = true;

            // A zero total means no fee was calculated or entered; the user can retry the
            // calculation, but registration stops either way.
            if(VM.TotalFee == 0) {
                if(await DisplayAlert("요금정보없음", "요금이 입력되지 않았습니다. 다시 조회하시거나 요금을 입력해주세요.", "다시조회", "닫기")) {
                    await VM.CalcStartDestFee();
                }
                isRunning = false;
                return;
            }

            // The service-hours check applies only to immediate orders; a set reservation time
            // skips it.
            if (VM.RsvDateTime == default && VM.IsOutOfService(DateTime.Now)) {
                isRunning = false;
                return;
            }

            // Scrolls to the top and finalises the map before the confirmation slide. The result
            // carries yn (confirmed) and Continue, which later decides whether the form resets for
            // another order or navigates away.
            await svMain.ScrollToAsync(slContainer, ScrollToPosition.Start, false);
            map.StartDestCompleted();
            SlideConfirmView view = new SlideConfirmView(VM);

            (bool yn, bool Continue) result = await view.Show();

            // On cancel, the view returns to the destination end of the form as it was before.
            if (!result.yn) {
                this.map.MoveMapPosition(VM.DestPosition);
                await svMain.ScrollToAsync(slContainer, ScrollToPosition.End, false);
                isRunning = false;
                return;
            }

            VM.IsLoading = true;

            // A non-null value is the sequence number of an open order with the same start and
            // destination.
            string seqDuplicated;
            seqDuplicated = await CheckOrderDuplicated();
            if(seqDuplicated != null) {
                PopupWarnView warnView = new PopupWarnView("현재 진행중인 오더와 출발지, 도착지가 같습니다. 추가로 접수하시는건가요?",
                    "(중복 배차로 인해 취소 수수료가 부과될 수 있습니다.)");
                PopupAlert one = new PopupAlert("추가접수 확인", warnView);
                one.ContentPadding = new Thickness(0);
                one.BtnLeftText = "중복오더 보기";
                one.BtnRightText = "추가로 접수하기";
                // A null result cancels registration, false opens tracking for the existing order,
                // and true continues with an additional order.
                bool? dupiResult = await one.Show();
                if(dupiResult == null) {
                    Common.Toast("오더접수 요청이 취소되었습니다.");
                    VM.IsLoading = false;
                    isRunning = false;
                    return;
                } else if(dupiResult == false) {
                    await Navigation.PushAsync( new OrderTrack(seqDuplicated, false) );
                    VM.IsLoading = false;
                    isRunning = false;
                    return;
                }
            }

            // Mileage payment is refused when the balance is below the fee, for example a balance
            // of 8,000 against a fee of 10,000.
            if(VM.PayType.ID == EPayType.Mileage) {
                if(AppShell.Instance.VM.Mileage < VM.TotalFee) {
                    VM.IsLoading = false;
                    isRunning = false;
                    await DisplayAlert("마일리지 부족", $"보유 마일리지({AppShell.Instance.VM.Mileage:n0})가 요금({VM.TotalFee:n0})보다 적습니다.\n결제방법을 변경바랍니다.", "확인");
                    return;
                }
            } else if(VM.PayType.ID == EPayType.Card) {
                // The card check runs for non-members and for members whose Etc1 contains the card
                // marker text.
                if(App.IsMember == false || AppShell.Instance.VM.Etc1?.Contains("카드") == true) {

                    if(VM.CardDetail?.CardKey == null) {
                        VM.IsLoading = false;
                        isRunning = false;
                        await DisplayAlert("카드결제불가", $"카드정보 확인이 불가능합니다.", "확인");
                        return;
                    }
                    // A timestamp key such as "2405171530 2201" without spaces (two-digit year
                    // through hundredths of a second) identifies this test charge, which is made
                    // for 1.1 times the fee.
                    string tmpOrderKey = DateTime.Now.ToString("yyMMddHHmmssff");
                    string desc = "[W][" + Preferences.Get("cust_name", "고객") + ":" + VM.StartSiGuDong[2] + "-" + VM.DestSiGuDong[2] + "][한도체크]";
                    // This test charge is cancelled right after it succeeds. A status other than
                    // "paid" blocks the order with the returned reason. A null response or a
                    // failed cancel is only reported through SendSlack, and registration
                    // continues.
                    var payResult = await App.RestService.ExecutePaymentsAgain(VM.CardDetail.CardKey, tmpOrderKey, (VM.TotalFee * 1.1).ToString(), desc);

                    if(payResult != null) {
                        if(payResult.Status == "paid") {
                            // 한도체크 결제 취소
                            var cancelResult = await App.RestService.ExecutePaymentsCancel(payResult.ImpUid);
                            if(cancelResult != null) {
                                if(cancelResult.Status != "cancelled") {
                                    App.RestService.SendSlack("카드한도체크", desc + "(" + tmpOrderKey + ") -> 한도체크 결제취소 실패" + cancelResult.Status, "RegistOrder_Clicked");
                                }
                            } else {
                                App.RestService.SendSlack("카드한도체크", desc + "(" + tmpOrderKey + ") -> 한도체크 결제취소 불가(ExecutePaymentsCancel is null)", "RegistOrder_Clicked");
                            }
                        } else {
                            VM.IsLoading = false;
                            isRunning = false;
                            await DisplayAlert("카드결제불가", "결제가 불가능한 카드입니다.\n(사유: " + payResult.FailReason + ")", "확인");
                            return;
                        }
                    } else {
                        App.RestService.SendSlack("카드한도체크", desc + "(" + tmpOrderKey + ") -> 한도체크 카드결제 불가(ExecutePaymentsAgain is null)", "RegistOrder_Clicked");
                    }
                }
            } else if(VM.PayType.ID == EPayType.Credit) {
                // The credit limit check applies only when a positive limit is set.
                if(AppShell.Instance.VM.CompLimitAmount > 0) {
                    // Usage is the amount recorded up to the previous day plus today's credit
                    // orders, excluding form "M", deduplicated with OrderListComparer.
                    double usedTotal = AppShell.Instance.VM.CompUsedAmountAdayAgo;
                    var retTot = await App.RestService.GetCompOrderToday(Preferences.Get("cust_code", "0"));
                    if(retTot != null) {
                        var totValue = retTot?.Distinct(new OrderListComparer()).Where(o => o.요금구분 == "신용" && o.형태 != "M")
                                                         .Sum(x => x.요금);
                        usedTotal += totValue ?? 0;
                    }

                    // Example: a limit of 1,000,000 with 900,000 used leaves 100,000, so a fee of
                    // 150,000 is refused.
                    if((AppShell.Instance.VM.CompLimitAmount - usedTotal) < VM.TotalFee) {
                        VM.IsLoading = false;
                        isRunning = false;
                        await DisplayAlert("이용한도초과", $"이용한도 초과입니다.\n(이번달 이용금액: {usedTotal:n0}원)", "확인");
                        return;
                    }
                }
            }

            #region 파라미터 세팅

            // Non-members are registered under the fixed customer code "92806900" with a
            // placeholder name instead of the stored customer preferences.
            string custCode = App.IsMember ? Preferences.Get("cust_code", "0") : "92806900";
            string custName = App.IsMember ? Preferences.Get("cust_name", null) : "[비회원고객]";
            string phoneNum = Preferences.Get("tel_number", null);
            string departmentName = Preferences.Get("dept_name", null);
            string chargeName = Preferences.Get("charge_name", null);

            // An empty-to-null CCode becomes 0; a non-numeric value would make int.Parse throw.
            int startCCode = VM.StartCCode == null ? 0 : int.Parse(VM.StartCCode);
            string startCustName = VM.StartCustName.SelectNameOrDong(VM.StartSiGuDong);
            string startAddress = VM.CheckDongName(VM.StartSiGuDong);
            // Coordinates are stored as degrees times 360000 truncated to int, so longitude 127.0
            // becomes 45,720,000; ResetOrderForm divides by the same factor to read them back.
            int startPosX = (int)(VM.StartPosition.Longitude * 360000);
            int startPosY = (int)(VM.StartPosition.Latitude * 360000);
            int destCCode = VM.DestCCode == null ? 0 : int.Parse(VM.DestCCode);
            string destCustName = VM.DestCustName.SelectNameOrDong(VM.DestSiGuDong);
            string destAddress = VM.CheckDongName(VM.DestSiGuDong);
            int destPosX = (int)(VM.DestPosition.Longitude * 360000);
            int destPosY = (int)(VM.DestPosition.Latitude * 360000);

            string carType = ((int)VM.CarType.ID).ToString();
            string sCarWeight = "";
            string sCarCount = null;
            string callTypeId = ((int)VM.PayType.ID).ToString();
            string courseType = ((int)VM.CourseType.ID).ToString();
            // An item name is sent only for the Auto car type.
            string itemName = VM.CarType.ID == ECarType.Auto ? VM.ItemType.Name : string.Empty;

            string car = null;
            // col joins the push token and the run-delay interval as two digits, so an interval of
            // 10 gives "token/@/INT10"; card orders append "/@/" and the card key below.
            string col = string.Format("{0}/@/INT{1:D2}", Preferences.Get("fcm_token", null), Preferences.Get("interval_in_app_run_delay", 10));
            string cts = "10";
            string etc16 = VM.IsTaxOrder ? "Y" : "N";
            // detactionOrder is always the opposite of etc16, so tax orders send "N".
            string detactionOrder = etc16.Equals("Y") ? "N" : "Y";
            string isservice = "1";
            string openTime = "";
            int openFlag = 0;
            // Each entry becomes one note line; null or blank entries are dropped when car is
            // built.
            List<string> carList = new List<string>();
            carList.Add(VM.Jukyo.CheckNewLineCharacter());
            carList.Add(VM.JukyoCargo);

            if(VM.ConnFee > 0) {
                carList.Add("탁송료 변경시 의뢰자에게 요청바랍니다.");
            }
            carList.Add("오더문의,요금조정은 [의뢰자]만 가능(앱오더) → 콜센터는 오더취소만 가능");

            if(AppShell.Instance.VM.EtcCode.VipCode == '1') {
                carList.Add("중요거래처 문제 생기지 않도록 부탁드립니다.");
            }
            carList.Add(Preferences.Get("jukyo", null));

            if(VM.PayType.ID == EPayType.Card) {
                col += "/@/" + VM.CardDetail?.CardKey;
            } else if(VM.PayType.ID == EPayType.Trans) {
                // A transfer order is converted to call type "1" with a note to pay the driver by
                // account transfer only when the account default is not Trans and the car type is
                // Auto.
                if(AppShell.Instance.VM.PayType != EPayType.Trans && VM.CarType.ID == ECarType.Auto) {
                    carList.Insert(0, "운임은 기사님께 계좌이체");
                    callTypeId = "1";
                }
            } else if(VM.PayType.ID == EPayType.Mileage) {
                callTypeId = "3";
            }

            // TruckDetail holds weight at index 0 and count at index 1.
            if(VM.CarType.ID == ECarType.Truck) {
                sCarWeight = VM.TruckDetail[0];
                sCarCount = VM.TruckDetail[1];
                // For trucks other than 1t and 1.4t, the push token in col is replaced by text and
                // "INT10" by "INT0". The replacement matches only when the interval formatted as
                // 10.
                if(sCarWeight != "1t" && sCarWeight != "1.4t") {
                    string fcmToken = Preferences.Get("fcm_token", "");
                    if(!string.IsNullOrEmpty(fcmToken)) {
                        col = col.Replace(fcmToken, "푸시알림OFF");
                    }
                    col = col.Replace("INT10", "INT0");
                }
            }

            // When the stored dong preference has a '/' part, its first segment prefixes whichever
            // end belongs to this customer, checking the start before the destination.
            if(App.IsMember) {
                string[] dongs = Preferences.Get("dong", null).Split('/');
                if(dongs.Length > 1) {
                    if(VM.StartCCode == custCode) {
                        startAddress = dongs[0] + "/" + startAddress;
                    } else if(VM.DestCCode == custCode) {
                        destAddress = dongs[0] + "/" + destAddress;
                    }
                }
            }

            // Prefixes are added innermost first; with a two-way course, an overloaded item and a
            // 14:00 reservation, the start address becomes "14시/짐/왕복/<address>".
            switch(VM.CourseType.ID) {
                case ECourseType.Two:
                    startAddress = "왕복/" + startAddress;
                    break;
                case ECourseType.Multi:
                    startAddress = "경유/" + startAddress;
                    break;
                case ECourseType.Urgent:
                    startAddress = "급송/" + startAddress;
                    break;
            }

            if(VM.IsItemOverload()) {
                startAddress = "짐/" + startAddress;
            }

            // A reservation changes cts to "90" and isservice to "3" and sends the reservation
            // time with a 60 timeout flag.
            if(VM.RsvDateTime != default) {
                cts = "90";
                isservice = "3";

                //돌발건은 예약일자 + 시간 모두 입력 - 타임아웃 1시간
                openTime = VM.RsvDateTime.ToString("yyyy-MM-dd HH:mm");
                openFlag = 60;

                if(VM.RsvDateTime.Minute == 0) {
                    startAddress = $"{VM.RsvDateTime:HH'시'}/{startAddress}";
                } else {
                    startAddress = $"{VM.RsvDateTime:HH:mm}/{startAddress}";
                }

                // The time prefix was added last, so the first '/' segment is the time, for
                // example "14시 예약"; it goes to the top of the notes, above any transfer note.
                carList.Insert(0, startAddress.Split('/')[0] + " 예약");
            }
            // Notes are joined with CRLF, each line prefixed with "● ".
            car = string.Join("\r\n", carList.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => "● " + x));

            // Builds a single-row table whose positional arguments must match
            // CreateSaveOrderPureTable's parameter order; the total fee is passed twice.
            DataTable dtSave = MySynetec.CreateSaveOrderPureTable(int.Parse(custCode), custName, phoneNum, departmentName, chargeName, startCCode, startCustName, VM.ZeroToMyTel(VM.StartTelNum),
                VM.StartDeptName, VM.StartChargeName, VM.StartSiGuDong[0], VM.StartSiGuDong[1], startAddress, VM.StartSiGuDong[3], startPosX, startPosY, VM.StartLocation, destCCode, destCustName, VM.ZeroToMyTel(VM.DestTelNum), VM.DestDeptName, VM.DestChargeName,
                VM.DestSiGuDong[0], VM.DestSiGuDong[1], destAddress, VM.DestSiGuDong[3], destPosX, destPosY, VM.DestLocation,
                detactionOrder, VM.BasicFee, VM.PlusFee, VM.MinusFee, VM.ConnFee, VM.TotalFee, VM.TotalFee, VM.RiderCharge, "", "", "", cts,
                "3", car, "", "Y", col, "Y", "N", "N", "N",
                VM.TotalLength, callTypeId, itemName, "Y", carType, sCarCount, sCarWeight, VM.GetSFastValue(),
                courseType, etc16, null, "N", "3", 0, 0, "1", "N", "1", "N",
                0, 0, null, null, null, null, null, isservice, openTime, openFlag, null, null);

            // A null sequence number means the insert failed, and the service error message is
            // reported.
            string seqNumber = await App.RestService.InsertOrderToday(dtSave);


            if(seqNumber != null) {
                OrderInfoData info = await App.RestService.GetOrderInfo(seqNumber, true);
                // A returned order number of 0 means the server refused the row. Every column is
                // reported with the cell equal to col masked as "***". A null info is treated as
                // success.
                if(info != null && info.오더번호 == 0) {
                    StringBuilder sb = new StringBuilder();
                    foreach(DataColumn column in dtSave.Columns) {
                        object value = dtSave.Rows[0][column];
                        if(col.Equals(value)) {
                            value = "***";
                        }
                        sb.Append($"{column} : {value}\n");
                    }

                    App.RestService.SendSlack("오더등록실패", $"파라미터 거부\n\n{sb}", "RegistOrder_Clicked");
                    await DisplayAlert("오더등록실패", "오더접수가 불가합니다.\n긴급지원센터에 연락바랍니다.", "확인");
                } else {
                    SaveCustomerList();

                    // Heavy trucks (not 1t or 1.4t) leave the page, raise the freight event and
                    // show a notice popup instead of tracking.
                    if(VM.CarType.ID == ECarType.Truck && (sCarWeight != "1t" && sCarWeight != "1.4t")) {
                        App.IsOrderProcessing = true;
                        ResetOrderForm();
                        Navigation.RemovePage(this);
                        App.AppEvent("화물등록");
                        VM.IsLoading = false;
                        isRunning = false;
                        PopupAlertHtml popup = new PopupAlertHtml("notice_truck", false, "실행");
                        await popup.Show();
                        return;
                    } else {
                        // Continue keeps the user on this page with a fresh form for another
                        // order. Otherwise immediate orders open tracking for the new sequence
                        // number, reservations open the used-order list, and this page is removed
                        // from the stack.
                        if(result.Continue) {
                            Common.Toast("접수하신 오더를 배차시작했습니다.");
                            ResetOrderForm();
                            this.map.MoveMapPosition(VM.StartPosition);
                            App.IsOrderProcessing = true;
                            App.AppEvent("추가등록");
                        } else {
                            if(VM.RsvDateTime == default) {
                                await Navigation.PushAsync(new OrderTrack(seqNumber));
                            } else {
                                await Navigation.PushAsync(new OrderUsed());
                            }
                            ResetOrderForm();
                            Navigation.RemovePage(this);
                        }
                    }
                }
            } else {
                Common.Toast("오더접수 실패하였습니다. 잠시후 다시 시도해주세요.");
                App.RestService.SendSlack("오더등록실패", App.RestService.sErrorMsg, "RegistOrder_Clicked");
            }
            VM.IsLoading = false;
            isRunning = false;

            #endregion
        }

        /// <summary>
        /// On iOS, card-payment forms wait 100 ms before scrolling, matching the existing note
        /// about unwanted card-button calls.
        /// </summary>
        private async void OrderRegist_OnCalcFeeCompleted(object sender, EventArgs e) {
            //IOS에 의해 카드버튼 콜 현상이 일어나서..
            if(Device.RuntimePlatform == Device.iOS && VM.PayType.ID == EPayType.Card) {
                await Task.Delay(100);
            }
            await this.svMain.ScrollToAsync(slContainer, ScrollToPosition.End, false);
            // Shakes the start and destination labels when their phone numbers are blank, pointing
            // the user to the missing contact.
            if (string.IsNullOrWhiteSpace(VM.StartTelNum)) {
                await Util.Common.ShakeAnimate(this.lbStartInfo);
            }
            if (string.IsNullOrWhiteSpace(VM.DestTelNum)) {
                await Util.Common.ShakeAnimate(this.lbDestInfo);
            }
        }

        /// <summary>
        /// Replaces the VM, re-subscribes the fee handler and rebinds the page. Non-members get
        /// their start point from stored preferences, using the 360000 coordinate scale and the
        /// four address parts joined with spaces.
        /// </summary>
        private void ResetOrderForm() {
            VM = new OrderViewModel();
            VM.OnCalcFeeCompleted += OrderRegist_OnCalcFeeCompleted;
            BindingContext = VM;
            if(App.IsMember == false) {
                VM.StartPosition = new Position(Preferences.Get("lat", 0d) / 360000, Preferences.Get("lon", 0d) / 360000);
                VM.StartSiGuDong = new string[] { Preferences.Get("sido", null), Preferences.Get("gungu", null), Preferences.Get("dong", null), Preferences.Get("ri", null) };
                VM.StartAddress = VM.StartSiGuDong[0] + " " + VM.StartSiGuDong[1] + " " + VM.StartSiGuDong[2] + " " + VM.StartSiGuDong[3];
            }
        }

        /// <summary>
        /// Without a stored customer code, today's orders for the fixed non-member code are
        /// filtered by the user's phone number. Orders in status "30" are excluded in both cases.
        /// </summary>
        private async Task<string> CheckOrderDuplicated() {
            IEnumerable<OrderListData> duplicatedOrders = null;
            string custCode = Preferences.Get("cust_code", null);
            if(string.IsNullOrEmpty(custCode)) {
                duplicatedOrders = (await App.RestService.GetCustOrderToday("92806900"))?.Where(x => x.TELNO == AppShell.Instance.VM.TelNumber && x.상태 != "30");
            } else {
                duplicatedOrders = (await App.RestService.GetCustOrderToday(custCode))?.Where(x => x.상태 != "30");
            }

            // A match needs both the start and destination locations equal. The first match's
            // SEQNO is returned; no match or a null service result gives null.
            OrderListData duplicateOrder = duplicatedOrders?.FirstOrDefault(x => this.VM.StartLocation == x.STARTLOCATION && this.VM.DestLocation == x.DESTLOCATION);
            if(duplicateOrder != null) {
                return duplicateOrder.SEQNO.ToString();
            }
            return null;
        }
    }
}
