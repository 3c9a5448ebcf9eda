/*
 * Lets the user pick either the start or the destination point of an order on a map, and writes
 * the choice back into a shared OrderViewModel. When the page appears, and each time the camera
 * comes to rest, the map centre becomes the current position and a geocoding call turns it into
 * address info. The single action button works in two steps: the first click pins the centre, and
 * the second validates the input, copies the fields into the view model, closes the page and calls
 * OnMapPositionChanged.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using DraviTix.Model;
using DraviTix.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using DraviTix.Util;

using Plugin.CloudFirestore;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : ContentPage
    {
        /// <summary>
        /// Called after the choice has been copied into the view model and the page pop has
        /// started, so a listener can refresh from the updated fields.
        /// </summary>
        public Action OnMapPositionChanged;

        private OrderViewModel VM { get; set; }

        /// <summary>
        /// Chooses which half of the view model every handler reads and writes: the Start fields
        /// when true, the Dest fields otherwise.
        /// </summary>
        private bool IsStart { get; set; }

        private readonly Assembly assembly;
        /// <summary>
        /// Both pin image streams stay open for the page's lifetime because a pin icon may be built
        /// from them more than once.
        /// </summary>
        private readonly Stream startStream;
        private readonly Stream destStream;

        private Position curPosition;
        /// <summary>
        /// Result of the latest address lookup; null when it failed, which blocks applying.
        /// </summary>
        private AddressInfo curAddrInfo;


        public MapPage(OrderViewModel vm, bool isStart)
        {
            InitializeComponent();

            assembly = Assembly.GetExecutingAssembly();
            startStream = assembly.GetManifestResourceStream("DraviTix.Resources.start_pin.png");
            destStream = assembly.GetManifestResourceStream("DraviTix.Resources.dest_pin.png");

            VM = vm;

            IsStart = isStart;

            if (isStart)
            {
                // default
                if (vm.StartPosition == default(Position))
                {
                    curPosition = new Position(37.566675, 126.978422);
                }
                else
                {
                    curPosition = vm.StartPosition;
                    this.map.Pins.Add(new Pin
                    {
                        Label = "출발지",
                        Position = curPosition,
                        Icon = BitmapDescriptorFactory.FromStream(startStream)
                    });

                    this.etName.Text = vm.StartChargeName;
                    // The saved number is shown formatted, and whatever text the entry then holds
                    // is what ApplyButton_Clicked stores back.
                    this.etTelNum.Text = vm.StartTelNum.ToTelFormat();
                }
            }
            else
            {
                // default
                if (vm.DestPosition == default(Position))
                {
                    curPosition = new Position(37.566675, 126.978422);
                }
                else
                {
                    curPosition = vm.DestPosition;
                    this.map.Pins.Add(new Pin
                    {
                        Label = "도착지",
                        Position = curPosition,
                        Icon = BitmapDescriptorFactory.FromStream(destStream)
                    });

                    this.etName.Text = vm.DestChargeName;
                    this.etTelNum.Text = vm.DestTelNum.ToTelFormat();
                }
            }

            // The camera starts on the saved point or the fallback coordinates at zoom 17, the
            // same zoom used for every later camera move.
            this.map.InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(curPosition, 17d);
        }

        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                // The wait dialog is hidden in finally, so it goes away even if the camera move or
                // the lookup throws.
                await DialogManager.GetInstance().showWait();

                await Task.Delay(200);

                await this.map.MoveCamera(CameraUpdateFactory.NewPositionZoom(this.curPosition, 17d));

                // A null result leaves the address labels as they were and only shows an alert.
                curAddrInfo = await App.RestService.GetKakaoGeoData(this.curPosition.Latitude, this.curPosition.Longitude);

                if (curAddrInfo == null)
                {
                    await DisplayAlert("알림", "현위치의 주소정보를 가져올 수 없습니다.", "확인");
                }
                else
                {
                    lbAddrJibun.Text = curAddrInfo.AddressJibun;
                    lbAddrRoad.Text = curAddrInfo.AddressRoad;
                }
            }
            finally
            {
                DialogManager.GetInstance().hideDialog();
            }
        }

        private async void Map_CameraIdled(object sender, CameraIdledEventArgs e)
        {
            // Each time the camera settles, its target replaces the current position and the
            // address labels are refreshed for it.
            this.curPosition = e.Position.Target;

            curAddrInfo = await App.RestService.GetKakaoGeoData(this.curPosition.Latitude, this.curPosition.Longitude);

            if (curAddrInfo == null)
            {
                await DisplayAlert("알림", "현위치의 주소정보를 가져올 수 없습니다.", "확인");
            }
            else
            {
                lbAddrJibun.Text = curAddrInfo.AddressJibun;
                lbAddrRoad.Text = curAddrInfo.AddressRoad;
            }

            // Re-attaching the move-started handler here means the centre marker is shown again on
            // the next move after the camera settled.
            this.map.CameraMoveStarted += this.Map_CameraMoveStarted;
        }

        private void Map_CameraMoveStarted(object sender, CameraMoveStartedEventArgs e)
        {
            this.imgCenter.IsVisible = true;
            // Detaching itself makes this run only for the first move after it was attached.
            this.map.CameraMoveStarted -= this.Map_CameraMoveStarted;
        }


        private async void BackButton_Clicked(object sender, System.EventArgs e)
        {
            // Navigation.PopAsync is called while the arguments are built, so the pop has already
            // started before the double-tap guard receives its task.
            await Common.PreventDoubleTapAsync(sender, Navigation.PopAsync(false));
        }

        protected override bool OnBackButtonPressed()
        {
            Navigation.PopAsync(false);
            // Returning true marks the hardware back press as handled, so only the unanimated pop
            // above takes place.
            return true;
        }

        private async void CurPorsitionButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            // The button stays disabled during the GPS lookup, which can wait up to ten seconds.
            Position position = await LoadCurrentPosition();

            // default(Position) is the failure value from LoadCurrentPosition, which has already
            // alerted the user, so the camera is left where it is.
            if (position != default(Position))
            {
                await this.map.MoveCamera(CameraUpdateFactory.NewPositionZoom(position, 17d));
            }

            (sender as View).IsEnabled = true;
        }

        private async Task<Position> LoadCurrentPosition()
        {
            try
            {
                this.indicator.IsVisible = true;

                // A null location and any exception both lead to the same alert and the
                // default(Position) result, and finally hides the indicator on every path.
                Location location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(10)));

                if (location != null)
                {
                    return new Position(location.Latitude, location.Longitude);
                }

                await DisplayAlert("알림", "GPS 수신상태로 인하여 현재위치를 가져올 수 없습니다.", "확인");

                return default(Position);
            }
            catch (Exception)
            {
                await DisplayAlert("알림", "GPS 수신상태로 인하여 현재위치를 가져올 수 없습니다.", "확인");
                return default(Position);
            }
            finally
            {
                this.indicator.IsVisible = false;
            }
        }

        private void NextButton_Clicked(object sender, EventArgs e)
        {
            (sender as Button).Text = IsStart ? "출발지로 설정" : "도착지로 설정";

            this.slLocationInfo.IsVisible = true;
            this.imgCenter.IsVisible = false;
            // Clearing first leaves exactly one pin, replacing any pin the constructor placed.
            this.map.Pins.Clear();
            (IsStart ? startStream : destStream).Position = 0;
            // The stream may already have been read when the constructor built an icon from it, so
            // its Position is rewound to zero just above before it is read again.
            this.map.Pins.Add(new Pin
            {
                Label = IsStart ? "출발지" : "도착지",
                Position = curPosition,
                Icon = BitmapDescriptorFactory.FromStream(IsStart ? startStream : destStream)
            });

            // Swapping handlers turns the same button into the apply step; the swap is never
            // undone, so every later click goes straight to ApplyButton_Clicked.
            this.btNextOrApply.Clicked -= this.NextButton_Clicked;
            this.btNextOrApply.Clicked += this.ApplyButton_Clicked;
        }

        private void ApplyButton_Clicked(object sender, EventArgs e)
        {
            // Both checks return early, leaving the page open and the view model unchanged.
            if (string.IsNullOrWhiteSpace(this.etTelNum.Text) == true)
            {
                DisplayAlert("", "연락처 필수 입력입니다.", "확인");
                return;
            }

            if (this.curAddrInfo == null)
            {
                DisplayAlert("알림", "현위치의 주소정보를 가져올 수 없습니다.", "확인");
                return;
            }

            if (IsStart)
            {
                VM.StartCustName     = this.etName.Text;
                VM.StartTelNum       = this.etTelNum.Text;
                // The jibun label text is saved as the address, not the road-name label.
                VM.StartAddress      = this.lbAddrJibun.Text;
                VM.StartAddressExt   = this.etAddressExt.Text;
                VM.StartPosition     = this.curPosition;
                // The region parts are stored in the fixed order Sido, GunGu, Dong, Ri, taken from
                // the last address lookup.
                VM.StartSiGuDong     = new string[] { this.curAddrInfo.Sido, this.curAddrInfo.GunGu, this.curAddrInfo.Dong, this.curAddrInfo.Ri };
            }
            else
            {
                VM.DestCustName      = this.etName.Text;
                VM.DestTelNum        = this.etTelNum.Text;
                VM.DestAddress       = this.lbAddrJibun.Text;
                VM.DestAddressExt    = this.etAddressExt.Text;
                VM.DestPosition      = this.curPosition;
                VM.DestSiGuDong      = new string[] { this.curAddrInfo.Sido, this.curAddrInfo.GunGu, this.curAddrInfo.Dong, this.curAddrInfo.Ri };
            }

            // The pop is not awaited, so OnMapPositionChanged runs while the page is still
            // leaving.
            Navigation.PopAsync(false);

            OnMapPositionChanged?.Invoke();
        }
    }
}
