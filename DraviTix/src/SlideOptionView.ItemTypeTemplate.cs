/*
 * Builds the item template for a popup page's list of selectable types: each item becomes a
 * tappable card with an icon and two centred labels, bound to the item's Icon, Display and
 * Discription properties. Sizes, padding and colours come from two helpers. One scales a design
 * value through a markup extension. The other looks a resource key up in the page's resources,
 * then the application's. Each card carries a Normal and a Selected visual state, so it can switch
 * its look from outside.
 */
using DraviTix.MarkupExtension;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    public partial class SlideOptionView : PopupPage
    {
        private DataTemplate CreateItemTypeTemplate()
        {
            // The factory runs once per item, so every card gets its own views, tap recognizer and
            // state group.
            return new DataTemplate(() =>
            {
                var oIcon = new Image
                {
                    WidthRequest = RelativeSizeOf(38d),
                    HeightRequest = RelativeSizeOf(38d)
                };
                // Binding paths resolve against the item's BindingContext, so they must match the
                // item's property names exactly, including the spelling "Discription".
                oIcon.SetBinding(Image.SourceProperty, "Icon");

                var oDisplay = new Label
                {
                    Style = (Style)FindResource("bold-black"),
                    FontSize = RelativeSizeOf(14d),
                    HorizontalOptions = LayoutOptions.Center
                };
                oDisplay.SetBinding(Label.TextProperty, "Display");

                var oDiscription = new Label
                {
                    Style = (Style)FindResource("reqular-black"),
                    FontSize = RelativeSizeOf(13d),
                    HorizontalOptions = LayoutOptions.Center
                };
                oDiscription.SetBinding(Label.TextProperty, "Discription");

                var oContent = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center
                };
                oContent.Children.Add(oIcon);
                oContent.Children.Add(oDisplay);
                oContent.Children.Add(oDiscription);

                var oInnerFrame = new Frame
                {
                    CornerRadius = 8f,
                    Content = oContent
                };

                var oItemFrame = new Frame
                {
                    WidthRequest = RelativeSizeOf(130d),
                    HeightRequest = RelativeSizeOf(80d),
                    Padding = (Thickness)((IMarkupExtension)new RelativeThick { Thick = new Thickness(3d) }).ProvideValue(null),
                    BorderColor = (Color)FindResource("colorTextAction"),
                    CornerRadius = 10f,
                    HorizontalOptions = LayoutOptions.Start,
                    Content = oInnerFrame
                };

                var oTap = new TapGestureRecognizer();
                // All cards share one handler, and the sender is this outer frame, whose
                // BindingContext is the tapped item.
                oTap.Tapped += ItemType_Tapped;
                oItemFrame.GestureRecognizers.Add(oTap);

                // Normal has no setters, so leaving Selected undoes its setters and brings back
                // the border colour set above.
                var oNormal = new VisualState { Name = "Normal" };

                var oSelected = new VisualState { Name = "Selected" };
                oSelected.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = FindResource("colorLavender") });
                oSelected.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindResource("colorLavender") });

                var oCommonStates = new VisualStateGroup { Name = "CommonStates" };
                oCommonStates.States.Add(oNormal);
                oCommonStates.States.Add(oSelected);

                VisualStateManager.GetVisualStateGroups(oItemFrame).Add(oCommonStates);

                // The wrapper lets the Start option keep the card at its requested width instead
                // of stretching it.
                var oRoot = new StackLayout();
                oRoot.Children.Add(oItemFrame);
                return oRoot;
            });
        }

        private static double RelativeSizeOf(double dSize)
        {
            // The extension is called with a null service provider, and its result is unboxed
            // straight to double.
            return (double)((IMarkupExtension)new RelativeSize { Size = dSize }).ProvideValue(null);
        }

        private object FindResource(string strKey)
        {
            // Page resources are checked first, so a page-level key hides an application key with
            // the same name.
            if (Resources != null && Resources.TryGetValue(strKey, out object oValue))
                return oValue;

            if (Application.Current != null && Application.Current.Resources.TryGetValue(strKey, out oValue))
                return oValue;

            // Callers get null when neither dictionary holds the key.
            return null;
        }
    }
}
