/*
 * Builds, in code, the row template for the search results list: a gray pin image beside a bold
 * main line and a regular sub line, with a thin separator underneath. Sizes and margins go through
 * the relative-size markup extensions so they scale. Fonts and colors are looked up first in the
 * page's resources, then in the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Converters;

namespace DraviTix
{
    public partial class SearchPage : ContentPage
    {
        private DataTemplate CreateSearchItemTemplate()
        {
            // The factory lambda runs for each realized item, so every row gets its own controls,
            // and the bindings resolve against that item's MainText and SubText.
            return new DataTemplate(() =>
            {
                var pinImage = new Image
                {
                    Source = "pin_gray",
                    WidthRequest = ScaledSize(20d),
                    Margin = ScaledThickness(new Thickness(15d, 0d, 12d, 0d))
                };

                var mainLabel = new Label
                {
                    FontFamily = (string)FindResource("font-bold"),
                    FontSize = ScaledSize(14d),
                    CharacterSpacing = -0.88,
                    TextColor = Color.Black,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                mainLabel.SetBinding(Label.TextProperty, "MainText");

                var subLabel = new Label
                {
                    FontFamily = (string)FindResource("font-regular"),
                    FontSize = ScaledSize(12d),
                    CharacterSpacing = -0.88,
                    TextColor = Color.Black,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                subLabel.SetBinding(Label.TextProperty, "SubText");
                // Hides the sub line when SubText is null or empty, so a one-line result has its
                // main text centered vertically in the row.
                subLabel.SetBinding(VisualElement.IsVisibleProperty, "SubText", converter: new IsNotNullOrEmptyConverter());

                var textStack = new StackLayout
                {
                    Spacing = ScaledSize(5d),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                textStack.Children.Add(mainLabel);
                textStack.Children.Add(subLabel);

                // The fixed scaled height keeps rows uniform, and tail truncation on both labels
                // keeps long text within it.
                var rowStack = new StackLayout
                {
                    HeightRequest = ScaledSize(59d),
                    Orientation = StackOrientation.Horizontal
                };
                rowStack.Children.Add(pinImage);
                rowStack.Children.Add(textStack);

                var separator = new BoxView
                {
                    HeightRequest = ScaledSize(1d),
                    Color = (Color)FindResource("colorBorderSpacing")
                };

                var root = new StackLayout();
                root.Children.Add(rowStack);
                root.Children.Add(separator);
                return root;
            });
        }

        private static double ScaledSize(double size)
        {
            var extension = new MarkupExtension.RelativeSize { Size = size };
            // Passes a null service provider, and the cast means the extension must return a boxed
            // double here.
            return (double)((IMarkupExtension)extension).ProvideValue(null);
        }

        private static Thickness ScaledThickness(Thickness thickness)
        {
            var extension = new MarkupExtension.RelativeThick { Thick = thickness };
            return (Thickness)((IMarkupExtension)extension).ProvideValue(null);
        }

        private object FindResource(string key)
        {
            // A page-level entry wins; otherwise the application dictionary is used, and its
            // indexer throws if the key is absent there too.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
