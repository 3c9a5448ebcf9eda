/*
 * Builds the row template for the OrderUsed page. Each row is a vertical stack holding a
 * five-column grid and a thin divider line beneath it. The grid shows, from left to right: the
 * "주문일자" value as a date, the "부서" and "담당" values as single-line text, and a route. The route is
 * "출발지", a ">" separator, and a value the MultiUsedDongConverter resource builds from "도착지" and
 * "도착동". The last column shows "총금액" as a whole-number amount. Styles, colours and the converter
 * all come from application resources, and sizes and thicknesses pass through the RelativeSize and
 * RelativeThick helpers.
 */
using DraviTix.MarkupExtension;
using DraviTix.TrayView;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    public partial class OrderUsed : ContentPage
    {  
        /// <summary>
        /// Returns a template rather than views, so nothing is built and no resource is looked up
        /// when this method runs. Each row's views are created later, whenever the template is
        /// instantiated for an item, and they bind against that item's binding context. The binding
        /// paths are plain property names, so each bound item must expose properties with exactly
        /// those names for the labels to show text. A missing property leaves its label empty
        /// rather than throwing.
        /// </summary>
        DataTemplate LoadDataTemplate()
        {
            // The factory runs once per created row and returns a new view tree each time, so no
            // views are shared between rows. Every resource lookup inside also runs per row. The
            // ResourceDictionary indexer throws for a key that isn't defined, and the (Color) and
            // IMultiValueConverter casts throw if the stored value has another type. The "as
            // Style" casts instead give null and leave the label unstyled.
            return new DataTemplate(() =>
            {
                // Star widths 20, 18, 12, 35 and 15 add up to 100, so each is a percentage of the
                // grid's inner width. With 300 units left after padding, the columns get 60, 54,
                // 36, 105 and 45, and ColumnSpacing 0 adds no gaps. Inside the route column, a
                // Star/Auto/Star grid keeps ">" at its own width and splits the rest equally
                // between origin and destination. The date format takes effect only for date
                // values; a string is shown unchanged. "{0:n0}원" rounds to a whole number with
                // group separators, so 12345.6 shows as "12,346원" under a comma culture.
                return new StackLayout { Children = { new Grid { HeightRequest = 50.RelativeSize(),
                                                                 Margin = new Thickness(0,1,0,0).RelativeThick (),
                                                                 Padding = new Thickness(10,0).RelativeThick (),
                                                        
                                                                 ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition() { Width = new GridLength(20, GridUnitType.Star) },
                                                                                                                       new ColumnDefinition() { Width = new GridLength(18, GridUnitType.Star) },
                                                                                                                       new ColumnDefinition() { Width = new GridLength(12, GridUnitType.Star) },
                                                                                                                       new ColumnDefinition() { Width = new GridLength(35, GridUnitType.Star) },
                                                                                                                       new ColumnDefinition() { Width = new GridLength(15, GridUnitType.Star) } },
                                                                 ColumnSpacing = 0,
                                                                 Children = {
                                                                     new Label() { Style = Application.Current.Resources["medium-black"] as Style,
                                                                                   FontSize = 12.RelativeSize(),
                                                                                   TextColor = (Color)Application.Current.Resources["colorPlaceholder"],
                                                                                   HorizontalOptions = LayoutOptions.Center,
                                                                                   VerticalOptions = LayoutOptions.Center }.SetColumn(0).SetBinding (Label.TextProperty, new Binding("주문일자") { StringFormat = "{0:yyyy-MM-dd}"}),

                                                                     new Label() { Style = Application.Current.Resources["medium-black"] as Style,
                                                                                   FontSize = 12.RelativeSize(),
                                                                                   TextColor = (Color)Application.Current.Resources["colorPlaceholder"],
                                                                                   LineBreakMode = LineBreakMode.NoWrap,
                                                                                   HorizontalOptions = LayoutOptions.Center,
                                                                                   VerticalOptions = LayoutOptions.Center }.SetColumn(1).SetBinding (Label.TextProperty, "부서"),

                                                                     new Label() { Style = Application.Current.Resources["medium-black"] as Style,
                                                                                   FontSize = 12.RelativeSize(),
                                                                                   TextColor = (Color)Application.Current.Resources["colorPlaceholder"],
                                                                                   LineBreakMode = LineBreakMode.NoWrap,
                                                                                   HorizontalOptions = LayoutOptions.Center,
                                                                                   VerticalOptions = LayoutOptions.Center }.SetColumn(2).SetBinding (Label.TextProperty, "담당"),

                                                                     new Grid() { ColumnDefinitions = { new ColumnDefinition() { Width  = new GridLength(1, GridUnitType.Star)},
                                                                                                        new ColumnDefinition() { Width  = new GridLength(1, GridUnitType.Auto)},
                                                                                                        new ColumnDefinition() { Width  = new GridLength(1, GridUnitType.Star)},
                                                                                                      },
                                                                                  Padding = new Thickness(0),
                                                                                  VerticalOptions = LayoutOptions.Center,
                                                                                  Children = {
                                                                                      new Label() { Style = Application.Current.Resources["bold-black"] as Style,
                                                                                                    FontSize = 12.RelativeSize(),
                                                                                                    CharacterSpacing = -0.5,
                                                                                                    LineBreakMode = LineBreakMode.NoWrap,
                                                                                                    HorizontalOptions = LayoutOptions.Center
                                                                                      }.SetColumn(0).SetBinding (Label.TextProperty, "출발지"),
                                                                                      
                                                                                       new Label() {  Style = Application.Current.Resources["bold-black"]as Style,
                                                                                                      FontSize = 12.RelativeSize(),
                                                                                                      WidthRequest = 7.RelativeSize()}.SetColumn(1).SetValue(Label.TextProperty, ">"),

                                                                                       new Label() {  Style = Application.Current.Resources["bold-black"]as Style,
                                                                                                      FontSize = 12.RelativeSize(),
                                                                                                      CharacterSpacing = -0.5,
                                                                                                      LineBreakMode = LineBreakMode.NoWrap,
                                                                                                      HorizontalOptions = LayoutOptions.Center
                                                                                      }.SetColumn(2).SetBinding(Label.TextProperty, new MultiBinding() {
                                                                                                                                                                    Converter = (IMultiValueConverter)Application.Current.Resources["MultiUsedDongConverter"],
                                                                                                                                                                    Bindings = { new Binding("도착지"),
                                                                                                                                                                                 new Binding("도착동")}},
                                                                                                                                                                    mode: BindingMode.Default),
                                                                                  }}.SetColumn(3),

                                                                     new Label() { Style = Application.Current.Resources["medium-black"] as Style,
                                                                                   FontSize = 12.RelativeSize(),
                                                                                   TextColor = (Color)Application.Current.Resources["colorMain"],
                                                                                   LineBreakMode = LineBreakMode.WordWrap,
                                                                                   HorizontalOptions = LayoutOptions.End,
                                                                                   VerticalOptions = LayoutOptions.Center }.SetColumn(4).SetBinding (Label.TextProperty, new Binding("총금액")
                                                                                                                                                                       { StringFormat = "{0:n0}원"})
                                                                                    ,
                                                                 }},

                                       new BoxView { HeightRequest = 1.RelativeSize(), Color = (Color)Application.Current.Resources["colorTextAction"]}
                                   }};
            });
        }
    }
}
