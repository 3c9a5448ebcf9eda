/*
 * Builds the customer-search page's view tree in code: a title, a single-selection customer list,
 * a "use" button that starts disabled and is recolored by a trigger once enabled, and a
 * tap-to-register link. Sizes and margins go through relative-size markup extensions.
 */
using DraviTix.ETC;
using DraviTix.CustomView;
using DraviTix.MarkupExtension;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using Common_QuickStd;
using System;

namespace DraviTix
{
    public partial class ExistCustomer : ContentPage
    {
        Label lbTitle;
        CollectionView cvCustList;
        Button btUseItem;
        StackLayout slBottom;

        public ExistCustomer()
        {
            InitializeComponent();
        }

        void InitializeComponent()
        {
            lbTitle = new Label
            {
                Margin = RelativeThickness(0, 20, 0, 10),
                Style = (Style)Application.Current.Resources["medium-black"],
                FontSize = RelativeSizeValue(14),
                HorizontalOptions = LayoutOptions.Center
            };

            cvCustList = new CollectionView
            {
                Margin = RelativeThickness(10, 10, 10, 0),
                SelectionMode = SelectionMode.Single,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = RelativeSizeValue(10) },
                ItemTemplate = new DataTemplate(LoadCustomerItemTemplate)
            };
            cvCustList.SelectionChanged += CustList_SelectionChanged;

            btUseItem = new Button
            {
                Text = "사용하기",
                HeightRequest = RelativeSizeValue(54),
                Margin = RelativeThickness(20, 25, 20, 25),
                FontFamily = (string)Application.Current.Resources["font-bold"],
                FontSize = RelativeSizeValue(16),
                CornerRadius = 3,
                BackgroundColor = (Color)Application.Current.Resources["colorButtonDefault"],
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            btUseItem.Clicked += UseButton_Clicked;
            btUseItem.IsEnabled = false;

            var enabledTrigger = new Trigger(typeof(Button))
            {
                Property = VisualElement.IsEnabledProperty,
                Value = true
            };
            enabledTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = (Color)Application.Current.Resources["colorMain"] });
            enabledTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
            btUseItem.Triggers.Add(enabledTrigger);

            var questionLabel = new Label
            {
                Text = "찾으시는 고객정보가 없으세요?",
                Style = (Style)Application.Current.Resources["bold-black"],
                FontSize = RelativeSizeValue(14),
                HorizontalOptions = LayoutOptions.Center
            };

            var newCustomerLabel = new Label
            {
                Text = "신규등록",
                Padding = RelativeThickness(10, 10, 10, 20),
                Style = (Style)Application.Current.Resources["medium-black"],
                FontSize = RelativeSizeValue(14),
                TextColor = (Color)Application.Current.Resources["colorMain"],
                HorizontalOptions = LayoutOptions.Center
            };
            var newCustomerTap = new TapGestureRecognizer();
            newCustomerTap.Tapped += NewCustomer_Tapped;
            newCustomerLabel.GestureRecognizers.Add(newCustomerTap);

            slBottom = new StackLayout();
            slBottom.Children.Add(questionLabel);
            slBottom.Children.Add(newCustomerLabel);

            var bodyLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            bodyLayout.Children.Add(lbTitle);
            bodyLayout.Children.Add(cvCustList);
            bodyLayout.Children.Add(btUseItem);
            bodyLayout.Children.Add(slBottom);

            var pageLayout = new StackLayout();
            pageLayout.Effects.Add(new SafeAreaPaddingEffect());
            pageLayout.Children.Add(new TopView { Title = "기존 고객정보 검색" });
            pageLayout.Children.Add(bodyLayout);

            var rootGrid = new Grid();
            rootGrid.Children.Add(new BackgroundView());
            rootGrid.Children.Add(pageLayout);

            Content = rootGrid;
        }

        static Thickness RelativeThickness(double left, double top, double right, double bottom)
        {
            // Calls the markup extension from code, with no service provider, and casts its
            // result.
            return (Thickness)((Xamarin.Forms.Xaml.IMarkupExtension)new RelativeThick { Thick = new Thickness(left, top, right, bottom) }).ProvideValue(null);
        }

        static double RelativeSizeValue(double size)
        {
            return (double)((Xamarin.Forms.Xaml.IMarkupExtension)new RelativeSize { Size = size }).ProvideValue(null);
        }
    }
}
