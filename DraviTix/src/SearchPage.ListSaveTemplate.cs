/*
 * Builds the item template for a saved-items list: each item shows a pale filled circle with a
 * centered icon above one line of text bound to the item's MainText. The icon sits in a grid, and
 * the text is stacked below it in a fixed-width column.
 */
using Newtonsoft.Json;
using DraviTix.Class;
using DraviTix.ETC;
using Rg.Plugins.Popup.Extensions;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Extensions;
using DraviTix.CustomView;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using DraviTix.MarkupExtension;

namespace DraviTix {
    public partial class SearchPage : ContentPage {
        /// <summary>
        /// Expression-bodied, so every read of this property returns a new DataTemplate; the lambda
        /// then runs once for each item view created.
        /// </summary>
        DataTemplate loadListSaveTemplate =>
            new DataTemplate(() => {
                var grid = new Grid {
                    MinimumHeightRequest = 60.RelativeHeight(),
                    HeightRequest = 60.RelativeHeight()
                };
                // The ellipse and the image share the grid's single cell, and the image is added
                // later, so the icon is drawn centered on top of the circle.
                grid.Children.Add(new Ellipse {
                    Fill = new BrushTypeConverter().ConvertFromInvariantString("#f5f2ff") as Brush,
                    StrokeThickness = 0
                });
                grid.Children.Add(new Image {
                    Source = new ImageSourceConverter().ConvertFromInvariantString("favorite") as ImageSource,
                    WidthRequest = 17.RelativeWidth(),
                    HeightRequest = 17.RelativeHeight(),
                    VerticalOptions = LayoutOptions.Center
                });

                var stackList = new StackLayout {
                    WidthRequest = 60.RelativeWidth(),
                    Spacing = 5.RelativeWidth()
                };
                stackList.Children.Add(grid);

                object fontMedium = null;
                // Page resources are checked first, then application resources; if neither has the
                // key, FontFamily gets null and the default font is used.
                if (!Resources.TryGetValue("font-medium", out fontMedium) && Application.Current != null)
                    Application.Current.Resources.TryGetValue("font-medium", out fontMedium);

                var label = new Label {
                    FontFamily = fontMedium as string,
                    FontSize = 12.RelativeFontsize(),
                    CharacterSpacing = -0.75d,
                    TextColor = Color.Black,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center")
                };
                // Text that is too long for the 60-unit column is cut off at the end because of
                // TailTruncation.
                label.SetBinding(Label.TextProperty, "MainText");
                stackList.Children.Add(label);

                return stackList;
            });
    }
}
