/*
 * Builds the visual for one customer entry in cvCustList entirely in code, without XAML. A Frame
 * holds four two-column rows, each with a fixed header label and a value label bound to a property
 * of the item (S고객명, S부서명, S담당직위 and S전화번호). The first row also holds a check image. A "Selected"
 * visual state recolours the frame and swaps that image, which it reaches through a name scope set
 * on the frame. Sizes and margins go through the RelativeSize and RelativeThick markup extensions,
 * and named resources are looked up on the owning page before the application.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using DraviTix.MarkupExtension;

namespace DraviTix
{
    public partial class ExistCustomer : ContentPage
    {
        /// <summary>
        /// Item template of cvCustList; resources are looked up on this page first.
        /// </summary>
        object LoadCustomerItemTemplate() => new CustomerTemplate { parentValues = new object[] { this } }.LoadDataTemplate();

        private sealed partial class CustomerTemplate
        {
            /// <summary>
            /// Elements whose resources FindResource reads before the application's.
            /// </summary>
            internal object[] parentValues = new object[0];

            /// <summary>
            /// Each call builds a fresh element tree. The (Color) casts below fail if a resource is
            /// missing or is not a Color, while the "as Style" casts quietly give null.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Kept in a local rather than inlined so it can be registered under "imgCheck"
                // further down. It starts with the unchecked image, and the Selected state's
                // setter replaces that source.
                Image imgCheck = new Image
                {
                    StyleId = "imgCheck",
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = RelativeSizeOf(20),
                    HeightRequest = RelativeSizeOf(20),
                    Margin = RelativeThickOf(26, 0, 0, 0),
                    Source = "unchecked_purple"
                };

                // The frame is the root that gets returned, so the visual state group and name
                // scope must be attached to it and not to an inner layout.
                Frame frame = new Frame
                {
                    BorderColor = (Color)FindResource("colorTextAction"),
                    CornerRadius = 0,
                    Content = new StackLayout
                    {
                        Padding = RelativeThickOf(0, 23, 0, 29),
                        Spacing = RelativeSizeOf(16),
                        Children =
                        {
                            new Grid{
                                // Columns split 3:7 of the width left after the spacing. Children
                                // added without a position go to column 0, row 0, so imgCheck
                                // (start-aligned) and the header label (end-aligned) share that
                                // cell. The {view, 1, 0} initializer places the value label in
                                // column 1, row 0.
                                ColumnDefinitions = { new ColumnDefinition{ Width = new GridLength(3 , GridUnitType.Star)}, new ColumnDefinition{ Width = new GridLength(7, GridUnitType.Star)}},
                                ColumnSpacing = RelativeSizeOf(20),
                                Children =
                                {
                                    imgCheck,
                                    new Label{
                                        HorizontalOptions = LayoutOptions.End,
                                        FontSize = RelativeSizeOf(14),
                                        Style = FindResource("bold-black") as Style,
                                        Text = "고객명"
                                    },
                                    {
                                        WithBinding(new Label{
                                            FontSize = RelativeSizeOf(14),
                                            Style = FindResource("bold-black") as Style
                                        }, "S고객명"), 1, 0
                                    }
                                }
                            },
                            new Grid{
                                ColumnDefinitions = { new ColumnDefinition{ Width = new GridLength(3 , GridUnitType.Star)}, new ColumnDefinition{ Width = new GridLength(7, GridUnitType.Star)}},
                                ColumnSpacing = RelativeSizeOf(20),
                                Children =
                                {
                                    new Label{
                                        // This row and the ones after it have no image, only an
                                        // end-aligned header in column 0. Their value labels also
                                        // take the colorPlaceholder text colour, unlike the
                                        // customer name value.
                                        HorizontalOptions = LayoutOptions.End,
                                        FontSize = RelativeSizeOf(14),
                                        Style = FindResource("bold-black") as Style,
                                        Text = "부서명"
                                    },
                                    {
                                        WithBinding(new Label{
                                            FontSize = RelativeSizeOf(14),
                                            Style = FindResource("bold-black") as Style,
                                            TextColor = (Color)FindResource("colorPlaceholder")
                                        }, "S부서명"), 1, 0
                                    }
                                }
                            },
                            new Grid{
                                ColumnDefinitions = { new ColumnDefinition{ Width = new GridLength(3 , GridUnitType.Star)}, new ColumnDefinition{ Width = new GridLength(7, GridUnitType.Star)}},
                                ColumnSpacing = RelativeSizeOf(20),
                                Children =
                                {
                                    new Label{
                                        // The header and value pair follows the same pattern as
                                        // the rows above, with only the binding path changing.
                                        HorizontalOptions = LayoutOptions.End,
                                        FontSize = RelativeSizeOf(14),
                                        Style = FindResource("bold-black") as Style,
                                        Text = "담당명"
                                    },
                                    {
                                        WithBinding(new Label{
                                            FontSize = RelativeSizeOf(14),
                                            Style = FindResource("bold-black") as Style,
                                            TextColor = (Color)FindResource("colorPlaceholder")
                                        }, "S담당직위"), 1, 0
                                    }
                                }
                            },
                            new Grid{
                                ColumnDefinitions = { new ColumnDefinition{ Width = new GridLength(3 , GridUnitType.Star)}, new ColumnDefinition{ Width = new GridLength(7, GridUnitType.Star)}},
                                ColumnSpacing = RelativeSizeOf(20),
                                Children =
                                {
                                    new Label{
                                        // The phone value passes TelFormatConverter into the
                                        // binding. If that resource is not an IValueConverter the
                                        // "as" cast gives null, and the bound value is shown
                                        // unconverted.
                                        HorizontalOptions = LayoutOptions.End,
                                        FontSize = RelativeSizeOf(14),
                                        Style = FindResource("bold-black") as Style,
                                        Text = "연락처"
                                    },
                                    {
                                        WithBinding(new Label{
                                            FontSize = RelativeSizeOf(14),
                                            Style = FindResource("bold-black") as Style,
                                            TextColor = (Color)FindResource("colorPlaceholder")
                                        }, "S전화번호", FindResource("TelFormatConverter") as IValueConverter), 1, 0
                                    }
                                }
                            },
                        }
                    }
                };

                // A new scope per built tree keeps each item's "imgCheck" name separate from the
                // other items.
                NameScope nameScope = new NameScope();
                // Without this scope and the registration on the next line, the Selected setter's
                // TargetName "imgCheck" would have no element to resolve to.
                NameScope.SetNameScope(frame, nameScope);
                ((INameScope)nameScope).RegisterName("imgCheck", imgCheck);

                // "CommonStates" with "Normal" and "Selected" are the state names CollectionView
                // applies to an item's root element as selection changes.
                VisualStateManager.GetVisualStateGroups(frame).Add(
                    new VisualStateGroup
                    {
                        Name = "CommonStates",
                        States =
                        {
                            new VisualState
                            {
                                // Normal has no setters. Returning to it removes the Selected
                                // setters, which restores the colorTextAction border and the
                                // unchecked image.
                                Name = "Normal"
                            },
                            new VisualState
                            {
                                Name = "Selected",
                                Setters =
                                {
                                    new Setter
                                    {
                                        // The selected border and background use literal hex
                                        // colours, not page or application resources.
                                        Property = Frame.BorderColorProperty, Value = Color.FromHex("#b6a0ff")
                                    },
                                    new Setter
                                    {
                                        Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#f4f0ff")
                                    },
                                    new Setter
                                    {
                                        TargetName = "imgCheck",
                                        Property = Image.SourceProperty, Value = ImageSource.FromFile("checked_purple")
                                    }
                                }
                            }
                        }
                    });

                // The return type is object because the page passes this tree out as the content
                // of its item template.
                return frame;
            }

            /// <summary>
            /// The converter is optional; with null, the bound value is shown as is.
            /// </summary>
            static Label WithBinding(Label label, string path, IValueConverter converter = null)
            {
                label.SetBinding(Label.TextProperty, new Binding(path, converter: converter));
                // The same label is returned so the call can sit directly inside a collection
                // initializer.
                return label;
            }

            static double RelativeSizeOf(double size)
            {
                // ProvideValue is called with a null service provider and its result is unboxed as
                // a double. Each size is therefore fixed when the template is built.
                return (double)((IMarkupExtension)new RelativeSize { Size = size }).ProvideValue(null);
            }

            static Thickness RelativeThickOf(double left, double top, double right, double bottom)
            {
                // The four arguments go into the Thickness in left, top, right, bottom order
                // before the extension converts them. For example, (0, 23, 0, 29) gives vertical
                // padding only.
                return (Thickness)((IMarkupExtension)new RelativeThick { Thick = new Thickness(left, top, right, bottom) }).ProvideValue(null);
            }

            /// <summary>
            /// Lookup order is the parentValues elements first, in array order, then the
            /// application. Here parentValues holds only the page, so page resources override
            /// application ones of the same key.
            /// </summary>
            object FindResource(string key)
            {
                foreach (object parent in parentValues)
                {
                    // Parents that are not VisualElements are skipped without error. Only each
                    // element's own Resources dictionary is searched.
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out object value))
                        return value;
                }
                // This is the fallback for keys no parent defines; a key missing here too is not
                // caught in this method.
                return Application.Current.Resources[key];
            }
        }
    }
}
