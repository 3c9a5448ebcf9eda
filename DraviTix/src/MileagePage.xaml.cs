/*
 * Builds the mileage page in code, with a balance tab listing five entries and a history tab
 * listing all of them. InitializeComponent stores the labels, lists and indicator in fields and
 * puts both converters into page Resources, where the row templates find them by key. OnAppearing
 * then fills those fields from a three-month query.
 */
using System;
using System.Linq;
using DraviTix.Converters;
using DraviTix.CustomView;
using DraviTix.ETC;
using DraviTix.MarkupExtension;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    /// <summary>
    /// API Name    : MileagePage.xaml
    /// Date        : 21/01/22
    /// Description : 적립금 모아보기
    /// </summary>
    public partial class MileagePage : ContentPage
    {
        /// <summary>
        /// OnAppearing writes the balance here with "n0" grouping, so 12345 shows as 12,345원.
        /// </summary>
        Label lbMileage;
        Label lbCount;
        CollectionView cvLatestMileage;
        CollectionView cvAllMileage;
        ActivityIndicator indicator;

        /// <summary>
        /// Binds to the shell's view model, whose MileageRequestCommand the request button runs.
        /// </summary>
        public MileagePage()
        {
            // Must run first, because it creates every field OnAppearing uses.
            InitializeComponent();
            BindingContext = AppShell.Instance.VM;
        }

        /// <summary>
        /// Shows the balance and loads the mileage history of the last three months: the five
        /// newest entries in the first tab, all of them in the second.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            lbMileage.Text = $"{AppShell.Instance.VM.Mileage:n0}원";
            indicator.IsVisible = true;
            // The range runs from three months back to today, both given as yyyyMMdd strings.
            var list = await App.RestService.GetCustMileageList(Preferences.Get("cust_code", null),
                DateTime.Now.AddMonths(-3).ToString("yyyyMMdd"), DateTime.Now.ToString("yyyyMMdd"));
            // Take(5) keeps the first five in the service's order, or all of them when there are
            // fewer.
            cvLatestMileage.ItemsSource = list.Take(5).ToList();
            cvAllMileage.ItemsSource = list;
            lbCount.Text = list.Count.ToString();
            indicator.IsVisible = false;
        }

        /// <summary>
        /// Builds the view tree in code; lbMileage, lbCount, cvLatestMileage, cvAllMileage and
        /// indicator are assigned here for later use by the page.
        /// </summary>
        private void InitializeComponent()
        {
            object Resource(string key) => Application.Current.Resources[key];
            double Size(double size) => (double)((IMarkupExtension)new RelativeSize { Size = size }).ProvideValue(null);
            Thickness Thick(double left, double top, double right, double bottom) =>
                (Thickness)((IMarkupExtension)new RelativeThick { Thick = new Thickness(left, top, right, bottom) }).ProvideValue(null);
            Thickness TabletPadding() => Device.Idiom == TargetIdiom.Tablet ? Thick(0, 20, 0, 0) : default(Thickness);

            // 리소스
            var mileageColorConverter = new CompareConverter
            {
                ComparisonOperator = CompareConverter.OperatorType.Greater,
                ComparingValue = (IComparable)((IMarkupExtension)new SystemTypeExtension { Int = 0 }).ProvideValue(null),
                TrueObject = Resource("colorMain"),
                FalseObject = Resource("colorOrangeRed")
            };
            var resources = new ResourceDictionary();
            resources.Add("MileageStringConverter", new MileageStringConverter());
            resources.Add("MileageColorConverter", mileageColorConverter);
            Resources = resources;

            // 내 적립금 탭
            var myMileageTitle = new Label
            {
                Text = "내 적립금",
                Style = (Style)Resource("bold-black"),
                FontSize = Size(12),
                HorizontalOptions = LayoutOptions.Center
            };

            lbMileage = new Label
            {
                Text = "0원",
                Style = (Style)Resource("bold-black"),
                FontSize = Size(30),
                HorizontalOptions = LayoutOptions.Center
            };

            var requestButton = new Button
            {
                Text = "출금요청",
                WidthRequest = Size(100),
                HeightRequest = Size(35),
                Padding = new Thickness(0),
                FontFamily = (string)Resource("font-medium"),
                FontSize = Size(14),
                CharacterSpacing = -0.44,
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("#957CD5"),
                CornerRadius = 5
            };
            requestButton.SetBinding(Button.CommandProperty, "MileageRequestCommand");

            var balanceLayout = new StackLayout
            {
                Spacing = Size(13),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            balanceLayout.Children.Add(lbMileage);
            balanceLayout.Children.Add(requestButton);

            var balanceFrame = new Frame
            {
                WidthRequest = Size(280),
                HeightRequest = Size(130),
                MinimumHeightRequest = Size(130),
                BackgroundColor = (Color)Resource("colorLavenderLight"),
                CornerRadius = 10f,
                HorizontalOptions = LayoutOptions.Center,
                Content = balanceLayout
            };

            var summaryLayout = new StackLayout
            {
                Margin = Thick(0, 45, 0, 0),
                Spacing = Size(9)
            };
            summaryLayout.Children.Add(myMileageTitle);
            summaryLayout.Children.Add(balanceFrame);

            var latestTitle = new Label
            {
                Text = "최근 내역",
                Margin = Thick(20, 35, 0, 0),
                Style = (Style)Resource("bold-black"),
                FontSize = Size(16)
            };

            cvLatestMileage = new CollectionView
            {
                Margin = Thick(0, 10, 0, 0),
                ItemTemplate = CreateLatestMileageItemTemplate()
            };

            indicator = new ActivityIndicator
            {
                Color = (Color)Resource("colorMain"),
                IsRunning = true,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Center
            };

            var latestGrid = new Grid();
            latestGrid.Children.Add(cvLatestMileage);
            latestGrid.Children.Add(indicator);

            var myMileageContent = new StackLayout
            {
                Padding = TabletPadding()
            };
            myMileageContent.Children.Add(summaryLayout);
            myMileageContent.Children.Add(latestTitle);
            myMileageContent.Children.Add(latestGrid);

            var myMileageTab = new TabViewItem
            {
                Text = "내 적립금",
                FontFamily = (string)Resource("font-bold"),
                FontSize = Size(14),
                FontSizeSelected = Size(14),
                FontAttributes = FontAttributes.Bold,
                FontAttributesSelected = FontAttributes.Bold,
                TextColor = Color.Black,
                TextColorSelected = (Color)Resource("colorMain"),
                Content = myMileageContent
            };

            // 적립금 입출내역 탭
            var totalLabel = new Label
            {
                Text = "총",
                Style = (Style)Resource("medium-black"),
                FontSize = Size(12),
                CharacterSpacing = -0.5
            };

            lbCount = new Label
            {
                Text = "0",
                Style = (Style)Resource("medium-black"),
                FontSize = Size(12),
                CharacterSpacing = -0.5,
                TextColor = (Color)Resource("colorMain")
            };

            var unitLabel = new Label
            {
                Text = "건",
                Style = (Style)Resource("medium-black"),
                FontSize = Size(12),
                CharacterSpacing = -0.5
            };

            var countLayout = new StackLayout
            {
                Margin = Thick(18, 25, 0, 0),
                Spacing = Size(3),
                Orientation = StackOrientation.Horizontal
            };
            countLayout.Children.Add(totalLabel);
            countLayout.Children.Add(lbCount);
            countLayout.Children.Add(unitLabel);

            cvAllMileage = new CollectionView
            {
                Margin = Thick(0, 11, 0, 0),
                ItemTemplate = CreateAllMileageItemTemplate()
            };

            var historyContent = new StackLayout
            {
                Padding = TabletPadding()
            };
            historyContent.Children.Add(countLayout);
            historyContent.Children.Add(cvAllMileage);

            var historyTab = new TabViewItem
            {
                Text = "적립금 입출내역",
                FontFamily = (string)Resource("font-bold"),
                FontSize = Size(14),
                FontSizeSelected = Size(14),
                FontAttributes = FontAttributes.Bold,
                FontAttributesSelected = FontAttributes.Bold,
                TextColor = Color.Black,
                TextColorSelected = (Color)Resource("colorMain"),
                Content = historyContent
            };

            var tabView = new TabView
            {
                TabStripPlacement = TabStripPlacement.Top,
                TabStripBackgroundColor = Color.White,
                TabStripHeight = Size(52),
                TabIndicatorColor = (Color)Resource("colorMain"),
                TabContentBackgroundColor = Color.White,
                SelectedIndex = 0
            };
            tabView.TabItems.Add(myMileageTab);
            tabView.TabItems.Add(historyTab);

            // 페이지 구성
            var mainLayout = new StackLayout();
            mainLayout.Effects.Add(new SafeAreaPaddingEffect());
            mainLayout.Children.Add(new TopView { Title = "적립금" });
            mainLayout.Children.Add(tabView);

            var rootGrid = new Grid();
            rootGrid.Children.Add(new BackgroundView());
            rootGrid.Children.Add(mainLayout);

            Content = rootGrid;
        }
    }
}
