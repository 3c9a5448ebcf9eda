using Common_QuickStd;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using DraviTix.ViewModel;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderEdit : ContentPage
    {
        bool isRunning = false;

        private string SeqNumber { get; set; }

        private List<int> MyOrderGroup { get; set; }

        private int IntervalRunDelay { get; set; }

        private OrderInfoData OrderInfo { get; set; }

        private OrderViewModel VM { get; set; }

        public OrderEdit(string seqNumber, List<int> orderGroup, int interval)
        {
            InitializeComponent();

            SeqNumber = seqNumber;
            MyOrderGroup = orderGroup;
            IntervalRunDelay = interval;

            Appearing += OrderEditPage_Appearing;
            Disappearing += OrderEditPage_Disappearing;

            App.AppEvent("오더수정");
        }

        /// <summary>
        /// Runs on every appearance, including the return from SearchPage and the reload after a
        /// failed save. Each run fetches the order again and replaces the view model. When the
        /// order is editable, it also adds the SignalR handlers again.
        /// </summary>
        private async void OrderEditPage_Appearing(object sender, EventArgs e)
        {
            OrderInfo = await QuickAppApi.GetOrderInfoAsync(SeqNumber);
            VM = new OrderViewModel(OrderInfo);
            this.BindingContext = VM;

            // With no group passed in, the group is built from this order's number followed by the
            // numbers of any linked multi-orders. A null list from the server leaves only this
            // order.
            if (MyOrderGroup == null)
            {
                List<OrderStatusData> MultiOrderList = await QuickAppApi.GetMultiOrderListAsync(SeqNumber);
                MyOrderGroup = new List<int>() { OrderInfo.m_nSeqNo };
                if (MultiOrderList != null)
                {
                    MyOrderGroup.AddRange(from order in MultiOrderList select order.m_nSeqNo);
                }
            }

            if (VM.CanOrderEditable == true)
            {
                if(App.SignalRService == null)
                    App.SignalRService = new SignalRService();

                App.SignalRService.OnRunMultiShare += SignalService_OnRunMultiShare;
                App.SignalRService.OnOrderRunSure += SignalService_OnOrderRunSure;
            }
        }

        /// <summary>
        /// Only the MessagingCenter subscriptions are removed here. The handler detaches itself, so
        /// it runs only on the first disappearance.
        /// </summary>
        private void OrderEditPage_Disappearing(object sender, EventArgs e)
        {
            Disappearing -= OrderEditPage_Disappearing;
            
            MessagingCenter.Unsubscribe<SignalRService, List<int>>(this, "RunMultiShare");
            MessagingCenter.Unsubscribe<SignalRService, MyCommon_OrderStatus>(this, "RunSure");
        }

        /// <summary>
        /// Only a group list that contains this page's order is taken. Any other list belongs to
        /// someone else's multi-order and is ignored.
        /// </summary>
        private async void SignalService_OnRunMultiShare(object sender, List<int> seqList)
        {
            if (seqList.Any(seqNo => seqNo.ToString() == SeqNumber))
            {
                MyOrderGroup = seqList;

                // A negative interval means no delay has been fetched yet, so it is requested once
                // from the server. A zero or positive value is kept as it is.
                if (IntervalRunDelay < 0)
                {
                    IntervalRunDelay = await App.SignalRService.RunDelay_ReqInterval_Cust(SeqNumber);
                }
            }
        }

        /// <summary>
        /// Runs when the server confirms a dispatch. A notice for a different order still locks
        /// this page if the current order is in the same group, and SeqNumber then follows that
        /// order. Otherwise the notice is ignored. The UI work is marshalled to the main thread
        /// because this handler is raised from the SignalR callback.
        /// </summary>
        private void SignalService_OnOrderRunSure(object sender, MyCommon_OrderStatus orderStatus)
        {
            if (orderStatus.m_nSeqNo.ToString() != SeqNumber)
            {
                if (MyOrderGroup != null && MyOrderGroup.Any(seq => seq.ToString() == SeqNumber) == true)
                {
                    SeqNumber = orderStatus.m_nSeqNo.ToString();
                }
                else
                {
                    return;
                }
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                // A fee slide left open would let the user keep editing after the lock, so it is
                // closed first, along with every other popup.
                if (PopupNavigation.Instance.PopupStack.Any(p => p is SlideFeeView) == true)
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                }

                DisableChangeButtons();
                DisableRequestButton();

                await DisplayAlert("", "배차가 완료되어 오더를 수정하실 수 없습니다. 긴급지원센터에 문의해주세요.", "확인");
            });
        }

        private async void SearchStart_Tapped(object sender, EventArgs e)
        {
            await Common.PreventDoubleTapAsync(sender, Navigation.PushAsync(new SearchPage(VM, true)));
        }

        private async void SearchDest_Tapped(object sender, EventArgs e)
        {
            await Common.PreventDoubleTapAsync(sender, Navigation.PushAsync(new SearchPage(VM, false)));
        }

        private void SwapStartDest_Clicked(object sender, EventArgs e)
        {
            VM.InterChangeStartDest();
        }

        private async void ChangeStartInfo_Clicked(object sender, EventArgs e)
        {
            ((sender as View).IsEnabled) = false;
            var slideInfoView = new SlideInfoView(VM, true);
            await slideInfoView.Show();
            ((sender as View).IsEnabled) = true;
        }

        private async void ChangeDestInfo_Clicked(object sender, EventArgs e)
        {
            ((sender as View).IsEnabled) = false;
            var slideInfoView = new SlideInfoView(VM, false);
            await slideInfoView.Show();
            ((sender as View).IsEnabled) = true;
        }

        private async void ChangeOption_Clicked(object sender, EventArgs e)
        {
            ((sender as View).IsEnabled) = false;
            var slideOptionView = new SlideOptionView(VM);
            await slideOptionView.Show();
            ((sender as View).IsEnabled) = true;
        }

        private async void ChangeDateTime_Tapped(object sender, EventArgs e)
        {
            ((sender as View).IsEnabled) = false;
            var slideTimeSelectView = new SlideDateTimeView(VM);
            await slideTimeSelectView.Show();
            ((sender as View).IsEnabled) = true;
        }

        private async void ChangeMemo_Clicked(object sender, EventArgs e)
        {
            ((sender as View).IsEnabled) = false;
            var slideMemoView = new SlideMemoView(VM);
            await slideMemoView.Show();
            ((sender as View).IsEnabled) = true;
        }

        /// <summary>
        /// The fee tip popup stays open only while the fee slide is showing, and is removed once
        /// the slide closes.
        /// </summary>
        private async void ChangeFee_Tapped(object sender, EventArgs e)
        {
            ((sender as View).IsEnabled) = false;

            var feeTip = new PopupFeeTip();
            feeTip.Show();

            var slideFeeView = new SlideFeeView(VM, true);
            await slideFeeView.Show();

            await PopupNavigation.Instance.RemovePageAsync(feeTip);

            ((sender as View).IsEnabled) = true;
        }

        private async void ChangePayType_Tapped(object sender, EventArgs e)
        {
            ((sender as View).IsEnabled) = false;
            var slidePayTypeView = new SlidePayTypeView(VM);
            await slidePayTypeView.Show();
            ((sender as View).IsEnabled) = true;
        }

        /// <summary>
        /// isRunning blocks a second submit while one is in progress. Every early return must reset
        /// it, or the button stays dead.
        /// </summary>
        private async void EditOrder_Clicked(object sender, EventArgs e)
        {
            if (isRunning == true)
            {
                return;
            }

            isRunning = true;

            // Validation runs in order: destination first, then payment. The first failure shows
            // its alert and stops the submit.
            if (string.IsNullOrWhiteSpace(IF_GUBUN.GetGubunName(VM.DestCountryGubun, 1)))
            {
                await DisplayAlert("", "도착지를 선택해주세요.", "확인");
                isRunning = false;
                return;
            }

            // Card payment needs both a payment kind and a card method. Cash payment needs only a
            // cash method.
            if (IF_PAYTYPE.PAYMENT_CATE == VM.PayType && string.IsNullOrWhiteSpace(VM.PayKindGubun) == true)
            {
                await DisplayAlert("", "결제종류를 선택해주세요.", "확인");
                isRunning = false;
                return;
            }

            if (IF_PAYTYPE.PAYMENT_CATE == VM.PayType && string.IsNullOrWhiteSpace(VM.CardCodeHistoryKind) == true)
            {
                await DisplayAlert("", "카드결제 수단을 선택해주세요.", "확인");
                isRunning = false;
                return;
            }

            if (IF_PAYTYPE.CASH_CATE == VM.PayType && string.IsNullOrWhiteSpace(VM.CashPayType) == true)
            {
                await DisplayAlert("", "현금결제 수단을 선택해주세요.", "확인");
                isRunning = false;
                return;
            }

            if (string.IsNullOrWhiteSpace(VM.Memo) == false)
            {
                // Brackets, hyphens, apostrophes and double quotes in the memo are swapped for
                // look-alike characters before sending. The text still reads the same to a person,
                // but none of these ASCII characters reaches the server.
                VM.Memo = VM.Memo.Replace("[", "【")
                                 .Replace("]", "】")
                                 .Replace("-", "ㅡ")
                                 .Replace("'", "′");

                // Replace swaps every occurrence in one pass and the replacement character
                // contains no straight double quote, so this loop runs its body at most once.
                while (VM.Memo.Contains("\""))
                {
                    VM.Memo = VM.Memo.Replace("\"", "＂");
                }
            }

            NetQuery netQuery = new NetQuery();
            netQuery.AddParam("seqNo", SeqNumber);
            netQuery.AddParam("myMemberSeqNo", App.MemberSeqNo);

            // The group is sent as sequence numbers each followed by "|", for example [101, 102]
            // gives "101|102|". With no group, only this order is sent, as "seq|".
            if (MyOrderGroup != null)
            {
                string dispatchingChangeGroup = "";
                foreach (var multiOrder in MyOrderGroup)
                {
                    dispatchingChangeGroup += string.Format("{0}|", multiOrder);
                }

                netQuery.AddParam("dispatchingChangeGroup", dispatchingChangeGroup);
            }
            else
            {
                string dispatchingChangeGroup = string.Format("{0}|", SeqNumber);
                netQuery.AddParam("dispatchingChangeGroup", dispatchingChangeGroup);
            }

            netQuery.AddParam("startCustName", VM.StartCustName);
            netQuery.AddParam("startDept", VM.StartDept);
            netQuery.AddParam("startZipCode", VM.StartZipCode);
            netQuery.AddParam("startSido", VM.StartSido);
            netQuery.AddParam("startGugun", VM.StartGugun);
            netQuery.AddParam("startDong", VM.StartDong);
            netQuery.AddParam("startAddress", VM.StartAddress);
            netQuery.AddParam("startLength", $"{Common.DoubleRoundString(VM.StartLength, 1)}");
            netQuery.AddParam("startLengthFeet", $"{VM.StartLengthFEET}");
            netQuery.AddParam("startContact", VM.StartContact);
            netQuery.AddParam("startTel", VM.StartTel);
            netQuery.AddParam("startLongitude", $"{VM.StartLongitude}");
            netQuery.AddParam("startLatitude", $"{VM.StartLatitude}");
            netQuery.AddParam("destCustName", VM.DestCustName);
            netQuery.AddParam("destDept", VM.DestDept);
            netQuery.AddParam("destZipCode", VM.DestZipCode);
            netQuery.AddParam("destSido", VM.DestSido);
            netQuery.AddParam("destGugun", VM.DestGugun);
            netQuery.AddParam("destDong", VM.DestDong);
            netQuery.AddParam("destAddress", VM.DestAddress);
            netQuery.AddParam("destLength", $"{Common.DoubleRoundString(VM.DestLength, 1)}");
            netQuery.AddParam("destLengthFeet", $"{VM.DestLengthFEET}");
            netQuery.AddParam("destContact", VM.DestContact);
            netQuery.AddParam("destTel", VM.DestTel);
            netQuery.AddParam("destLongitude", $"{VM.DestLongitude}");
            netQuery.AddParam("destLatitude", $"{VM.DestLatitude}");
            netQuery.AddParam("myOrderDistance", $"{VM.OrderDistance}");
            // The server uses 1 and 2 instead of true and false. Note the directions differ:
            // isNight sends 2 for true, while the direct and naver flags send 1 for true.
            netQuery.AddParam("isNight", $"{(VM.IsNight ? 2 : 1)}");
            netQuery.AddParam("needTime", $"{VM.NeedTime}");
            netQuery.AddParam("lat", $"{App.Instance.Latitude}");
            netQuery.AddParam("lng", $"{App.Instance.Longitude}");
            // For SUISEIN_CATE payments the fee is always sent as "0", whatever fee is set in the
            // view model.
            netQuery.AddParam("realFee", IF_PAYTYPE.SUISEIN_CATE == VM.PayType ? "0" : $"{VM.RealFee}");
            netQuery.AddParam("payType", $"{VM.PayType}");
            netQuery.AddParam("cardCodeHistory", $"{VM.CardCodeHistory}");
            netQuery.AddParam("cardCodeHistoryName", $"{VM.CardCodeHistoryName}");
            netQuery.AddParam("cardCodeHistoryKind", $"{VM.CardCodeHistoryKind}");
            netQuery.AddParam("surtax", $"{VM.Surtax}");
            netQuery.AddParam("parkingFee", $"{VM.ParkingFee}");
            netQuery.AddParam("discountTon", $"{VM.DiscountTon}");
            netQuery.AddParam("discountFee", $"{VM.DiscountFee}");
            netQuery.AddParam("discountEtc", $"{VM.DiscountEtc}");
            netQuery.AddParam("tipFee", $"{VM.TipFee}");
            netQuery.AddParam("tollFee", $"{VM.TollFee}");
            netQuery.AddParam("memo", VM.Memo);
            netQuery.AddParam("directStart", $"{(VM.DirectStart ? 1 : 2)}");
            netQuery.AddParam("directArrive", $"{(VM.DirectArrive ? 1 : 2)}");
            netQuery.AddParam("naver", $"{(VM.NaverCallSelected ? 1 : 2)}");

            netQuery.AddParam("startCountryGubun", $"{VM.StartCountryGubun}");
            netQuery.AddParam("destCountryGubun", $"{VM.DestCountryGubun}");
            netQuery.AddParam("payKind", $"{VM.PayKindGubun}");

            netQuery.AddParam("orderOptPluses", VM.GetApiGubunPlusesParam());
            netQuery.AddParam("orderOptCar1", VM.GetApiGubunCar1Param());
            netQuery.AddParam("orderOptCar2", VM.GetApiGubunCar2Param());
            netQuery.AddParam("orderOptPay", VM.GetApiGubunPayParam());
            netQuery.AddParam("orderOptWay", VM.GetApiGubunWayParam());
            netQuery.AddParam("orderOptMobile", VM.GetApiGubunMobileParam());
            netQuery.AddParam("orderOptExec", VM.GetApiGubunExecParam());

            // The destination name and flag are sent only when the destination has no usable
            // position.
            if (VM.DestPositionable == false)
            {
                netQuery.AddParam("destPositionable", $"{VM.DestPositionable}");
                netQuery.AddParam("destPlaceName", VM.DestPlaceName);
            }

            var parameter = netQuery.GetTotalQueryStr();

            ActivityIndicatorOn();
            var resultValue = await QuickAppApi.SetMyOrderModifyAsync(parameter);
            ActivityIndicatorOff();

            if (Common.IsApiSuccess(resultValue) == false)
            {
                await DisplayAlert("", "배차가 완료되어 오더를 수정할 수 없습니다.", "확인");
                // Failure is taken to mean a driver was already assigned. The order is reloaded
                // and editing is locked. isRunning is reset so the handler is not left stuck, but
                // the buttons stay disabled.
                OrderEditPage_Appearing(this, null);
                DisableChangeButtons();
                DisableRequestButton();
                isRunning = false;
                return;
            }

            // -1 or below means no dispatch extension applies and no notice is shown. 0 means the
            // extension request has been sent. A positive value is shown in minutes, for example 5
            // gives "5분 후 배차연장 됩니다."
            if (IntervalRunDelay > -1)
            {
                if (IntervalRunDelay > 0)
                {
                    await DisplayAlert("", $"{IntervalRunDelay}분 후 배차연장 됩니다.", "확인");
                }
                else
                {
                    await DisplayAlert("", "배차연장 요청이 완료됐습니다.", "확인");
                }
            }

            //캐쉬결제시 즉시 배차하기
            if (VM.PayType == IF_PAYTYPE.CASH_CATE)
            {
                ActivityIndicatorOn();
                await App.SignalRService.Run_Sure_Cust(SeqNumber);
                ActivityIndicatorOff();
            }

            // All popups are closed before leaving, so none stay above the previous page.
            await PopupNavigation.Instance.PopAllAsync(true);
            await Navigation.PopAsync(true);

            isRunning = false;
        }

        private async void ContactCallCenter_Clicked(object sender, EventArgs e)
        {
            ((sender as View).IsEnabled) = false;
            var popup = new PopupContactCenter();
            await popup.Show();
            ((sender as View).IsEnabled) = true;
        }

        /// <summary>
        /// Clearing the gesture recognizers on the address frames and hiding the change labels
        /// turns the page read-only. Nothing in this page restores them.
        /// </summary>
        private void DisableChangeButtons()
        {
            frmSearchStart.GestureRecognizers.Clear();
            frmSearchDest.GestureRecognizers.Clear();

            lbChangeStartInfo.IsVisible = lbChangeDestInfo.IsVisible = lbChangeOption.IsVisible =
            lbChangeDateTime.IsVisible = lbChangeMemo.IsVisible = lbChangeFee.IsVisible = lbChangePayType.IsVisible = false;
        }

        private void DisableRequestButton()
        {
            btRequest.IsEnabled = false;
            btRequest.BackgroundColor = (Color)Application.Current.Resources["colorButtonDefault"];
        }
    }
}
