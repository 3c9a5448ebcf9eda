/*
 * A popup that shows an order summary for confirmation and returns the user's choice to the caller
 * as a pair of flags. The constructor fills the labels from the OrderViewModel: start and
 * destination names, car icon, a payment message and the fee to show. Show pushes the popup and
 * then waits on a TaskCompletionSource. The buttons, back button and background tap complete it:
 * the right button gives (true, false), the order-add tap gives (true, true), and every other exit
 * gives (false, false). Because TrySetResult is used, only the first completion counts.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using DraviTix.Util;
using DraviTix.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DraviTix.Util.TextExtensions;
using System.Linq;

namespace DraviTix
{
   

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideConfirmView : PopupPage
    {
        /// <summary>
        /// Created fresh in Show; the handlers reach it with ?. so a result set before Show is
        /// called is dropped.
        /// </summary>
        TaskCompletionSource<(bool, bool)> _tcs;
        OrderViewModel VM { get; set; }

        /// <summary>
        /// Filled only in the transfer branch when isTransBookType is true; CopyButton_Clicked
        /// reads index 1.
        /// </summary>
        string[] bankInfo;

        /// <summary>
        /// A display copy of vm.TotalFee; the card branch changes only this copy.
        /// </summary>
        int totalFee;

        public SlideConfirmView(OrderViewModel vm,bool isOrderEdit = false)
        {
            InitializeComponent();
            Appearing += SlideConfirmView_Appearing;
            if (isOrderEdit)
            {
                this.lbTitle.Text = "수정 확인";
                this.btRight.Text = "수정요청";
            }
            VM = vm;
            totalFee = vm.TotalFee;
            // Reads the app-wide pay type from AppShell rather than vm, and is also true for any
            // car type other than Auto.
            bool isTransBookType = AppShell.Instance.VM.PayType == EPayType.Trans || this.VM.CarType.ID != ECarType.Auto;
            var start = vm.StartSiGuDong.Last().ToSingleDong();
            var dest = vm.DestSiGuDong.Last().ToSingleDong();

            // A null customer name falls back to the dong, so the name and dong labels can show
            // the same text.
            lbStartName.Text = vm.StartCustName ?? start;
            lbStartDong.Text = start;

            lbDestName.Text = vm.DestCustName ?? dest;
            lbDestDong.Text = dest;

            imgCarIcon.Source = ImageSource.FromFile(vm.CarType.ID.CarTypeToIcon());
            switch (vm.PayType.ID)
            {
                case EPayType.Pre:
                    lbContent.Text = "픽업시 기사님에게 현금으로 지급바랍니다.";
                    break;

                case EPayType.After:
                    lbContent.Text = "도착시 기사님에게 현금으로 지급바랍니다.";
                    break;

                case EPayType.Credit:
                    lbContent.Text = "월정기 신용거래로 결제됩니다.";
                    break;

                case EPayType.Trans:
                    if (isTransBookType)
                    {
                        lbContent.Text = "픽업이 완료되면 콜센터로 계좌이체 부탁드립니다.";
                        
                        // Splitting on '/' gives three parts: index 0 is the bank, 1 the account
                        // number, 2 the holder.
                        bankInfo = "국민은행/000000-00-000000/예시물류".Split('/');
                        lbBankInfo.Text = $"{bankInfo[0]} / {bankInfo[1]} / {bankInfo[2]}";
                    }
                    else
                    {
                        lbContent.Text = "기사님에게 계좌이체 부탁드립니다.";
                        slBankAccount.IsVisible = false;
                    }
                    // Shown in both transfer branches; the else branch hides only the account row
                    // inside it.
                    slBankInfo.IsVisible = true;
                    break;
                case EPayType.Card:
                    lbContent.Text = "픽업이 완료되면 카드결제가 진행됩니다.";
                    // Adds 10% and the int cast truncates: 15000 gives 16500, 12345 gives 13579.5,
                    // which becomes 13579.
                    totalFee = (int)(totalFee * 1.1);
                    break;
                case EPayType.Mileage:
                    lbContent.Text = "운행이 완료되면 마일리지로 결제됩니다.";
                    break;
            }
            // n0 adds group separators and no decimals, so 16500 shows as "16,500원".
            lbTotalFee.Text = $"{totalFee:n0}원";

            // A set reservation time overrides the button text, including the edit text set above.
            if (vm.RsvDateTime != default(DateTime))
            {
                lbReservation.IsVisible = true;
                this.btRight.Text = "확인";
            }
        }

        private void SlideConfirmView_Appearing(object sender, EventArgs e)
        {
            // Unsubscribing makes the region check run only on the first appearance.
            Appearing -= SlideConfirmView_Appearing;
            VM.CheckOutOfRegion();
        }

        public async Task<(bool, bool)> Show()
        {
            _tcs = new TaskCompletionSource<(bool, bool)>();
            // PushAsync finishes once the popup is shown, so the next await waits for a handler or
            // back action.
            await PopupNavigation.Instance.PushAsync(this, true);
            return await _tcs.Task;
        }

        protected override bool OnBackButtonPressed()
        {
            // Cancels the pending Show, then keeps the base back behaviour.
            _tcs?.TrySetResult((false, false));
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            _tcs?.TrySetResult((false, false));
            return base.OnBackgroundClicked();
        }

        private async void CopyButton_Clicked(object sender, EventArgs e)
        {
            // Copies only the account number part of bankInfo.
            await Clipboard.SetTextAsync(bankInfo[1]);
            if (Clipboard.HasText)
            {
                Common.Toast("클립보드에 계좌번호가 복사되었습니다.", EToastDuration.SHORT);
            }
        }
        private async void BackButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            // The result is set before the pop, and the button stays disabled during the pop so
            // repeat taps are ignored.
            _tcs?.TrySetResult((false, false));
            await PopupNavigation.Instance.PopAsync(true);
            (sender as View).IsEnabled = true;
        }

        private async void LeftButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            _tcs?.TrySetResult((false, false));
            await PopupNavigation.Instance.PopAsync(true);
            (sender as View).IsEnabled = true;
        }

        private async void RightButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            // Confirm without the order-add flag.
            _tcs?.TrySetResult((true, false));
            await PopupNavigation.Instance.PopAsync(true);
            (sender as View).IsEnabled = true;
        }

        async void OrderAdd_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            // Both flags true, which sets this path apart from the right button.
            _tcs?.TrySetResult((true, true));
            await PopupNavigation.Instance.PopAsync(true);
            (sender as View).IsEnabled = true;
        }
    }
}
