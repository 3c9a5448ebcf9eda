/*
 * A popup that splits a total fee with a range slider moving in steps of 1000, where the upper
 * value is one part and the maximum minus the upper value is the other. Show pushes the page and
 * awaits a task that completes with the upper value after a confirmed apply. A back press, a
 * background tap or the back button completes it with null instead.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideFeeDivView : PopupPage
    {
        /// <summary>
        /// The remainder shown in lbCashFee, recomputed from the slider on each upper-value change.
        /// </summary>
        double cashFee;

        public SlideFeeDivView(double totalFee, string feeGbn)
        {
            InitializeComponent();

            slider.StepValue = 1000;
            slider.MinimumValue = 0;
            slider.MaximumValue = totalFee;
            slider.LowerValue = 0;

            // With feeGbn "3" the upper value starts at the full total, so the remainder is 0;
            // otherwise the upper value is 0 and the remainder is the full total.
            if (feeGbn == "3")
                slider.UpperValue = totalFee;
            else
                slider.UpperValue = 0;
            // Called by hand so the label shows the starting remainder before any drag, e.g. total
            // 5000 with upper 0 shows 5,000원.
            RangeSlider_UpperValueChanged(slider, EventArgs.Empty);
        }

        /// <summary>
        /// Set only by Show, so the handlers use ?. in case it is still null.
        /// </summary>
        TaskCompletionSource<double?> _tcs;
        public async Task<double?> Show()
        {
            _tcs = new TaskCompletionSource<double?>();

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(this);

            return await _tcs.Task;
        }

        protected override bool OnBackButtonPressed()
        {
            // TrySetResult returns false instead of throwing when the task is already completed,
            // so the later close paths are harmless.
            _tcs?.TrySetResult(null);
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            _tcs?.TrySetResult(null);
            return base.OnBackgroundClicked();
        }

        async void BackButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            _tcs?.TrySetResult(null);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            (sender as View).IsEnabled = true;
        }

        void RangeSlider_UpperValueChanged(object sender, EventArgs e)
        {
            // E.g. maximum 12000 with upper 5000 gives 7000.
            cashFee = (slider.MaximumValue - slider.UpperValue);
            lbCashFee.Text = string.Format("{0:n0}원", cashFee);
        }

        private async void ApplyButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            if (await DisplayAlert("", string.Format("신용 {0:n0} + 착불 {1:n0}\n변경할까요?", slider.UpperValue, cashFee), "예", "아니요"))
            {
                // Completes Show before the pop; if the prompt is declined, the popup stays open.
                _tcs?.TrySetResult(slider.UpperValue);
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            }
            (sender as View).IsEnabled = true;
        }
    }
}
