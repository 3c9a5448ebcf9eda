using DraviTix.MarkupExtension;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace DraviTix
{
    /// <summary>
    /// A tip on the fee shown at the top of the screen while SlideFeeView is open; the caller
    /// removes it when the slide closes.
    /// </summary>
    public class PopupFeeTip : PopupPage
    {
        public PopupFeeTip()
        {
            BackgroundColor = Color.FromHex("#B3000000");
            var tip = new Label
            {
                Text = "요금을 높이면 더 빠르게 배차될 수 있습니다.",
                Margin = ((Xamarin.Forms.Xaml.IMarkupExtension<Thickness>)new RelativeThick { Thick = new Thickness(20, 60, 20, 0) }).ProvideValue(null),
                FontSize = ((Xamarin.Forms.Xaml.IMarkupExtension<double>)new RelativeSize { Size = 14 }).ProvideValue(null),
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center
            };
            tip.SetValue(Label.FontFamilyProperty, Application.Current.Resources["font-medium"]);
            Content = new StackLayout { VerticalOptions = LayoutOptions.Start, Children = { tip } };
        }

        public void Show()
        {
            // Not awaited; the fee slide is pushed on top of it right away.
            PopupNavigation.Instance.PushAsync(this, false);
        }

        /// <summary>
        /// Taps outside do not close the tip; the caller does.
        /// </summary>
        protected override bool OnBackgroundClicked() => false;
    }
}
