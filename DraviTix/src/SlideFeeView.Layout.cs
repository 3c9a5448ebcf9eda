/*
 * Builds a bottom-sheet popup in code that lets the user adjust fees. It has a header with a back
 * button, a title and a check toggle, a driving-fee entry with minus and plus buttons, a second
 * fee entry whose visibility is bound to the check box, a fee-type list and an apply button. Sizes
 * pass through the RelativeSize and RelativeThick markup extensions, and styles and colors come
 * from application resources. The list rows come from LoadFeeTypeItemTemplate, but they appear
 * only once an ItemsSource is set on slFeeType.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using DraviTix.CustomRenderer;
using DraviTix.CustomView;
using DraviTix.ETC;
using DraviTix.MarkupExtension;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    public partial class SlideFeeView : PopupPage
    {
        /// <summary>
        /// These fields are assigned inside InitializeComponent, so they stay null until the
        /// constructor has run.
        /// </summary>
        private Label lbTitle;
        private StackLayout slConn;
        private PurpleCheckBox chkBox;
        private Label lbWarning;
        private CustomEntry etRunFee;
        private CustomEntry etConnFee;
        private StackLayout slFeeType;

        [Xamarin.Forms.Internals.Preserve(Conditional = true)]
        public SlideFeeView ()
		{
			InitializeComponent ();
		}

        private static Thickness RelativeThickness(Thickness thick)
        {
            // ProvideValue gets a null service provider, so the extension must not need one, and a
            // result of another type throws on the cast.
            return (Thickness)((IMarkupExtension)new RelativeThick { Thick = thick }).ProvideValue(null);
        }

        private static double RelativeValue(double size)
        {
            return (double)((IMarkupExtension)new RelativeSize { Size = size }).ProvideValue(null);
        }

        private static T Resource<T>(string key)
        {
            // A missing key or a value of another type throws, and Application.Current must
            // already exist.
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// The run-fee buttons react to Pressed and Released, while the other fee buttons use
        /// Clicked. Content is assigned last, so the page receives the finished tree.
        /// </summary>
        private void InitializeComponent()
        {
            Animation = new MoveAnimation
            {
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom
            };

            var rootGrid = new Grid
            {
                Margin = RelativeThickness(new Thickness(10, 0)),
                VerticalOptions = LayoutOptions.End
            };

            var sheetBackground = new BoxView
            {
                Color = Color.White,
                CornerRadius = new CornerRadius(20, 20, 0, 0)
            };
            rootGrid.Children.Add(sheetBackground);

            var contentStack = new StackLayout { StyleId = "TopZero" };
            contentStack.Effects.Add(new SafeAreaPaddingEffect());

            // Header: back button, title and consignment toggle
            var headerGrid = new Grid
            {
                Margin = RelativeThickness(new Thickness(15, 20, 20, 0))
            };

            var backButton = new ImageButton
            {
                Source = "ic_chevron_left_black",
                WidthRequest = RelativeValue(25),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start
            };
            backButton.Clicked += BackButton_Clicked;
            headerGrid.Children.Add(backButton);

            lbTitle = new Label
            {
                Style = Resource<Style>("bold-black"),
                FontSize = RelativeValue(16),
                CharacterSpacing = -1,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            headerGrid.Children.Add(lbTitle);

            slConn = new StackLayout
            {
                Spacing = RelativeValue(5),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End
            };
            var connTap = new TapGestureRecognizer();
            connTap.Tapped += ConnFeeCheckArea_Tapped;
            slConn.GestureRecognizers.Add(connTap);

            chkBox = new PurpleCheckBox();
            slConn.Children.Add(chkBox);

            var connLabel = new Label
            {
                Text = "탁송",
                Style = Resource<Style>("medium-black"),
                FontSize = RelativeValue(15),
                VerticalOptions = LayoutOptions.Center
            };
            slConn.Children.Add(connLabel);
            headerGrid.Children.Add(slConn);
            contentStack.Children.Add(headerGrid);

            // Driving fee
            var runFeeStack = new StackLayout
            {
                Margin = RelativeThickness(new Thickness(30, 20, 30, 0))
            };

            lbWarning = new Label
            {
                Text = "금액을 많이 낮추면 배차가 지연될 수 있습니다.",
                Style = Resource<Style>("bold-black"),
                FontSize = RelativeValue(16),
                CharacterSpacing = -1,
                TextColor = Resource<Color>("colorRed"),
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = false
            };
            runFeeStack.Children.Add(lbWarning);

            var runFeeRow = new StackLayout
            {
                Padding = RelativeThickness(new Thickness(50, 20)),
                Orientation = StackOrientation.Horizontal
            };

            var runFeeMinus = new ImageButton
            {
                Source = "minus_fee",
                WidthRequest = RelativeValue(32),
                BackgroundColor = Color.Transparent
            };
            runFeeMinus.Pressed += RunFeeMinus_Pressed;
            runFeeMinus.Released += RunFeeMinus_Released;
            runFeeRow.Children.Add(runFeeMinus);

            var runFeeEntryStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            etRunFee = new CustomEntry
            {
                WidthRequest = RelativeValue(100),
                Style = Resource<Style>("bold-black"),
                FontSize = RelativeValue(18),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center,
                Keyboard = Keyboard.Numeric
            };
            etRunFee.Focused += RunFee_Focused;
            etRunFee.Unfocused += RunFee_Unfocused;
            runFeeEntryStack.Children.Add(etRunFee);

            var runFeeUnit = new Label
            {
                Text = "원",
                Style = Resource<Style>("bold-black"),
                FontSize = RelativeValue(18),
                VerticalOptions = LayoutOptions.Center
            };
            runFeeEntryStack.Children.Add(runFeeUnit);
            runFeeRow.Children.Add(runFeeEntryStack);

            var runFeePlus = new ImageButton
            {
                Source = "plus_fee",
                WidthRequest = RelativeValue(32),
                BackgroundColor = Color.Transparent
            };
            runFeePlus.Pressed += RunFeePlus_Pressed;
            runFeePlus.Released += RunFeePlus_Released;
            runFeeRow.Children.Add(runFeePlus);
            runFeeStack.Children.Add(runFeeRow);

            var runFeeLine = new BoxView
            {
                HeightRequest = RelativeValue(1),
                Color = Resource<Color>("colorTextAction")
            };
            runFeeStack.Children.Add(runFeeLine);
            contentStack.Children.Add(runFeeStack);

            // Consignment fee, shown while the check box is checked
            var connFeeStack = new StackLayout
            {
                Margin = RelativeThickness(new Thickness(30, 20, 30, 0))
            };
            connFeeStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsChecked", source: chkBox));

            var connFeeTitle = new Label
            {
                Text = "탁송료 입력",
                Style = Resource<Style>("bold-black"),
                FontSize = RelativeValue(16),
                CharacterSpacing = -1,
                HorizontalOptions = LayoutOptions.Center
            };
            connFeeStack.Children.Add(connFeeTitle);

            var connFeeRow = new StackLayout
            {
                Padding = RelativeThickness(new Thickness(50, 20)),
                Orientation = StackOrientation.Horizontal
            };

            var connFeeMinus = new ImageButton
            {
                Source = "minus_fee",
                WidthRequest = RelativeValue(32),
                BackgroundColor = Color.Transparent
            };
            connFeeMinus.Clicked += ConnFeeMinus_Clicked;
            connFeeRow.Children.Add(connFeeMinus);

            var connFeeEntryStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            etConnFee = new CustomEntry
            {
                WidthRequest = RelativeValue(100),
                Style = Resource<Style>("bold-black"),
                FontSize = RelativeValue(18),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center,
                Keyboard = Keyboard.Numeric
            };
            etConnFee.Focused += ConnFee_Focused;
            connFeeEntryStack.Children.Add(etConnFee);

            var connFeeUnit = new Label
            {
                Text = "원",
                Style = Resource<Style>("bold-black"),
                FontSize = RelativeValue(18),
                VerticalOptions = LayoutOptions.Center
            };
            connFeeEntryStack.Children.Add(connFeeUnit);
            connFeeRow.Children.Add(connFeeEntryStack);

            var connFeePlus = new ImageButton
            {
                Source = "plus_fee",
                WidthRequest = RelativeValue(32),
                BackgroundColor = Color.Transparent
            };
            connFeePlus.Clicked += ConnFeePlus_Clicked;
            connFeeRow.Children.Add(connFeePlus);
            connFeeStack.Children.Add(connFeeRow);

            var connFeeLine = new BoxView
            {
                HeightRequest = RelativeValue(1),
                Color = Resource<Color>("colorTextAction")
            };
            connFeeStack.Children.Add(connFeeLine);
            contentStack.Children.Add(connFeeStack);

            // Fee type list
            slFeeType = new StackLayout
            {
                Padding = RelativeThickness(new Thickness(0, 10, 0, 10))
            };
            BindableLayout.SetItemTemplate(slFeeType, new DataTemplate(LoadFeeTypeItemTemplate));
            contentStack.Children.Add(slFeeType);

            var applyButton = new Button
            {
                Text = "적용하기",
                HeightRequest = RelativeValue(50),
                Margin = RelativeThickness(new Thickness(15)),
                FontFamily = Resource<string>("font-bold"),
                FontSize = RelativeValue(16),
                TextColor = Color.White,
                BackgroundColor = Resource<Color>("colorMain"),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            applyButton.Clicked += ApplyButton_Clicked;
            contentStack.Children.Add(applyButton);

            rootGrid.Children.Add(contentStack);
            Content = rootGrid;
        }

        /// <summary>
        /// One fee type row (check, name, fee); a tap selects it through FeeType_Tapped, and the
        /// "Selected" state shows the check and turns the texts black.
        /// </summary>
        private object LoadFeeTypeItemTemplate()
        {
            var row = new StackLayout
            {
                Padding = RelativeThickness(new Thickness(25, 20, 30, 5)),
                Spacing = RelativeValue(12),
                Orientation = StackOrientation.Horizontal
            };
            // Each row gets its own name scope, so the Selected setters' TargetName finds this
            // row's controls even though every row repeats the same names.
            var nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(row, nameScope);
            var tap = new TapGestureRecognizer();
            tap.Tapped += FeeType_Tapped;
            row.GestureRecognizers.Add(tap);

            // The check image stays hidden until the Selected state shows it.
            var imgCheck = new Image { Source = "check_black", IsVisible = false };
            var lbFeeName = new Label
            {
                Style = Resource<Style>("medium-black"),
                FontSize = RelativeValue(18),
                TextColor = Resource<Color>("colorPlaceholder"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            lbFeeName.SetBinding(Label.TextProperty, "Name");
            var lbFee = new Label
            {
                Style = Resource<Style>("medium-black"),
                FontSize = RelativeValue(18),
                TextColor = Resource<Color>("colorPlaceholder"),
                VerticalOptions = LayoutOptions.Center
            };
            // n0 groups thousands and drops decimals, so a Fee of 12000 shows as 12,000 followed
            // by the unit.
            lbFee.SetBinding(Label.TextProperty, new Binding("Fee", stringFormat: "{0:n0}원"));
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("imgCheck", imgCheck);
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("lbFeeName", lbFeeName);
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("lbFee", lbFee);

            // The row enters Selected only when GoToState is called on it. Switching back to
            // Normal, which has no setters, undoes the Selected setters.
            VisualStateManager.SetVisualStateGroups(row, new VisualStateGroupList
            {
                new VisualStateGroup
                {
                    Name = "CommonStates",
                    States =
                    {
                        new VisualState { Name = "Normal" },
                        new VisualState
                        {
                            Name = "Selected",
                            Setters =
                            {
                                new Setter { TargetName = "imgCheck", Property = IsVisibleProperty, Value = true },
                                new Setter { TargetName = "lbFeeName", Property = Label.TextColorProperty, Value = Color.Black },
                                new Setter { TargetName = "lbFee", Property = Label.TextColorProperty, Value = Color.Black }
                            }
                        }
                    }
                }
            });

            // The fixed-width cell keeps the names aligned whether the check is shown or not.
            row.Children.Add(new Grid { WidthRequest = RelativeValue(24), Children = { imgCheck } });
            row.Children.Add(lbFeeName);
            row.Children.Add(lbFee);
            return row;
        }
	}
}
