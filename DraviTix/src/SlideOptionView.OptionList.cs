/*
 * Shows a popup list of options and reports the one the user taps. Both constructors load the
 * XAML, call Constants.UsingScheme on the page and bind the given list to GridList; the second
 * also sets the popup animation. A tap toggles the row's check image, pauses, closes the popup and
 * then passes the tapped row's model to SelectedSortOption. A nested trigger action returns an
 * element to its Normal visual state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common_QuickStd;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    public partial class SlideOptionView : Rg.Plugins.Popup.Pages.PopupPage
    {
        public string DefaultText = ConstantValues.Auto_sort;

        public SlideOptionView(string DefaultText, List<CommonModel> OptionList)
        {
            InitializeComponent();

            if (HomeScreen.IsRide)
            {
                this.DefaultText = ConstantValues.Sort_Rides;
            }

            // XAML bindings resolve against this page itself.
            BindingContext = this;

            Constants.UsingScheme(this);

            this.GridList.ItemsSource = OptionList;

            this.DefaultText = DefaultText;
        }

        public SlideOptionView(string DefaultText, List<CommonModel> OptionList, APageAnimation aPageAnimation)
        {
            InitializeComponent();

            if (HomeScreen.IsRide)
            {
                this.DefaultText = ConstantValues.Sort_Rides;
            }

            Animation = aPageAnimation;

            BindingContext = this;

            Constants.UsingScheme(this);

            this.GridList.ItemsSource = OptionList;

            this.DefaultText = DefaultText;
        }


        public void CarType_Tapped(object sender, EventArgs e)
        {
            // The check image is looked up by name in the grid two levels above the tapped frame;
            // if none is found, nothing is toggled.
            if (((sender as Frame).Parent.Parent as Grid).FindByName("imgCheck") is Image imgNextBtn)
                imgNextBtn.IsVisible = !imgNextBtn.IsVisible;

            // The 200 ms pause lets the toggled check show briefly before the popup closes.
            Task.Delay(200).ContinueWith((xx) =>
            {


                PopupNavigation.Instance.PopAsync(true);

                Device.BeginInvokeOnMainThread(() =>
                {

                    // The chosen model comes from the CommandParameter of the frame's first
                    // gesture recognizer; if it is not a CommonModel, no callback runs.
                    if (((sender as Frame).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter is CommonModel CurrentSelectedItem)
                    {
                        SelectedSortOption?.Invoke(CurrentSelectedItem);
                    }
                });
            });
        }

        /// <summary>
        /// When no handler is set, a tap only closes the popup.
        /// </summary>
        public Action<CommonModel> SelectedSortOption;


        public class VisualStateTriggerAction : TriggerAction<VisualElement>
        {
            protected override void Invoke(VisualElement sender)
            {
                var vsg = sender.GetVisualStateGroups();

                // Only the element's first visual state group is searched.
                var targetState = vsg[0].States.FirstOrDefault(state => state.Name == "Normal");
                VisualStateManager.GoToState(sender, targetState.Name);
            }
        }
    }
}
