/*
 * Builds a list row's view in code instead of XAML and returns it as an object. The row is a stack
 * of two parts: a grid with a date-time, a start > destination path and an amount, then a thin
 * divider. Styles, colors and the converter come from FindStaticResource. Sizes and margins pass
 * through RelativeSize and RelativeThick, which run the project's markup extensions directly.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    public partial class OrderUsed : Xamarin.Forms.ContentPage
    {
        object LoadDataTemplate()
        {
            var rootLayout = new StackLayout();

            // Star widths split the width left after padding and the two 5-unit gaps in the ratio
            // 30:53:17. For example, 290 units left gives about 87, 154 and 49.
            var contentGrid = new Grid
            {
                HeightRequest = RelativeSize(50),
                Margin = RelativeThick(new Thickness(0d, 1d, 0d, 0d)),
                Padding = RelativeThick(new Thickness(19d, 0d)),
                ColumnSpacing = 5,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(53, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(17, GridUnitType.Star) },
                },
            };

            var startDateLabel = new Label();
            startDateLabel.SetValue(Grid.ColumnProperty, 0);
            // The two spaces in the format string appear literally between the date and the time.
            startDateLabel.SetBinding(Label.TextProperty, new Binding("주문일시", stringFormat: "{0:yyyy-MM-dd  HH:mm}"));
            startDateLabel.Style = (Style)FindStaticResource("medium-black");
            startDateLabel.FontSize = RelativeSize(12);
            startDateLabel.TextColor = (Color)FindStaticResource("colorPlaceholder");
            startDateLabel.HorizontalOptions = LayoutOptions.Center;
            startDateLabel.VerticalOptions = LayoutOptions.Center;
            contentGrid.Children.Add(startDateLabel);

            // Because the middle column is Auto and the side columns share the rest equally, the
            // arrow stays centered however long each place name is.
            var pathGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                },
            };
            // Puts the whole path in the wide middle column of the outer grid.
            pathGrid.SetValue(Grid.ColumnProperty, 1);

            var startLabel = new Label();
            startLabel.SetValue(Grid.ColumnProperty, 0);
            startLabel.Style = (Style)FindStaticResource("bold-black");
            startLabel.FontSize = RelativeSize(12);
            startLabel.CharacterSpacing = -0.5;
            // NoWrap keeps each place on one line, so long names are cut off and the fixed row
            // height holds.
            startLabel.LineBreakMode = LineBreakMode.NoWrap;
            startLabel.HorizontalOptions = LayoutOptions.Center;
            // The converter receives the values in the order listed: "출발지", then "출발동". The
            // destination label uses the same converter with its pair in the same order.
            startLabel.SetBinding(Label.TextProperty, new MultiBinding
            {
                Converter = (IMultiValueConverter)FindStaticResource("MultiUsedDongConverter"),
                Bindings =
                {
                    new Binding("출발지"),
                    new Binding("출발동"),
                },
            });
            pathGrid.Children.Add(startLabel);

            var arrowLabel = new Label
            {
                Text = ">",
            };
            // Column 1 is Auto, so this width request sets the space taken by the arrow column.
            arrowLabel.SetValue(Grid.ColumnProperty, 1);
            arrowLabel.WidthRequest = RelativeSize(10);
            arrowLabel.Style = (Style)FindStaticResource("bold-black");
            arrowLabel.FontSize = RelativeSize(12);
            pathGrid.Children.Add(arrowLabel);

            var destinationLabel = new Label();
            destinationLabel.SetValue(Grid.ColumnProperty, 2);
            destinationLabel.Style = (Style)FindStaticResource("bold-black");
            destinationLabel.FontSize = RelativeSize(12);
            destinationLabel.CharacterSpacing = -0.5;
            destinationLabel.LineBreakMode = LineBreakMode.NoWrap;
            destinationLabel.HorizontalOptions = LayoutOptions.Center;
            destinationLabel.SetBinding(Label.TextProperty, new MultiBinding
            {
                Converter = (IMultiValueConverter)FindStaticResource("MultiUsedDongConverter"),
                Bindings =
                {
                    new Binding("도착지"),
                    new Binding("도착동"),
                },
            });
            pathGrid.Children.Add(destinationLabel);

            contentGrid.Children.Add(pathGrid);

            var costLabel = new Label();
            costLabel.SetValue(Grid.ColumnProperty, 2);
            // "n0" adds group separators and drops decimals, rounding: 12345.6 becomes "12,346원".
            // The separator depends on the current culture.
            costLabel.SetBinding(Label.TextProperty, new Binding("총금액", stringFormat: "{0:n0}원"));
            costLabel.Style = (Style)FindStaticResource("medium-black");
            costLabel.FontSize = RelativeSize(12);
            costLabel.TextColor = (Color)FindStaticResource("colorMain");
            // End pushes the amount to the right edge of the narrow last column.
            costLabel.HorizontalOptions = LayoutOptions.End;
            costLabel.VerticalOptions = LayoutOptions.Center;
            contentGrid.Children.Add(costLabel);

            rootLayout.Children.Add(contentGrid);

            // Sits below the grid as a separate child of the stack, so it spans the full row
            // width.
            var divider = new BoxView();
            divider.HeightRequest = RelativeSize(1);
            divider.Color = (Color)FindStaticResource("colorTextAction");
            rootLayout.Children.Add(divider);

            return rootLayout;
        }

        /// <summary>
        /// Checks the page's own dictionary first, guarding against it being null. Otherwise it
        /// falls back to the application dictionary, whose indexer throws if the key is missing
        /// there too.
        /// </summary>
        object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        static double RelativeSize(double size)
        {
            var extension = new global::DraviTix.MarkupExtension.RelativeSize
            {
                Size = size,
            };
            // The extension is called with a null service provider. The result is unboxed, so
            // ProvideValue must return a boxed double or this throws InvalidCastException.
            return (double)((IMarkupExtension)extension).ProvideValue(null);
        }

        static Thickness RelativeThick(Thickness thick)
        {
            var extension = new global::DraviTix.MarkupExtension.RelativeThick
            {
                Thick = thick,
            };
            // Same pattern as RelativeSize, except the boxed result must be a Thickness.
            return (Thickness)((IMarkupExtension)extension).ProvideValue(null);
        }
    }
}
