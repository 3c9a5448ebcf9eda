/*
 * Edits an existing order. The order is fetched by its sequence number into one OrderViewModel,
 * which SearchPage and every slide popup edit in place, while the page keeps the order's group and
 * run interval current from SignalR messages. Appearing loads the order once and subscribes to
 * those messages, and Disappearing unsubscribes. When the server reports a dispatch for this order
 * or a member of its group, the page locks itself: it closes the open popups, removes the change
 * controls and disables the request button, then tells the user.
 */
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

        /// <summary>
        /// Held as a string and compared with the server's integer numbers through ToString. A
        /// dispatch notice for a group member can replace it.
        /// </summary>
        private string SeqNumber { get; set; }

        /// <summary>
        /// Sequence numbers of the orders grouped with this one. It stays null until the
        /// constructor, the server request in Appearing or a RunMultiShare message supplies it.
        /// </summary>
        private List<int> MyOrderGroup { get; set; }

        /// <summary>
        /// A negative value means the interval is not yet known. Only RunMultiShare then asks the
        /// server for it.
        /// </summary>
        private int IntervalRunDelay { get; set; }

        private OrderInfoData OrderInfo { get; set; }

        private OrderViewModel VM { get; set; }

        /// <summary>
        /// The handlers are attached once, here, because Appearing and Disappearing can each fire
        /// many times over the page's life.
        /// </summary>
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
        /// Runs on every appearance, including the return from SearchPage. The order is fetched
        /// into the view model on the first one only, since SearchPage writes its choice into that
        /// view model; every run adds the SignalR subscriptions again.
        /// </summary>
        private async void OrderEditPage_Appearing(object sender, EventArgs e)
        {
            if (VM == null)
            {
                // OrderInfo is kept in a field because the group fallback below needs its order
                // number.
                OrderInfo = await App.RestService.GetOrderInfo(SeqNumber, true);
                VM = new OrderViewModel(OrderInfo);
                this.BindingContext = VM;
            }

            // With no group passed in, the group is asked from the server, as OrderTrack does. No
            // answer leaves only this order.
            if (MyOrderGroup == null)
            {
                var groupInfo = await App.SignalRService.Order_Req_GroupInfo_Cust(SeqNumber);
                // For example, with no answer and order number 1052, the group becomes [1052].
                MyOrderGroup = groupInfo?.m_ListLocalGroup ?? new List<int>() { (int)OrderInfo.오더번호 };
            }

            MessagingCenter.Subscribe<SignalRService, List<int>>(this, "RunMultiShare", SignalService_OnRunMultiShare);
            MessagingCenter.Subscribe<SignalRService, MyCommon_OrderStatus>(this, "RunSure", SignalService_OnOrderRunSure);
        }

        /// <summary>
        /// Only the MessagingCenter subscriptions are removed here, on every disappearance, since
        /// each appearance adds them again.
        /// </summary>
        private void OrderEditPage_Disappearing(object sender, EventArgs e)
        {
            MessagingCenter.Unsubscribe<SignalRService, List<int>>(this, "RunMultiShare");
            MessagingCenter.Unsubscribe<SignalRService, MyCommon_OrderStatus>(this, "RunSure");
        }

        private async void SignalService_OnRunMultiShare(object sender, List<int> seqList)
        {
            // Matching is by string, so SeqNumber "1052" matches a list such as [1051, 1052].
            // Lists without this order are ignored.
            if (seqList.Any(seqNo => seqNo.ToString() == SeqNumber))
            {
                MyOrderGroup = seqList;

                // The server is asked only while the interval is still unknown, so a value that is
                // already set is not requested again.
                if (IntervalRunDelay < 0)
                {
                    IntervalRunDelay = await App.SignalRService.RunDelay_ReqInterval_Cust(SeqNumber);
                }
            }
        }

        /// <summary>
        /// Runs when the server confirms a dispatch. A notice for a different order still locks
        /// this page if that order is in the current order's group, and SeqNumber then follows that
        /// order. Otherwise the notice is ignored. The UI work is marshalled to the main thread
        /// because this handler is raised from the SignalR callback.
        /// </summary>
        private void SignalService_OnOrderRunSure(object sender, MyCommon_OrderStatus orderStatus)
        {
            // For example, with SeqNumber "100" and group [100, 101], a notice for 101 sets
            // SeqNumber to "101" and locks the page. A notice for 200 returns here.
            if (orderStatus.m_nSeqNo.ToString() != SeqNumber)
            {
                if (MyOrderGroup != null && MyOrderGroup.Contains(orderStatus.m_nSeqNo))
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
                // An open fee slide would let the fee be changed after the lock, so all popups are
                // closed, not only that one.
                if (PopupNavigation.Instance.PopupStack.Any(p => p is SlideFeeView) == true)
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                }

                // Both locks are applied before the alert, so the controls are already gone while
                // the message is on screen.
                DisableChangeButtons();
                DisableRequestButton();

                await DisplayAlert("", "배차가 완료되어 오더를 수정하실 수 없습니다. 긴급지원센터에 문의해주세요.", "확인");
            });
        }

        private async void SearchStart_Tapped(object sender, EventArgs e)
        {
            // SearchPage gets the same view model, with true for the start and false for the
            // destination. Its choice is written straight into that view model.
            await Common.PreventDoubleTapAsync(sender, Navigation.PushAsync(new SearchPage(VM, true)));
        }

        private async void SearchDest_Tapped(object sender, EventArgs e)
        {
            await Common.PreventDoubleTapAsync(sender, Navigation.PushAsync(new SearchPage(VM, false)));
        }

        private void SwapStartDest_Clicked(object sender, EventArgs e)
        {
            // The swap happens in the view model, and the page's bindings show the result.
            VM.InterChangeStartDest();
        }

        private async void ChangeStartInfo_Clicked(object sender, EventArgs e)
        {
            ((sender as View).IsEnabled) = false;
            // The tapped control stays disabled until the slide closes, so a second tap cannot
            // open another slide over it.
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

        private async void ChangeFee_Tapped(object sender, EventArgs e)
        {
            ((sender as View).IsEnabled) = false;

            // The tip is shown without waiting, so it sits alongside the fee slide. It is removed
            // only after the slide closes.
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

        private async void ContactCallCenter_Clicked(object sender, EventArgs e)
        {
            ((sender as View).IsEnabled) = false;
            var popup = new PopupContactCenter();
            await popup.Show();
            ((sender as View).IsEnabled) = true;
        }

        private void DisableChangeButtons()
        {
            // The search frames lose their tap handlers, so SearchPage can no longer be opened. No
            // code in this page adds them back.
            frmSearchStart.GestureRecognizers.Clear();
            frmSearchDest.GestureRecognizers.Clear();

            lbChangeStartInfo.IsVisible = lbChangeDestInfo.IsVisible = lbChangeOption.IsVisible =
            lbChangeDateTime.IsVisible = lbChangeMemo.IsVisible = lbChangeFee.IsVisible = lbChangePayType.IsVisible = false;
        }

        private void DisableRequestButton()
        {
            btRequest.IsEnabled = false;
            // The button also takes the default button colour from the app resources, so it looks
            // inactive as well as being disabled.
            btRequest.BackgroundColor = (Color)Application.Current.Resources["colorButtonDefault"];
        }
    }
}
