/*
 * Builds the item template for search results: each item becomes a horizontal row with a pin icon,
 * two stacked labels bound to MainText and SubText, and a bookmark button whose star image follows
 * IsBookmarked. A thin divider sits under each row. All sizes, margins and spacings go through the
 * RelativeSize and RelativeThick markup extensions, called directly from code.
 */
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Ext = DraviTix.MarkupExtension;

namespace DraviTix
{
    public partial class SearchPage : ContentPage
    {
        DataTemplate LoadDataTemplate()
        {
            DataTemplate dataTemplate;
            // The factory runs each time the list creates a row, so every row gets its own
            // controls, and its bindings resolve against that row's BindingContext.
            dataTemplate = new DataTemplate(() =>
            {
                var vmLabel = new StackLayout { HeightRequest = GetRelativeSize(59) };
                vmLabel.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);

                var imgLocation = new Image { WidthRequest = GetRelativeSize(20), Margin = GetRelativeThick(new Thickness(15, 0, 12, 0)), Source = "pin_gray" };
                vmLabel.Children.Add(imgLocation);

                // FillAndExpand makes the text column take the space between the pin and the
                // button, so long text is cut off with an ellipsis and the button is not pushed
                // out.
                var slLabel = new StackLayout { Spacing = GetRelativeSize(5), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center };
                var lblMainText = new Label
                {
                    FontFamily = (string)Application.Current.Resources["font-bold"],
                    FontSize = GetRelativeSize(14),
                    CharacterSpacing = -0.88,
                    TextColor = Color.Black,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                lblMainText.SetBinding(Label.TextProperty, new Binding("MainText"));
                slLabel.Children.Add(lblMainText);

                var lblSubText = new Label
                {
                    FontFamily = (string)Application.Current.Resources["font-regular"],
                    FontSize = GetRelativeSize(12),
                    CharacterSpacing = -0.88,
                    TextColor = Color.Black,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                lblSubText.SetBinding(Label.TextProperty, new Binding("SubText"));
                slLabel.Children.Add(lblSubText);

                vmLabel.Children.Add(slLabel);

                var imgBmBtn = new ImageButton
                {
                    WidthRequest = GetRelativeSize(30),
                    Margin = GetRelativeThick(new Thickness(17, 0, 17, 0)),
                    BackgroundColor = Color.Transparent
                };
                // The converter turns the bool into an image name: true gives "star_on", false
                // gives "star_off".
                imgBmBtn.SetBinding(ImageButton.SourceProperty, new Binding("IsBookmarked", converter: new BoolToObjectConverter
                {
                    TrueObject = "star_on",
                    FalseObject = "star_off",
                }));
                // The buttons in every row raise this same page handler.
                imgBmBtn.Clicked += AddBookmark_Clicked;
                vmLabel.Children.Add(imgBmBtn);

                // This StackLayout keeps its default vertical orientation, so it stacks the row
                // above the divider.
                var gridSearchRow = new StackLayout();
                gridSearchRow.Children.Add(vmLabel);

                gridSearchRow.Children.Add(new BoxView
                {
                    HeightRequest = GetRelativeSize(1),
                    Color = (Color)Application.Current.Resources["colorBorderSpacing"],
                });

                return gridSearchRow;
            });
            return dataTemplate;
        }

        static double GetRelativeSize(double size)
        {
            // The extension is called with a null service provider, and its result is cast to
            // double.
            return (double)((IMarkupExtension)new Ext.RelativeSize { Size = size }).ProvideValue(null);
        }

        static Thickness GetRelativeThick(Thickness thick)
        {
            return (Thickness)((IMarkupExtension)new Ext.RelativeThick { Thick = thick }).ProvideValue(null);
        }
    }
}
