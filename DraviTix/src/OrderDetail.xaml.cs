using DraviTix.CustomView;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using Rg.Plugins.Popup.Services;
using System;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetail : ContentPage
    {
        OrderInfoData OrderInfo { get; set; }
        private string receiptUrl;
        public OrderDetail(OrderInfoData order)
        {
            InitializeComponent();
            Appearing += OrderDetailPage_Appearing;
            OrderInfo = order;

            // Coordinates are stored as integers in units of 1/360000 degree, so 126.9 degrees
            // arrives as 45684000 and divides back to 126.9.
            Position startLocation = new Position(OrderInfo.출발지LAT / 360000.0, OrderInfo.출발지LON / 360000.0);
            Position destLocation = new Position(OrderInfo.도착지LAT / 360000.0, OrderInfo.도착지LON / 360000.0);
            Position[] positions = { startLocation, destLocation };
            // A zero coordinate on either end yields the default position, and then the map is
            // left in its initial state with no pins and no camera bounds.
            if (startLocation != default && destLocation != default)
            {
                try
                {
                    myMap.IsVisible = true;
                    myMap.UiSettings.ZoomControlsEnabled = false;
                    var assembly = Assembly.GetExecutingAssembly();

                    myMap.Pins.Add(new Pin()
                    {
                        Label = "출발지",
                        Position = startLocation,
                        Icon = BitmapDescriptorFactory.FromStream(assembly.GetManifestResourceStream("DraviTix.Resources.start_pin.png"))
                    });
                    myMap.Pins.Add(new Pin()
                    {
                        Label = "도착지",
                        Position = destLocation,
                        Icon = BitmapDescriptorFactory.FromStream(assembly.GetManifestResourceStream("DraviTix.Resources.dest_pin.png"))
                    });
                    // The camera is fitted to both pins with 50 units of padding so the two
                    // markers sit inside the view rather than on its edge.
                    myMap.InitialCameraUpdate = CameraUpdateFactory.NewBounds(Xamarin.Forms.GoogleMaps.Bounds.FromPositions(positions), 50);
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                }
            }

            lbDate.Text = OrderInfo.접수일시;
            lbSeqNumber.Text = $"오더번호 {OrderInfo.오더번호}";
            lbStartAddress.Text = $"{OrderInfo.출발지시도} {OrderInfo.출발지군구} {OrderInfo.출발지동명.ToSingleDong()} {OrderInfo.출발지리}";
            lbDestAddress.Text = $"{OrderInfo.도착지시도} {OrderInfo.도착지군구} {OrderInfo.도착지동명.ToSingleDong()} {OrderInfo.도착지리}";

            string[] startInfo = { OrderInfo.출발지고객, OrderInfo.출발지부서명, OrderInfo.출발지담당직위, OrderInfo.출발지전화번호.ToTelFormat() };
            string[] destInfo = { OrderInfo.도착지고객, OrderInfo.도착지부서, OrderInfo.도착지담당자, OrderInfo.도착지전화번호.ToTelFormat() };
            lbStartInfo.Text = startInfo.ToCommaFormat();
            lbDestInfo.Text = destInfo.ToCommaFormat();

            lbSign.IsVisible = OrderInfo.도착사인여부 == "Y";

            string thisCarname = OrderInfo.차량종류.CodeToCarName();
            // Only vehicle names containing the truck word get the weight appended in parentheses.
            if (thisCarname.Contains("트럭"))
            {
                thisCarname += $"({OrderInfo.차중량})";
            }
            // When the urgency code is "M", the payment slot shows mileage instead of the fare
            // type code.
            string[] info = { thisCarname, OrderInfo.배송구분.CodeToDoc(), OrderInfo.긴급구분 == "M" ? "마일리지" : OrderInfo.요금구분.CodeToPayType() };
            lbOptionInfo.Text = info.ToCommaFormat();

            if (!string.IsNullOrWhiteSpace(OrderInfo.메모))
            {
                string[] res = OrderInfo.메모.ExtractJukyoCargo();
                // The memo is shown only when the first part extracted from it is non-blank; any
                // other parts are ignored here.
                if (!string.IsNullOrWhiteSpace(res[0]))
                {
                    slMemo.IsVisible = true;
                    lbMemo.Text = res[0];
                }
            }

            lbRider.Text = OrderInfo.주선사기사ID.ExtractRiderName() + " (" + OrderInfo.기사전화 + ")";
            // The VAT label appears only for fare type "6".
            lbVAT.IsVisible = OrderInfo.요금구분 == "6";

            // The total shown depends on the urgency code, choosing between the driver amount and
            // the full amount, formatted with thousands separators.
            lbTotalFee.Text = $"{TextExtensions.SelectTotalFee(OrderInfo.긴급구분, OrderInfo.기사금액, OrderInfo.전체금액):N0}원";

        }
        private async void OrderDetailPage_Appearing(object sender, EventArgs e)
        {
            // A card order's receipt is the Iamport payment made under the order number.
            if (OrderInfo.요금구분 == "6" && receiptUrl == null)
                receiptUrl = await App.RestService.GetCardReceiptUrl(OrderInfo.오더번호.ToString());
        }
        private async void ShowSign_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            string signUrl = OrderInfo.오더번호.ToString().GetSignUrl();
            string title = "서명확인";

            Image image = new Image
            {
                Source = ImageSource.FromUri(new Uri(signUrl)),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.Fill,
            };

            await new PopupAlert(title, image, false, false)
            {
                ContentPadding = new Thickness(0, 0, 0, 0),
                ContentHeight = 350
            }.Show();
            (sender as View).IsEnabled = true;
        }
        private async void TimeLapsButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            var popup = new PopupAlert("시간 기록", new TimeLapsView(OrderInfo), false, false);
            popup.ContentPadding = new Thickness(30, 0, 30, 20);
            await PopupNavigation.Instance.PushAsync(popup);
            (sender as View).IsEnabled = true;
        }

        private void CallRider_Tapped(object sender, EventArgs e)
        {
            Common.OpenPhoneDialer(OrderInfo.기사전화);
        }

        private async void CardReceipt_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            await Navigation.PushAsync(new WebPage("receipt", receiptUrl));
            // The alert is not awaited, so it appears while the receipt page is open and the
            // tapped view is re-enabled right away.
            _ = DisplayAlert("", "카드번호로 조회하시길 바랍니다.", "확인");
            (sender as View).IsEnabled = true;
        }
    }
}
