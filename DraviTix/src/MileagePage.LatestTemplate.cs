/*
 * Builds, in code, the item template for a list of recent mileage entries: each item is a grid row
 * with a date, a memo and an amount, followed by a one-unit separator line. Sizes, margins and
 * padding go through the two RelativeValue helpers, which call the RelativeSize and RelativeThick
 * markup extensions directly. Styles, colors and converters are looked up by key through
 * FindResource, first in the page's resources and then in the application's.
 */
using DraviTix.MarkupExtension;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MileagePage : ContentPage
    {
        private DataTemplate CreateLatestMileageItemTemplate()
        {
            // The factory runs once for each item the template creates, so every row gets its own
            // fresh views and bindings to that item's binding context.
            return new DataTemplate(() =>
            {
                var row = new StackLayout();

                var grid = new Grid
                {
                    HeightRequest = RelativeValue(50d),
                    Margin = RelativeValue(new Thickness(0d, 1d, 0d, 0d)),
                    Padding = RelativeValue(new Thickness(19d, 0d)),
                };
                // The star weights add up to 100, so the date, memo and amount columns take 20%,
                // 55% and 25% of the width left inside the padding.
                grid.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("20*, 55*, 25*"));

                var dateLabel = new Label
                {
                    Style = (Style)FindResource("medium-black"),
                    FontSize = RelativeValue(12d),
                    TextColor = (Color)FindResource("colorPlaceholder"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                };
                Grid.SetColumn(dateLabel, 0);
                // The yyyy.MM.dd format pads month and day to two digits, so every date has the
                // same length.
                dateLabel.SetBinding(Label.TextProperty, new Binding("RegDate", stringFormat: "{0:yyyy.MM.dd}"));
                grid.Children.Add(dateLabel);

                var memoLabel = new Label
                {
                    Style = (Style)FindResource("bold-black"),
                    FontSize = RelativeValue(12d),
                    CharacterSpacing = -0.5,
                    LineBreakMode = LineBreakMode.MiddleTruncation,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                };
                Grid.SetColumn(memoLabel, 1);
                memoLabel.SetBinding(Label.TextProperty, new Binding("Memo"));
                grid.Children.Add(memoLabel);

                var amountLabel = new Label
                {
                    Style = (Style)FindResource("medium-black"),
                    FontSize = RelativeValue(12d),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                };
                Grid.SetColumn(amountLabel, 2);
                // Amount is bound twice: this converter supplies the displayed text, and the next
                // binding's converter supplies the text color from the same value.
                amountLabel.SetBinding(Label.TextProperty, new Binding("Amount", converter: (IValueConverter)FindResource("MileageStringConverter")));
                amountLabel.SetBinding(Label.TextColorProperty, new Binding("Amount", converter: (IValueConverter)FindResource("MileageColorConverter")));
                grid.Children.Add(amountLabel);

                row.Children.Add(grid);

                var separator = new BoxView
                {
                    HeightRequest = RelativeValue(1d),
                    Color = (Color)FindResource("colorTextAction"),
                };
                row.Children.Add(separator);

                return row;
            });
        }

        private static double RelativeValue(double size)
        {
            // ProvideValue is called with a null service provider, outside XAML.
            return (double)((IMarkupExtension)new RelativeSize { Size = size }).ProvideValue(null);
        }

        private static Thickness RelativeValue(Thickness thick)
        {
            return (Thickness)((IMarkupExtension)new RelativeThick { Thick = thick }).ProvideValue(null);
        }

        private object FindResource(string key)
        {
            // Keys defined on the page override application-wide keys; a key found in neither
            // yields null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
