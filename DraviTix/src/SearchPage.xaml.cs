/*
 * Builds the search page in code: a top bar, a search entry with its button, hidden bookmark and
 * my-info sections, and a grouped main list in one scroll view. A grid layers a dimmed loading
 * overlay over that content.
 */
using Plugin.CloudFirestore;
using DraviTix.CustomRenderer;
using DraviTix.CustomView;
using DraviTix.ETC;
using DraviTix.MarkupExtension;
using DraviTix.Model;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ContentPage
    {
        /// <summary>
        /// These controls are kept as fields so they stay reachable after construction.
        /// </summary>
        private TopView cvTopView;
        private CustomEntry etSearch;
        private StackLayout slBookmark;
        private Label lbBookmarkEdit;
        private CollectionView clvBookmark;
        private StackLayout slMyInfo;
        private CollectionView clvMain;
        /// <summary>
        /// It is added to the grid last, so when shown it covers the whole page.
        /// </summary>
        private ContentView indicator;

        public SearchPage()
        {
            // Every control field stays null until this call returns.
            InitializeComponent();
        }

        /// <summary>
        /// Builds the whole view tree in code; bookmark and my-info sections start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            bool isAndroid = Device.RuntimePlatform == Device.Android;

            var labelHeader = new Style(typeof(Label));
            labelHeader.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = FindStaticResource("font-bold") });
            labelHeader.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = isAndroid ? RelativeSizeOf(14d) : 14d });
            labelHeader.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = -0.58 });
            labelHeader.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = FindStaticResource("colorMainDark") });
            labelHeader.Setters.Add(new Setter { Property = View.MarginProperty, Value = isAndroid ? RelativeThickOf(new Thickness(15d)) : new Thickness(15d) });
            labelHeader.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            Resources.Add("label_header", labelHeader);

            var labelEdit = new Style(typeof(Label));
            labelEdit.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = FindStaticResource("font-medium") });
            labelEdit.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = isAndroid ? RelativeSizeOf(14d) : 14d });
            labelEdit.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = -0.75 });
            labelEdit.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            labelEdit.Setters.Add(new Setter { Property = Label.PaddingProperty, Value = isAndroid ? RelativeThickOf(new Thickness(15d, 0d)) : new Thickness(15d, 0d) });
            labelEdit.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            Resources.Add("label_edit", labelEdit);

            Resources.Add("header_customer", new DataTemplate(LoadHeaderCustomerTemplate));
            Resources.Add("header_history", new DataTemplate(LoadHeaderHistoryTemplate));
            Resources.Add("header_search", new DataTemplate(LoadHeaderSearchTemplate));
            Resources.Add("content_customer", new DataTemplate(LoadContentCustomerTemplate));
            Resources.Add("content_search", new DataTemplate(LoadContentSearchTemplate));

            var grid = new Grid();
            grid.Children.Add(new BackgroundView());

            var mainLayout = new StackLayout();
            mainLayout.Effects.Add(new SafeAreaPaddingEffect());

            cvTopView = new TopView
            {
                SourceLeft = ImageSource.FromFile("pin_search"),
                SourceRight = ImageSource.FromFile("geo")
            };
            cvTopView.OnTopBackButtonClicked += TopView_OnTopBackButtonClicked;
            cvTopView.OnTopLeftButtonClicked += MapLocation_Clicked;
            cvTopView.OnTopRightButtonClicked += CurLocation_Clicked;
            mainLayout.Children.Add(cvTopView);

            var bodyLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var searchBar = new StackLayout
            {
                HeightRequest = RelativeSizeOf(50d),
                Orientation = StackOrientation.Horizontal
            };

            var entryLayout = new StackLayout
            {
                Padding = RelativeThickOf(new Thickness(18d, 0d, 0d, 0d)),
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.FromRgb(54, 54, 54),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            etSearch = new CustomEntry
            {
                Placeholder = "검색어를 입력해주세요 (상호초성,주소,전화,담당)",
                PlaceholderColor = (Color)FindStaticResource("colorPlaceholder"),
                FontFamily = (string)FindStaticResource("font-bold"),
                FontSize = RelativeSizeOf(14d),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
                Keyboard = Keyboard.Chat
            };
            etSearch.Completed += Entry_Completed;
            entryLayout.Children.Add(etSearch);
            searchBar.Children.Add(entryLayout);

            var searchButton = new Button
            {
                Text = "검색",
                WidthRequest = RelativeSizeOf(70d),
                FontFamily = (string)FindStaticResource("font-bold"),
                FontSize = RelativeSizeOf(14d),
                CharacterSpacing = -1.17,
                TextColor = Color.Black,
                BackgroundColor = Color.FromRgb(221, 222, 221),
                CornerRadius = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            searchButton.Clicked += SearchButton_Clicked;
            searchBar.Children.Add(searchButton);
            bodyLayout.Children.Add(searchBar);

            bodyLayout.Children.Add(new BoxView
            {
                HeightRequest = RelativeSizeOf(1d),
                Color = (Color)FindStaticResource("colorBorderSpacing")
            });

            var scrollContent = new StackLayout();

            slBookmark = new StackLayout
            {
                HeightRequest = RelativeSizeOf(160d),
                MinimumHeightRequest = RelativeSizeOf(160d),
                IsVisible = false
            };

            var bookmarkHeader = new StackLayout { Orientation = StackOrientation.Horizontal };
            bookmarkHeader.Children.Add(new Label
            {
                Text = "즐겨찾기",
                Style = (Style)FindStaticResource("label_header")
            });

            lbBookmarkEdit = new Label
            {
                Text = "편집",
                Style = (Style)FindStaticResource("label_edit")
            };
            var bookmarkEditTap = new TapGestureRecognizer();
            bookmarkEditTap.Tapped += BookmarkEdit_Tapped;
            lbBookmarkEdit.GestureRecognizers.Add(bookmarkEditTap);
            bookmarkHeader.Children.Add(lbBookmarkEdit);
            slBookmark.Children.Add(bookmarkHeader);

            clvBookmark = new CollectionView
            {
                Margin = RelativeThickOf(new Thickness(20d, 5d, 20d, 20d)),
                EmptyView = "거래처 목록에서 아이콘을 탭하여 추가하세요",
                SelectionMode = SelectionMode.Single,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    SnapPointsType = SnapPointsType.Mandatory,
                    SnapPointsAlignment = SnapPointsAlignment.End,
                    ItemSpacing = RelativeSizeOf(10d)
                },
                ItemTemplate = new DataTemplate(LoadBookmarkItemTemplate)
            };
            clvBookmark.SelectionChanged += Collection_SelectionChanged;
            slBookmark.Children.Add(clvBookmark);

            slBookmark.Children.Add(new BoxView
            {
                HeightRequest = RelativeSizeOf(1d),
                Color = (Color)FindStaticResource("colorBorderSpacing")
            });
            scrollContent.Children.Add(slBookmark);

            slMyInfo = new StackLayout { IsVisible = false };
            slMyInfo.Children.Add(new Label
            {
                Text = "내정보",
                Style = (Style)FindStaticResource("label_header")
            });

            var myLocation = new StackLayout
            {
                Margin = RelativeThickOf(new Thickness(0d, 5d, 0d, 15d)),
                Orientation = StackOrientation.Horizontal
            };
            var myLocationTap = new TapGestureRecognizer();
            myLocationTap.Tapped += MyLocation_Tapped;
            myLocation.GestureRecognizers.Add(myLocationTap);

            myLocation.Children.Add(new Image
            {
                Source = ImageSource.FromFile("my"),
                WidthRequest = RelativeSizeOf(20d),
                Margin = RelativeThickOf(new Thickness(15d, 0d, 12d, 0d))
            });

            var myInfoText = new StackLayout
            {
                Spacing = RelativeSizeOf(5d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            var customerName = new Label
            {
                FontFamily = (string)FindStaticResource("font-bold"),
                FontSize = RelativeSizeOf(14d),
                CharacterSpacing = -0.88,
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            customerName.SetBinding(Label.TextProperty, "CustName");
            myInfoText.Children.Add(customerName);

            var address = new Label
            {
                FontFamily = (string)FindStaticResource("font-regular"),
                FontSize = RelativeSizeOf(12d),
                CharacterSpacing = -0.88,
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            address.SetBinding(Label.TextProperty, "Address");
            myInfoText.Children.Add(address);

            myLocation.Children.Add(myInfoText);
            slMyInfo.Children.Add(myLocation);

            slMyInfo.Children.Add(new BoxView
            {
                HeightRequest = RelativeSizeOf(1d),
                Color = (Color)FindStaticResource("colorBorderSpacing")
            });
            scrollContent.Children.Add(slMyInfo);

            clvMain = new CollectionView
            {
                IsGrouped = true,
                SelectionMode = SelectionMode.Single
            };
            clvMain.RemainingItemsThresholdReached += Collection_RemainingItemsThresholdReached;
            clvMain.SelectionChanged += Collection_SelectionChanged;
            scrollContent.Children.Add(clvMain);

            bodyLayout.Children.Add(new ScrollView { Content = scrollContent });
            mainLayout.Children.Add(bodyLayout);
            grid.Children.Add(mainLayout);

            indicator = new ContentView
            {
                BackgroundColor = Color.FromRgba(0, 0, 0, 115),
                IsVisible = false,
                Content = new ActivityIndicator
                {
                    Color = (Color)FindStaticResource("colorMain"),
                    IsRunning = true,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                }
            };
            grid.Children.Add(indicator);

            Content = grid;
        }

        /// <summary>
        /// Page-level resources win over application resources, so the styles added in
        /// InitializeComponent must be registered before any control looks them up by key. A key
        /// missing from both dictionaries throws from the application lookup.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Calls the markup extension directly, with no service provider.
        /// </summary>
        private static double RelativeSizeOf(double size)
        {
            // The unboxing cast throws if the extension returns anything but a double.
            return (double)((IMarkupExtension)new RelativeSize { Size = size }).ProvideValue(null);
        }

        private static Thickness RelativeThickOf(Thickness thick)
        {
            return (Thickness)((IMarkupExtension)new RelativeThick { Thick = thick }).ProvideValue(null);
        }
    }
}
