/*
 * Builds the row template for the page's full mileage list in code rather than XAML.
 * CreateAllMileageItemTemplate wraps CreateMileageItemView in a DataTemplate, so each item's
 * labels bind to its RegDate, Memo, Amount and Total. Styles, colors and converters are looked up
 * by key through FindStaticResource, and sizes and margins pass through the RelativeSize and
 * RelativeThick extensions.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DraviTix.Model;
using DraviTix.MarkupExtension;

namespace DraviTix
{
    public partial class MileagePage : ContentPage
    {
        private DataTemplate CreateAllMileageItemTemplate()
        {
            // This factory overload gives each realized item its own view, built by one call to
            // CreateMileageItemView, with bindings resolving against that item's context.
            return new DataTemplate(CreateMileageItemView);
        }

        private View CreateMileageItemView()
        {
            var root = new StackLayout();

            var row = new Grid
            {
                HeightRequest = RelativeSizeOf(50d),
                Margin = RelativeThickOf(new Thickness(0d, 1d, 0d, 0d)),
                Padding = RelativeThickOf(new Thickness(19d, 0d)),
            };
            // The star weights add up to 100, so the columns take 20%, 35%, 25% and 20% of the
            // padded row width, and changing one weight shifts them all.
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

            var dateLabel = new Label();
            Grid.SetColumn(dateLabel, 0);
            dateLabel.SetBinding(Label.TextProperty, new Binding("RegDate", stringFormat: "{0:yyyy.MM.dd}"));
            dateLabel.Style = (Style)FindStaticResource("medium-black");
            dateLabel.FontSize = RelativeSizeOf(12d);
            dateLabel.TextColor = (Color)FindStaticResource("colorPlaceholder");
            dateLabel.HorizontalOptions = LayoutOptions.Center;
            dateLabel.VerticalOptions = LayoutOptions.Center;
            row.Children.Add(dateLabel);

            var memoLabel = new Label();
            Grid.SetColumn(memoLabel, 1);
            memoLabel.SetBinding(Label.TextProperty, new Binding("Memo"));
            memoLabel.Style = (Style)FindStaticResource("bold-black");
            memoLabel.FontSize = RelativeSizeOf(12d);
            memoLabel.CharacterSpacing = -0.5;
            // Long memos are cut in the middle, so both ends stay visible in the fixed-height row.
            memoLabel.LineBreakMode = LineBreakMode.MiddleTruncation;
            memoLabel.HorizontalOptions = LayoutOptions.Center;
            memoLabel.VerticalOptions = LayoutOptions.Center;
            row.Children.Add(memoLabel);

            var amountLabel = new Label();
            Grid.SetColumn(amountLabel, 2);
            // Amount is bound twice, once for text and once for color, each through its own
            // converter, so the shown value and its color follow the same source.
            amountLabel.SetBinding(Label.TextProperty, new Binding("Amount", converter: (IValueConverter)FindStaticResource("MileageStringConverter")));
            amountLabel.Style = (Style)FindStaticResource("medium-black");
            amountLabel.FontSize = RelativeSizeOf(12d);
            amountLabel.SetBinding(Label.TextColorProperty, new Binding("Amount", converter: (IValueConverter)FindStaticResource("MileageColorConverter")));
            amountLabel.HorizontalOptions = LayoutOptions.End;
            amountLabel.VerticalOptions = LayoutOptions.Center;
            row.Children.Add(amountLabel);

            var totalLabel = new Label();
            Grid.SetColumn(totalLabel, 3);
            // With n0, 12345 shows as 12,345 (the separator depends on culture), followed by the
            // fixed suffix.
            totalLabel.SetBinding(Label.TextProperty, new Binding("Total", stringFormat: "{0:n0}원"));
            totalLabel.Style = (Style)FindStaticResource("medium-black");
            totalLabel.FontSize = RelativeSizeOf(12d);
            totalLabel.HorizontalOptions = LayoutOptions.End;
            totalLabel.VerticalOptions = LayoutOptions.Center;
            row.Children.Add(totalLabel);

            root.Children.Add(row);

            // The divider sits below the grid in the outer StackLayout, giving each row its bottom
            // line.
            var divider = new BoxView
            {
                HeightRequest = RelativeSizeOf(1d),
                Color = (Color)FindStaticResource("colorTextAction"),
            };
            root.Children.Add(divider);

            return root;
        }

        private object FindStaticResource(string key)
        {
            // Page-level entries win over application-level ones with the same key, and the null
            // check covers a page without its own dictionary.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private static double RelativeSizeOf(double size)
        {
            // The extension is called directly with a null service provider instead of from
            // markup, and its result is unboxed to double.
            return (double)((IMarkupExtension)new RelativeSize { Size = size }).ProvideValue(null);
        }

        private static Thickness RelativeThickOf(Thickness thick)
        {
            return (Thickness)((IMarkupExtension)new RelativeThick { Thick = thick }).ProvideValue(null);
        }
    }
}
