/*
 * Shows a popup where the user picks a vehicle type, a route type and an item type for an order
 * held in an OrderViewModel, plus truck details when the vehicle is a truck. The constructor
 * copies the view model's current choices into local fields, fills the three tile rows and puts
 * the matching tiles in the Selected visual state. The tap handlers then move that state and the
 * local choices, leaving the view model untouched. Picker and radio handlers keep the truck
 * options and cargo inputs consistent. ApplyButton_Clicked validates the inputs, writes everything
 * back to the view model, closes the popup and recalculates the fee.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DraviTix.CustomRenderer;
using DraviTix.CustomView;
using DraviTix.Model;
using DraviTix.Util;
using DraviTix.ViewModel;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideOptionView : PopupPage
    {
        /// <summary>
        /// Order state that this popup reads when it opens and writes back only when Apply is
        /// pressed.
        /// </summary>
        private OrderViewModel VM { get; set; }

        /// <summary>
        /// Each frame field holds the tile now in the Selected state, so the next tap can return it
        /// to Normal before marking the new tile.
        /// </summary>
        private Frame frameCarType;
        private Frame frameCourseType;
        private Frame frameItemType;

        /// <summary>
        /// Pending choices: tap handlers change these, and only ApplyButton_Clicked copies them
        /// into VM, so closing the popup any other way discards them.
        /// </summary>
        private CarType curCarType;
        private CourseType curCourseType;
        private ItemType curItemType;

        /// <summary>
        /// Stays null until a cargo radio button reports itself checked; Apply refuses a truck
        /// order while it is null, and the suffix it holds is appended to the cargo count.
        /// </summary>
        private string valueRadioButton;
        /// <summary>
        /// Worked out once here from the order's start and destination areas; while either is true,
        /// CarType_Tapped rejects the Auto vehicle type.
        /// </summary>
        private bool isStartCarOnly, isDestCarOnly;

        public SlideOptionView(OrderViewModel vm)
        {
            InitializeComponent();
            // The item templates are set before the items sources below, so the children generated
            // from the sources already use these templates.
            BindableLayout.SetItemTemplate(slCourseType, new DataTemplate(LoadDataTemplate));
            BindableLayout.SetItemTemplate(slItemType, CreateItemTypeTemplate());

            VM = vm;

            curCarType = vm.CarType;
            curCourseType = vm.CourseType;
            curItemType = vm.ItemType;

            isStartCarOnly = vm.CheckCarOnly(vm.StartSiGuDong);
            isDestCarOnly  = vm.CheckCarOnly(vm.DestSiGuDong);

            BindableLayout.SetItemsSource(slCarType, CarType.GetList());
            BindableLayout.SetItemsSource(slCourseType, CourseType.GetList());
            BindableLayout.SetItemsSource(slItemType, ItemType.GetList());

            // Each tile is found by the position of the current value in its GetList result, so
            // the current value must match an item in that list; an IndexOf result of -1 would
            // make the Children lookup throw.
            frameCarType = (slCarType.Children[CarType.GetList().IndexOf(curCarType)] as Frame);
            frameCourseType = (slCourseType.Children[CourseType.GetList().IndexOf(curCourseType)] as Frame);
            // Item type tiles are built with the Frame as the first child of a StackLayout, so the
            // Frame is taken one level deeper than for the other rows.
            frameItemType = ((slItemType.Children[ItemType.GetList().IndexOf(curItemType)] as StackLayout).Children[0] as Frame);

            VisualStateManager.GoToState(frameCarType, "Selected");
            VisualStateManager.GoToState(frameCourseType, "Selected");
            VisualStateManager.GoToState(frameItemType, "Selected");

            // TruckWeight_SelectedIndexChanged depends on this order: indexes 0 to 2 are the
            // lighter weights, index 3 is 3.5t and index 4 onward is 5t and up.
            pkTruckWeight.ItemsSource = new string[] { "1t", "1.4t", "2.5t", "3.5t", "5t", "11t", "18t", "25t" };
            pkTruckType.ItemsSource = TruckModel.List;
            pkLoadType.ItemsSource = new string[] { "상차해줌", "기사도움필요", "인부추가" };
            pkUnloadType.ItemsSource = new string[] { "하차해줌", "기사도움필요", "인부추가" };

            // Loading and unloading start on index 0; Apply shows an extra-cost notice when either
            // picker moves past index 0.
            pkLoadType.SelectedIndex = 0;
            pkUnloadType.SelectedIndex = 0;

            if (curCarType.ID == ECarType.Truck)
            {
                // Setting the weight first fires TruckWeight_SelectedIndexChanged, which replaces
                // the truck type source; the type is then chosen against that filtered list.
                pkTruckWeight.SelectedItem = vm.TruckDetail[0];
                pkTruckType.SelectedItem = TruckModel.List.FirstOrDefault(x => x.TypeCode == vm.TruckDetail[1]);
                pkLoadType.SelectedItem = vm.TruckDetail[3];
                pkUnloadType.SelectedItem = vm.TruckDetail[4];

                // TruckDetail[5] holds either a count followed by a unit suffix or free text. For
                // example, "3" plus the first suffix checks radio1 and puts "3" back in the count
                // entry; text with neither suffix goes to the description entry under radio3.
                if (vm.TruckDetail[5].EndsWith("파렛"))
                {
                    radio1.IsChecked = true;
                    etCargoCount.Text = vm.TruckDetail[5].Replace("파렛", "");
                }
                else if (vm.TruckDetail[5].EndsWith("박스"))
                {
                    radio2.IsChecked = true;
                    etCargoCount.Text = vm.TruckDetail[5].Replace("박스", "");
                }
                else
                {
                    radio3.IsChecked = true;
                    etCargoDesc.Text = vm.TruckDetail[5];
                }

                // Only the section for the current vehicle type is shown; CarType_Tapped toggles
                // the same two sections when the type changes.
                slTruckSection.IsVisible = true;
            }
            else if (curCarType.ID == ECarType.Auto)
            {
                slItemSection.IsVisible = true;
            }
        }

        public async Task Show()
        {
            await PopupNavigation.Instance.PushAsync(this);

            // The scrolls run after the push so the rows are laid out, and they center the
            // preselected car and item tiles without animation; the course row is not scrolled.
            await Task.WhenAll(new List<Task>
            {
                svCarType.ScrollToAsync(frameCarType, ScrollToPosition.Center, false),
                svItemType.ScrollToAsync(frameItemType, ScrollToPosition.Center, false)
            });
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
            await Common.PreventDoubleTapAsync(sender, PopupNavigation.Instance.PopAsync());
        }

        private void CarType_Tapped(object sender, EventArgs e)
        {
            var card = sender as Frame;
            var cartType = card.BindingContext as CarType;

            // When either end of the route is car-only, a tap on Auto only shows a toast and
            // returns, so the selection and visible sections stay as they were.
            if (isStartCarOnly || isDestCarOnly)
            {
                if (cartType.ID == ECarType.Auto)
                {
                    Common.Toast("오토바이 불가한 지역입니다. 다마스부터 이용가능합니다.", EToastDuration.SHORT);
                    return;
                }
            }

            VisualStateManager.GoToState(frameCarType, "Normal");
            frameCarType = card;
            curCarType = cartType;
            VisualStateManager.GoToState(frameCarType, "Selected");
            svCarType.ScrollToAsync(frameCarType, ScrollToPosition.Center, true);

            slTruckSection.IsVisible = curCarType.ID.Equals(ECarType.Truck);
            slItemSection.IsVisible = curCarType.ID.Equals(ECarType.Auto);

            // Hint order matters: for members with mileage shown, Truck and Van get the mileage
            // hint and return before the Damas and Labo checks; every other case falls through to
            // those checks or to hiding the hint.
            if (App.IsMember && AppShell.Instance.VM.IsMileageVisible)
            {
                if (curCarType.ID == ECarType.Truck || curCarType.ID == ECarType.Van)
                {
                    gvCarType.Text = "수익구조 특성상 마일리지 5% 적립됩니다.";
                    gvCarType.IsVisible = true;
                    return;
                }
            }

            if (curCarType.ID == ECarType.Damas)
            {
                gvCarType.Text = "적재가능한 차종인지 꼭 체크해주세요.";
                gvCarType.IsVisible = true;
                return;
            }

            if (curCarType.ID == ECarType.Labo)
            {
                gvCarType.Text = "회차발생시 비용이 부과되므로 주의하세요.";
                gvCarType.IsVisible = true;
                return;
            }

            // Reached only when no hint applies, which clears a hint left over from the previous
            // selection.
            gvCarType.IsVisible = false;
        }

        private void CourseType_Tapped(object sender, EventArgs e)
        {
            VisualStateManager.GoToState(frameCourseType, "Normal");
            frameCourseType = sender as Frame;
            curCourseType = frameCourseType.BindingContext as CourseType;
            VisualStateManager.GoToState(frameCourseType, "Selected");

            // Urgent and the two multi-leg route types each show their own hint; any other route
            // type clears and hides it.
            if (curCourseType.ID == ECourseType.Urgent)
            {
                gvCourse.Text = "긴급배송은 요금이 할증됩니다.";
                gvCourse.IsVisible = true;
                return;
            }

            if (curCourseType.ID == ECourseType.Two || curCourseType.ID == ECourseType.Multi)
            {
                gvCourse.Text = "편도보다 배차시간이 길어질 수 있습니다.";
                gvCourse.IsVisible = true;
                return;
            }
            
            gvCourse.Text = string.Empty;
            gvCourse.IsVisible = false;
        }

        private void ItemType_Tapped(object sender, EventArgs e)
        {
            VisualStateManager.GoToState(frameItemType, "Normal");
            frameItemType = sender as Frame;
            curItemType = frameItemType.BindingContext as ItemType;
            VisualStateManager.GoToState(frameItemType, "Selected");
            svItemType.ScrollToAsync(frameItemType, ScrollToPosition.Center, true);

            // Every item type except RequireConsult shows the motorbike-loading hint; choosing
            // RequireConsult hides it.
            if (curItemType.ID != EItemType.RequireConsult)
            {
                gvItemType.Text = "오토바이 적재가능한 물품만 취급합니다.";
                gvItemType.IsVisible = true;
                return;
            }

            gvItemType.IsVisible = false;
        }

        private void TruckDetail_Tapped(object sender, EventArgs e)
        {
            // The tapped frame's StyleId picks which picker to open; a StyleId that matches no
            // case leaves everything as it is.
            string type = (sender as Frame).StyleId;

            switch (type)
            {
                case "트럭톤수":
                    pkTruckWeight.Focus();
                    break;
                case "트럭종류":
                    pkTruckType.Focus();
                    break;
                case "상차방법":
                    pkLoadType.Focus();
                    break;
                case "하차방법":
                    pkUnloadType.Focus();
                    break;
                default: break;
            }
        }

        private void TruckWeight_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Filters truck types by weight index. For example, index 1 (1.4t) removes the two
            // axle-type entries, index 3 (3.5t) also removes the third type, and index 5 (11t)
            // removes only that third type. An unselected picker (index -1) takes the lightest
            // branch.
            if (pkTruckWeight.SelectedIndex < 4)
            {
                if (pkTruckWeight.SelectedIndex < 3)
                {
                    SetTruckTypeSource(TruckModel.List.FindAll(x => x.TypeName != "플축윙" && x.TypeName != "플축카고"));
                    return;
                }

                SetTruckTypeSource(TruckModel.List.FindAll(x => x.TypeName != "플축윙" && x.TypeName != "플축카고" && x.TypeName != "호루"));
                return;
            }

            SetTruckTypeSource(TruckModel.List.FindAll(x => x.TypeName != "호루"));
        }

        private void SetTruckTypeSource(List<TruckModel> list)
        {
            var prevType = pkTruckType.SelectedItem as TruckModel;
            pkTruckType.ItemsSource = list;
            // Keeps the previous truck type only if the new list still contains it; otherwise the
            // selection is cleared, and Apply then asks the user to choose a type again.
            pkTruckType.SelectedItem = (prevType != null && list.Contains(prevType)) ? prevType : null;
        }

        /// <summary>
        /// Only the checked event (e.Value true) is handled, because checking one radio unchecks
        /// the others and those false events must not overwrite the suffix or visibility.
        /// </summary>
        private void RadioButton1_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                valueRadioButton = "파렛";
                slCargoCount.IsVisible = true;
                slCargoDesc.IsVisible = false;
            }
        }

        private void RadioButton2_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                valueRadioButton = "박스";
                slCargoCount.IsVisible = true;
                slCargoDesc.IsVisible = false;
            }
        }

        private void RadioButton3_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                valueRadioButton = "기타";
                slCargoCount.IsVisible = false;
                slCargoDesc.IsVisible = true;
            }
        }

        /// <summary>
        /// The sending button is disabled for the whole run to block repeated taps; each validation
        /// failure turns it back on before returning, and the success path turns it on again after
        /// the popup has closed and the fee is recalculated.
        /// </summary>
        private async void ApplyButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            if (curCarType.ID == ECarType.Truck)
            {
                if (pkTruckWeight.SelectedItem == null)
                {
                    Common.Toast("트럭톤수를 선택바랍니다.", EToastDuration.SHORT);
                    (sender as View).IsEnabled = true;
                    return;
                }

                if (pkTruckType.SelectedItem == null)
                {
                    Common.Toast("트럭종류를 선택바랍니다", EToastDuration.SHORT);
                    (sender as View).IsEnabled = true;
                    return;
                }

                if (pkLoadType.SelectedItem == null)
                {
                    Common.Toast("상차방법을 선택바랍니다", EToastDuration.SHORT);
                    (sender as View).IsEnabled = true;
                    return;
                }

                if (pkUnloadType.SelectedItem == null)
                {
                    Common.Toast("하차방법을 선택바랍니다", EToastDuration.SHORT);
                    (sender as View).IsEnabled = true;
                    return;
                }

                if (valueRadioButton == null)
                {
                    Common.Toast("적재물 종류를 선택바랍니다", EToastDuration.SHORT);
                    (sender as View).IsEnabled = true;
                    return;
                }

                // Holds the free text for the third radio, or the count with its unit suffix for
                // the other two; the constructor reads this same format back from TruckDetail[5].
                string cargoWeight;

                if (valueRadioButton == "기타")
                {
                    if (string.IsNullOrWhiteSpace(etCargoDesc.Text))
                    {
                        Common.Toast("적재물 내용을 입력바랍니다", EToastDuration.SHORT);
                        (sender as View).IsEnabled = true;
                        return;
                    }

                    cargoWeight = etCargoDesc.Text;
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(etCargoCount.Text))
                    {
                        Common.Toast("적재물 수량을 입력바랍니다", EToastDuration.SHORT);
                        (sender as View).IsEnabled = true;
                        return;
                    }

                    cargoWeight = etCargoCount.Text + valueRadioButton;
                }

                if (VM.CarType.ID == ECarType.Truck)
                {
                    VM.CarType = null;
                }

                // TruckDetail layout: 0 weight, 1 truck type code, 2 truck type name, 3 loading
                // method, 4 unloading method, 5 cargo text. JukyoCargo joins entries 3, 4 and 5
                // into one labeled string.
                VM.TruckDetail = new string[6];
                VM.TruckDetail[0] = pkTruckWeight.SelectedItem as string;
                VM.TruckDetail[1] = (pkTruckType.SelectedItem as TruckModel).TypeCode;
                VM.TruckDetail[2] = (pkTruckType.SelectedItem as TruckModel).TypeName;
                VM.TruckDetail[3] = pkLoadType.SelectedItem as string;
                VM.TruckDetail[4] = pkUnloadType.SelectedItem as string;
                VM.TruckDetail[5] = cargoWeight;
                VM.JukyoCargo = "상차:" + VM.TruckDetail[3] + ",하차:" + VM.TruckDetail[4] + ",내용:" + VM.TruckDetail[5];

                // Any loading or unloading choice other than the first means the driver or extra
                // workers must help, so the user is asked to agree the extra cost before the popup
                // closes.
                if (pkLoadType.SelectedIndex > 0 || pkUnloadType.SelectedIndex > 0)
                {
                    await DisplayAlert("추가요금협의", "상하차시 기사님 또는 추가인력의 수작업이 필요한 경우에는 추가요금 협의바랍니다.", "확인");
                }
            }
            else
            {
                // For non-truck vehicles, the truck data and cargo summary are cleared so that
                // values from an earlier truck order do not carry over.
                VM.TruckDetail = null;
                VM.JukyoCargo = null;
            }

            VM.CarType = curCarType;
            VM.CourseType = curCourseType;
            VM.ItemType = curItemType;

            // The popup is closed before the fee is recalculated, so the recalculation runs on the
            // view model after all three types have been assigned.
            await PopupNavigation.Instance.PopAsync();
            await VM.CalcStartDestFee();

            (sender as View).IsEnabled = true;
        }
    }
}
