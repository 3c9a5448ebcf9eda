/*
 * Builds, in code, the view for one order card on the OrderUsed page: a header with the received
 * time and a details link, then a framed card that shows the order's state, its duration and
 * progress, and its start and destination. CreateOrderItemView assembles the card and calls
 * CreateLocationView once for each end of the route. Every binding is set without a Source, so
 * each one resolves against whatever BindingContext the returned view receives. Styles, colours
 * and converters come from FindTemplateResource. Sizes and thicknesses go through the RelativeSize
 * and RelativeThick markup extensions.
 */
using DraviTix.MarkupExtension;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

using Application = Xamarin.Forms.Application;

namespace DraviTix
{
    public partial class OrderUsed : ContentPage
    {
        private View CreateOrderItemView()
        {
            // Root of the card, and it is what gets returned. Its children are stacked as the
            // header first and the tinted frame second.
            var item = new StackLayout
            {
                Spacing = RelativeSizeOf(6d)
            };
            // Only iOS gets extra right and bottom padding here. Other platforms keep the layout's
            // default.
            if (Device.RuntimePlatform == Device.iOS)
                item.Padding = RelativeThickOf(new Thickness(0d, 0d, 2d, 2d));

            // The recognizer sits on the root, so a tap anywhere on the card, not only on the "오더
            // 상세보기" link, raises OpenOrderDetail_Tapped.
            var tap = new TapGestureRecognizer();
            tap.Tapped += OpenOrderDetail_Tapped;
            item.GestureRecognizers.Add(tap);

            // Header: received time and the details link
            var header = new StackLayout { Orientation = StackOrientation.Horizontal };

            var receivedLabel = new Label
            {
                Margin = RelativeThickOf(new Thickness(8d, 0d, 0d, 0d)),
                Style = (Style)FindTemplateResource("medium-black"),
                FontSize = RelativeSizeOf(12d),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The format only applies when 접수시간 is a date value. It writes the date and time with
            // two spaces between them.
            receivedLabel.SetBinding(Label.TextProperty, new Binding("접수시간", stringFormat: "{0:yyyy-MM-dd  HH:mm}"));
            header.Children.Add(receivedLabel);

            var detailLink = new StackLayout { Orientation = StackOrientation.Horizontal };
            detailLink.Children.Add(new Label
            {
                Text = "오더 상세보기",
                Style = (Style)FindTemplateResource("medium-black"),
                FontSize = RelativeSizeOf(12d)
            });
            detailLink.Children.Add(new Image
            {
                Source = "ic_chevron_right_gray",
                WidthRequest = RelativeSizeOf(17d),
                Margin = RelativeThickOf(new Thickness(5d, 0d, 0d, 0d))
            });
            header.Children.Add(detailLink);
            item.Children.Add(header);

            // Card tinted by the order state
            var outerFrame = new Frame
            {
                CornerRadius = 7f
            };
            // The outer frame's padding is the strip of its bound background that shows around the
            // inner frame. Android gets a thicker right and bottom edge, and any other platform
            // shows no edge.
            if (Device.RuntimePlatform == Device.Android)
                outerFrame.Padding = RelativeThickOf(new Thickness(2d, 2d, 3d, 3d));
            else if (Device.RuntimePlatform == Device.iOS)
                outerFrame.Padding = RelativeThickOf(new Thickness(2d));
            else
                outerFrame.Padding = default(Thickness);
            // The same 상태 value drives the tint through OrderStateColorConverter, with "30" passed
            // as the converter parameter.
            outerFrame.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("상태", converter: (IValueConverter)FindTemplateResource("OrderStateColorConverter"), converterParameter: "30"));

            var innerFrame = new Frame
            {
                Padding = RelativeThickOf(new Thickness(20d, 18d, 20d, 25d)),
                CornerRadius = 5f
            };

            var body = new StackLayout();

            // State and expected duration
            var stateRow = new StackLayout { Orientation = StackOrientation.Horizontal };

            var stateLabel = new Label
            {
                Style = (Style)FindTemplateResource("bold-black"),
                FontSize = RelativeSizeOf(14d),
                CharacterSpacing = -0.58,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The state text is not the raw 상태 value. It is whatever OrderStateConverter maps it
            // to.
            stateLabel.SetBinding(Label.TextProperty,
                new Binding("상태", converter: (IValueConverter)FindTemplateResource("OrderStateConverter")));
            stateRow.Children.Add(stateLabel);

            var durationLabel = new Label
            {
                Style = (Style)FindTemplateResource("bold-black"),
                FontSize = RelativeSizeOf(14d),
                TextColor = (Color)FindTemplateResource("colorMainDark"),
                CharacterSpacing = -0.58
            };
            durationLabel.SetBinding(Label.TextProperty, new Binding("예상소요시간"));
            // EqualConverter yields true only when 상태 equals the parameter "12". The progress bar
            // below uses the same test, so both show and hide together.
            durationLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("상태", converter: new EqualConverter(), converterParameter: "12"));
            stateRow.Children.Add(durationLabel);
            body.Children.Add(stateRow);

            var progress = new ProgressBar
            {
                Margin = RelativeThickOf(new Thickness(0d, 17d, 0d, 0d)),
                ProgressColor = (Color)FindTemplateResource("colorMain")
            };
            // ProgressBar clamps Progress to the range 0 to 1, so 진행률 must be a fraction. A value
            // of 0.4 fills 40%, while a value of 40 would draw a full bar.
            progress.SetBinding(ProgressBar.ProgressProperty, new Binding("진행률"));
            progress.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("상태", converter: new EqualConverter(), converterParameter: "12"));
            body.Children.Add(progress);

            // Start and destination
            var route = new Grid
            {
                Margin = RelativeThickOf(new Thickness(0d, 25d, 0d, 0d))
            };
            // The two star columns split whatever the auto column leaves. Suppose
            // RelativeSizeOf(70d) gives 70, the grid is 300 wide and the default column spacing is
            // 6. Then start and destination each get (300 - 70 - 12) / 2 = 109.
            route.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            route.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            route.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var start = CreateLocationView("출발위치", "출발동");
            Grid.SetColumn(start, 0);
            route.Children.Add(start);

            var arrow = new Grid
            {
                WidthRequest = RelativeSizeOf(70d),
                HeightRequest = RelativeSizeOf(70d)
            };
            Grid.SetColumn(arrow, 1);
            // The ellipse fills the whole 70x70 cell as a grey circle. The arrow is then layered
            // on top of it, centred vertically.
            arrow.Children.Add(new Ellipse
            {
                Fill = new SolidColorBrush(Color.FromHex("#F2F2F2")),
                StrokeThickness = 0d
            });
            var arrowHolder = new StackLayout
            {
                Spacing = RelativeSizeOf(5d),
                VerticalOptions = LayoutOptions.Center
            };
            arrowHolder.Children.Add(new Image
            {
                Source = "right",
                WidthRequest = RelativeSizeOf(24d),
                HeightRequest = RelativeSizeOf(24d)
            });
            arrow.Children.Add(arrowHolder);
            route.Children.Add(arrow);

            var destination = CreateLocationView("도착위치", "도착동");
            Grid.SetColumn(destination, 2);
            route.Children.Add(destination);

            body.Children.Add(route);

            innerFrame.Content = body;
            outerFrame.Content = innerFrame;
            item.Children.Add(outerFrame);
            return item;
        }

        /// <summary>
        /// Builds one end of the route from two binding paths: a bold place name and a smaller dong
        /// line passed through SingleDongConverter. Both labels truncate at the tail so that a long
        /// name stays within its star column.
        /// </summary>
        private StackLayout CreateLocationView(string locationPath, string dongPath)
        {
            var location = new StackLayout
            {
                Spacing = RelativeSizeOf(1d),
                VerticalOptions = LayoutOptions.Center
            };

            var placeLabel = new Label
            {
                Style = (Style)FindTemplateResource("bold-black"),
                FontSize = RelativeSizeOf(14d),
                CharacterSpacing = -0.58,
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.Center
            };
            placeLabel.SetBinding(Label.TextProperty, new Binding(locationPath));
            location.Children.Add(placeLabel);

            var dongLabel = new Label
            {
                Style = (Style)FindTemplateResource("reqular-black"),
                FontSize = RelativeSizeOf(14d),
                CharacterSpacing = -0.58,
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.Center
            };
            dongLabel.SetBinding(Label.TextProperty,
                new Binding(dongPath, converter: (IValueConverter)FindTemplateResource("SingleDongConverter")));
            location.Children.Add(dongLabel);

            return location;
        }

        /// <summary>
        /// Looks in the page's own Resources first and falls back to the application's. The
        /// fallback indexer throws when the key is in neither. The callers also cast each result,
        /// so a resource of the wrong type throws as well.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private static double RelativeSizeOf(double size)
        {
            // ProvideValue is called with a null service provider. The result is unboxed straight
            // to double, so the extension must return a double.
            return (double)((IMarkupExtension)new RelativeSize { Size = size }).ProvideValue(null);
        }

        private static Thickness RelativeThickOf(Thickness thick)
        {
            // Same pattern as RelativeSizeOf: the returned value is cast directly to Thickness.
            return (Thickness)((IMarkupExtension)new RelativeThick { Thick = thick }).ProvideValue(null);
        }
    }
}
