/*
 * Shows one order's details as a popup page. The constructor copies an OrderInfoData into labels
 * and shows optional sections (memo, rider, bank transfer, VAT note, history button) from the
 * order's status and payment-type codes. For card-paid orders (요금구분 "6") the Appearing handler
 * fetches the receipt URL and keeps it in receiptUrl for the card-receipt tap. Tap handlers open
 * more popups or a web page, disabling the tapped view while they await. bankInfo is filled only
 * for 요금구분 "4" and is read by the copy button.
 */
using DraviTix.CustomView;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideOrderDetailView : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region Data
        private OrderInfoData OrderInfo { get; set; }
        private List<int> MyOrderGroup { get; set; }
        private int m_RunDelayInterval = 0;
        private string receiptUrl = null;
        private string[] bankInfo = null;
        #endregion


        public SlideOrderDetailView(OrderInfoData orderInfo, List<int> orderGroup, bool isDestCust, int interval)
        {
            InitializeComponent();
            // Appearing can fire each time the page is shown; the receiptUrl null check in the
            // handler limits the fetch to appearances before a non-null URL has been stored.
            this.Appearing += SlideOrderDetailView_Appearing;

            OrderInfo = orderInfo;
            MyOrderGroup = orderGroup;
            m_RunDelayInterval = interval;

            if (OrderInfo.상태 == "12") btHistory.IsVisible = true;
            if (OrderInfo.상태 == "30") btHistory.IsVisible = true;

            // Both arrays are joined by ToCommaFormat, with the phone number first passed through
            // ToTelFormat.
            string[] strStart = { OrderInfo.출발지고객, OrderInfo.출발지부서명, OrderInfo.출발지담당직위, OrderInfo.출발지전화번호.ToTelFormat() };
            string[] strDest = { OrderInfo.도착지고객, OrderInfo.도착지부서, OrderInfo.도착지담당자, OrderInfo.도착지전화번호.ToTelFormat() };
            lbStartInfo.Text = strStart.ToCommaFormat();
            lbDestInfo.Text = strDest.ToCommaFormat();
            lbSign.IsVisible = OrderInfo.도착사인여부 == "Y";

            string car = OrderInfo.차량종류.CodeToCarName();
            // Only car names containing "트럭" get the weight appended, so a truck name becomes
            // "name(차중량)".
            if (car.Contains("트럭")) car = $"{car}({OrderInfo.차중량})";
            string str3 = OrderInfo.배송구분.CodeToDoc();
            // 긴급구분 "M" replaces the payment-type label with 마일리지 whatever 요금구분 holds.
            string str4 = OrderInfo.긴급구분 == "M" ? "마일리지" : OrderInfo.요금구분.CodeToPayType();
            string[] strOption = { car, str3, str4 };
            lbOptionInfo.Text = strOption.ToCommaFormat();

            if (string.IsNullOrWhiteSpace(OrderInfo.메모) == false)
            {
                // Only the first element of the extracted array is used, and the memo row stays
                // hidden when it is blank.
                var jukyo_cargo = OrderInfo.메모.ExtractJukyoCargo();
                if (string.IsNullOrWhiteSpace(jukyo_cargo[0]) == false)
                {
                    slMemo.IsVisible = true;
                    lbMemo.Text = jukyo_cargo[0];
                }
            }

            // The rider row needs both a non-null 기사코드 and status "12" or "30"; either alone
            // leaves it hidden.
            if (OrderInfo.기사코드 != null)
            {
                if (OrderInfo.상태 == "12" || OrderInfo.상태 == "30")
                {
                    slRider.IsVisible = true;
                    lbRider.Text = $"{OrderInfo.주선사기사ID.ExtractRiderName()} ({OrderInfo.기사전화})";
                }
            }

            if (OrderInfo.요금구분 == "4")
            {
                // The '/'-separated string gives three parts: index 0, 1 and 2 are shown joined by
                // " / ", and index 1 is what CopyButton_Clicked copies.
                bankInfo = "국민은행/000000-00-000000/샘플물류".Split('/');
                lbBankInfo.Text = bankInfo[0] + " / " + bankInfo[1] + " / " + bankInfo[2];
                slBankInfo.IsVisible = true;
            }
            else if (OrderInfo.요금구분 == "6") lbVAT.IsVisible = true;
            // While 출발사인일시 is blank, the fee title is switched to 배차요금.
            if (string.IsNullOrWhiteSpace(OrderInfo.출발사인일시)) lbTitleFee.Text = "배차요금";

            // SelectTotalFee picks between 기사금액 and 전체금액 using 긴급구분; N0 formatting shows a value
            // such as 15000 with group separators and no decimals, followed by 원.
            lbTotalFee.Text = string.Format("{0:N0}원", OrderInfo.긴급구분.SelectTotalFee(OrderInfo.기사금액, OrderInfo.전체금액));
        }

        private async void SlideOrderDetailView_Appearing(object sender, EventArgs e)
        {
            // A card order's receipt is the Iamport payment made under the order number.
            if (OrderInfo.요금구분 == "6" && receiptUrl == null)
                receiptUrl = await App.RestService.GetCardReceiptUrl(OrderInfo.오더번호.ToString());
        }

        public async Task Show()
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(this);
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        private async void BackButton_Clicked(object sender, EventArgs e)
        {
            // PopAsync is called before PreventDoubleTapAsync receives its task, so the pop has
            // already started when the helper gets it along with the sender.
            await Common.PreventDoubleTapAsync(sender, Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync());
        }

        private async void CloseButton_Clicked(object sender, EventArgs e)
        {
            await Common.PreventDoubleTapAsync(sender, Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync());
        }

        private async void TimeLapsButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            var history = new TimeLapsView(OrderInfo);
            var timeLaps = new PopupAlert("시간 기록", history, false, false);

            // Padding is set before the push so the history content is laid out with it from the
            // start.
            timeLaps.ContentPadding = new Thickness(30, 0, 30, 20);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(timeLaps);

            (sender as View).IsEnabled = true;
        }

        private async void ShowSign_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            // The signature image URL is built from the order number, and the image is loaded
            // straight from that URI.
            string url = OrderInfo.오더번호.ToString().GetSignUrl();
            var img = new Image
            {
                Source = ImageSource.FromUri(new Uri(url)),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.Fill
            };

            // Zero padding and a fixed 350 height give the stretched (Aspect.Fill) signature a set
            // display box.
            var pop = new PopupAlert("서명확인", img, false, false)
            {
                ContentPadding = new Thickness(0),
                ContentHeight = 350
            };
            await pop.Show();

            (sender as View).IsEnabled = true;
        }

        private async void CallRider_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            var popup = new PopupContactRider(OrderInfo);
            await popup.Show();

            (sender as View).IsEnabled = true;
        }

        private async void CardReceipt_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            // This popup is removed from the popup stack, then the receipt web page goes onto the
            // page navigation stack, then the alert is shown.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            await Navigation.PushAsync(new WebPage("receipt", receiptUrl));
            await DisplayAlert("", "카드번호로 조회하시길 바랍니다.", "확인");

            (sender as View).IsEnabled = true;
        }

        private async void CopyButton_Clicked(object sender, EventArgs e)
        {
            // bankInfo[1] is the middle segment of the split string; the toast appears only if the
            // clipboard then reports text.
            await Clipboard.SetTextAsync(bankInfo[1]);

            if (Clipboard.HasText)
            {
                Common.Toast("클립보드에 계좌번호가 복사되었습니다.", EToastDuration.SHORT);
            }
        }
    }
}
