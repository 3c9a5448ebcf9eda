using DraviTix.ETC;
using DraviTix.CustomView;
using DraviTix.MarkupExtension;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DraviTix.GlobalUtil;
using System.Linq;
using Common_QuickStd;
using System;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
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
            // Evaluates the RelativeThick markup extension in code with no service provider, so
            // code-built layouts scale the same way as XAML ones.
            return (Thickness)((Xamarin.Forms.Xaml.IMarkupExtension)new RelativeThick { Thick = new Thickness(left, top, right, bottom) }).ProvideValue(null);
        }

        static double RelativeSizeValue(double size)
        {
            return (double)((Xamarin.Forms.Xaml.IMarkupExtension)new RelativeSize { Size = size }).ProvideValue(null);
        }

         /// <summary>
         /// Handles only the first selected item and returns, so with SelectionMode.Single this
         /// runs once per selection change; an empty selection (deselect) does nothing.
         /// </summary>
         void CustList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach(InstallationCustomerStdData item in cvCustList.SelectedItems)
            {
                InstallationCategory.cust_cd_holder = item.cust_cd_holder;

                // Records the chosen customer against the current company code before leaving; the
                // returned data set is not read.
                StorageDataSet ds = LocalDb.ExecDataSet("UPD_CUST"
                                                            ,new { cmp_cd = InstallationCategory.cmp_cd_holder, cust_cd = InstallationCategory.cust_cd_holder});

                GoToMainToInstallationPage();
                return;
            }
        }
        
        async void UseButton_Clicked(object sender, EventArgs e)
        {
            MoveTo(typeof(ShopTypeMain));
        }

        void NewCustomer_Tapped(System.Object sender, System.EventArgs e)
        {
            MoveTo(typeof(ShopRegisterPage));
        }
    }
}
