/*
 * Shows a popup menu of actions for either the start or the destination address of an order,
 * pushed onto the popup stack by Show. The constructor picks the title and which items are
 * visible. Each tap handler disables the tapped view so it can't be tapped again. It then either
 * raises OnShowMapTapped or works on the shared OrderViewModel, pops the popup, and re-enables the
 * view.
 */
using DraviTix.Util;
using DraviTix.ViewModel;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    /// <summary>
    /// 슬라이드패널
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideContextMenu : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// True when the menu targets the start address, false for the destination; it selects the
        /// side for the map event and view-model calls.
        /// </summary>
        bool m_IsStart;
        bool m_IsOrderEditMode;
        public event EventHandler<bool> OnShowMapTapped;
        OrderViewModel VM { get; set; }

        public SlideContextMenu(OrderViewModel vm, bool isStart, bool isOrderEditMode = false)
        {
            InitializeComponent();

            this.VM = vm;
            m_IsStart = isStart;
            m_IsOrderEditMode = isOrderEditMode;

            lbMyInfo.IsVisible = App.IsMember;
            if (isStart)
            {
                lbTitle.Text = "출발지 상세 메뉴";

                // The map item stays hidden in order edit mode or while this side has no address.
                if (m_IsOrderEditMode == false && vm.StartAddress != null)
                    lbMapView.IsVisible = true;
            }
            else
            {
                lbTitle.Text = "도착지 상세 메뉴";

                if (m_IsOrderEditMode == false && vm.DestAddress != null)
                    lbMapView.IsVisible = true;
            }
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
            await Common.PreventDoubleTapAsync(sender, Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync());
        }

        private async void ShowMapTapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            // Subscribers get m_IsStart so they know which address's map to open.
            OnShowMapTapped?.Invoke(this, m_IsStart);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

            (sender as View).IsEnabled = true;
        }

        private async void InterChange_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            VM.InterChangeStartDest();
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

            (sender as View).IsEnabled = true;
        }

        private async void MyInfo_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            // The chosen side's info is applied first, then checked against the other side, so the
            // fee is recalculated from the updated addresses.
            VM.SetMyInfo(m_IsStart);
            VM.CheckStartEndSame(m_IsStart);
            await VM.CalcStartDestFee();

            (sender as View).IsEnabled = true;
        }
    }
}
