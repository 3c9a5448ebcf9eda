/*
 * Builds, in code, the view for one course-type item: an outer bordered frame that handles taps
 * and has visual states, holding an inner rounded frame with a label bound to the item's Display
 * value. Sizes and padding come from the RelativeSize and RelativeThick markup extensions,
 * evaluated directly instead of through XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.PlatformConfiguration;
using Plugin.CloudFirestore;
using Xamarin.Essentials;
using DraviTix.MarkupExtension;

namespace DraviTix
{
    public partial class SlideOptionView : PopupPage
    {
        #region -- CreateDataTemplate --
        object LoadDataTemplate()
        {
            // Each call creates its own recognizer, so every generated item gets its own
            // subscription to CourseType_Tapped.
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += CourseType_Tapped;
            // ProvideValue is called with a null service provider, and the results are cast to
            // double and Thickness, so the extensions must return those exact types or the casts
            // throw.
            Frame f1 = new Frame() { HeightRequest = (double)((IMarkupExtension)new RelativeSize { Size = 40d }).ProvideValue(null),
                                     Padding = (Thickness)((IMarkupExtension)new RelativeThick { Thick = new Thickness(3d) }).ProvideValue(null),
                                     BorderColor = (Color)Application.Current.Resources["colorTextAction"],
                                     CornerRadius = 10.0f,
                                     HorizontalOptions = LayoutOptions.FillAndExpand, 
                                     GestureRecognizers =
                {
                    tap
                }
            };
            // The state names must match the ones the framework applies. Normal has no setters, so
            // leaving Selected brings back the frame's own border and background colours.
            VisualStateManager.SetVisualStateGroups(f1,
                new VisualStateGroupList
                {
                    new VisualStateGroup
                    {
                        Name = "CommonStates",
                        States =
                        {
                            new VisualState
                            {
                                Name = "Normal"
                            },
                            new VisualState
                            {
                                Name = "Selected",
                                Setters =
                                {
                                    new Setter
                                    {
                                        // Border and background both take colorLavender, so a
                                        // selected frame shows as one solid block of colour.
                                        Property = Frame.BorderColorProperty,
                                        Value = Application.Current.Resources["colorLavender"]
                                    },
                                    new Setter
                                    {
                                        Property = Frame.BackgroundColorProperty,
                                        Value = Application.Current.Resources["colorLavender"]
                                    }
                                }
                            }
                        }
                    }
                });
            Frame f2 = new Frame() { CornerRadius = 8.0f };
            Label l1 = new Label()
            {
                Style = (Style)Application.Current.Resources["bold-black"],
                FontSize = (double)((IMarkupExtension)new RelativeSize { Size = 14d }).ProvideValue(null),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // Display is resolved against the item's BindingContext. If that property is missing,
            // the label stays empty and nothing throws.
            l1.SetBinding(Label.TextProperty, new Binding("Display"));
            f2.SetValue(ContentView.ContentProperty, l1);
            // The outer frame holds the tap recognizer, so a tap anywhere on it, including on the
            // inner frame or label, reaches the handler.
            f1.SetValue(ContentView.ContentProperty, f2);
            return f1;
        }
        #endregion
    }
}
