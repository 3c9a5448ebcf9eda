using System;

using Xamarin.CommunityToolkit.Converters;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.CloudFirestore;

namespace DraviTix
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    public partial class AppShell : Shell
    {
        /// <summary>
        /// Created in InitializeShell and set as the shell's BindingContext; every path binding
        /// below ("CustCode", "IsMember", "Mileage" and so on) resolves against it.
        /// </summary>
        public ViewModel.AppViewModel VM;
        private TapGestureRecognizer tgrUserSection;

        /// <summary>
        /// Builds the flyout (header, mileage row, menu items); AppShell.xaml holds the menu item template.
        /// </summary>
        private void InitializeShell()
        {
            // Must exist before BindingContext is set at the end of this block, or the header
            // bindings resolve against null.
            VM = new ViewModel.AppViewModel();
            tgrUserSection = new TapGestureRecognizer();

            BackgroundColor = (Color)Application.Current.Resources["colorMain"];
            SetForegroundColor(this, Color.White);
            SetTitleColor(this, Color.White);
            SetDisabledColor(this, Color.FromHex("#B4FFFFFF"));
            SetUnselectedColor(this, Color.FromHex("#95FFFFFF"));
            FlyoutWidth = RelSize(300);
            FlyoutBackgroundColor = (Color)Application.Current.Resources["colorMain"];
            FlyoutBackdrop = new SolidColorBrush(Color.FromHex("#80000000"));
            FlyoutHeaderBehavior = FlyoutHeaderBehavior.Fixed;
            // The flyout starts disabled and cannot be opened until FlyoutBehavior is changed.
            FlyoutBehavior = FlyoutBehavior.Disabled;
            SetNavBarIsVisible(this, false);
            BindingContext = VM;

            // Top bar of the header: logo and logout button
            var headerTopBar = new StackLayout
            {
                HeightRequest = RelSize(18),
                Margin = RelThick(18, 17, 15, 0),
                Orientation = StackOrientation.Horizontal
            };

            var groupImage = new Image
            {
                Source = "group_2",
                WidthRequest = RelSize(56),
                HeightRequest = RelSize(18),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // The logo and the logout button share one binding, so both appear only while CustCode
            // is non-empty.
            groupImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("CustCode", converter: new IsNotNullOrEmptyConverter()));
            headerTopBar.Children.Add(groupImage);

            var logoutButton = new ImageButton
            {
                Source = "btn_logout",
                WidthRequest = RelSize(54),
                HeightRequest = RelSize(16),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.End
            };
            logoutButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("CustCode", converter: new IsNotNullOrEmptyConverter()));
            logoutButton.Clicked += LogoutButton_Clicked;
            headerTopBar.Children.Add(logoutButton);

            // Member info section
            var userSection = new StackLayout
            {
                Margin = RelThick(0, 42, 0, 0)
            };
            // The recognizer is a field, so the whole member section, image and labels included,
            // raises MyInfo_Tapped.
            tgrUserSection.Tapped += MyInfo_Tapped;
            userSection.GestureRecognizers.Add(tgrUserSection);

            userSection.Children.Add(new Image
            {
                Source = "group_4",
                WidthRequest = RelSize(50),
                HeightRequest = RelSize(50)
            });

            var nameLabel = new Label
            {
                Margin = RelThick(0, 11, 0, 0),
                FontSize = RelSize(20),
                CharacterSpacing = -0.63,
                TextColor = Color.White,
                LineBreakMode = LineBreakMode.MiddleTruncation,
                HorizontalOptions = LayoutOptions.Center
            };
            nameLabel.SetValue(Label.FontFamilyProperty, Application.Current.Resources["font-bold"]);
            // TargetNullValue shows "로그인" whenever the converter yields null.
            nameLabel.SetBinding(Label.TextProperty, new MultiBinding
            {
                Converter = (IMultiValueConverter)Application.Current.Resources["MultiChargeNameConverter"],
                TargetNullValue = "로그인",
                Bindings =
                {
                    new Binding("CustName"),
                    new Binding("ChargeName")
                }
            });
            userSection.Children.Add(nameLabel);

            var telLabel = new Label
            {
                Margin = RelThick(0, 2, 0, 0),
                FontSize = RelSize(14),
                HorizontalOptions = LayoutOptions.Center
            };
            telLabel.SetBinding(Label.TextProperty, new Binding("TelNumber", converter: (IValueConverter)Application.Current.Resources["TelFormatConverter"]));
            telLabel.SetValue(Label.TextColorProperty, Application.Current.Resources["colorLavender"]);
            telLabel.SetValue(Label.FontFamilyProperty, Application.Current.Resources["font-regular"]);
            // The phone number shows only for members.
            telLabel.SetBinding(VisualElement.IsVisibleProperty, "IsMember");
            userSection.Children.Add(telLabel);

            // Fixed height: the top bar and the member section must fit inside 211 scaled units.
            var userPanel = new StackLayout
            {
                HeightRequest = RelSize(211)
            };
            userPanel.Children.Add(headerTopBar);
            userPanel.Children.Add(userSection);

            // Mileage section
            var mileagePanel = new StackLayout
            {
                HeightRequest = RelSize(60)
            };
            mileagePanel.SetValue(VisualElement.BackgroundColorProperty, Application.Current.Resources["colorMainDark"]);

            var mileageRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // IsMileageVisible hides the whole row, tap target included.
            mileageRow.SetBinding(VisualElement.IsVisibleProperty, "IsMileageVisible");
            var mileageTap = new TapGestureRecognizer();
            // The tap is attached whatever IsMileageEnabled says; only the title and the chevron
            // follow that flag.
            mileageTap.Tapped += Mileage_Tapped;
            mileageRow.GestureRecognizers.Add(mileageTap);

            var mileageTitle = new Label
            {
                Margin = RelThick(22, 0, 0, 0),
                FontSize = RelSize(16),
                CharacterSpacing = -1.14,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            mileageTitle.SetBinding(Label.TextProperty, new Binding("IsMileageEnabled", converter: new BoolToObjectConverter
            {
                TrueObject = "내 적립금",
                FalseObject = "할인 금액"
            }));
            mileageTitle.SetValue(Label.FontFamilyProperty, Application.Current.Resources["font-bold"]);
            mileageRow.Children.Add(mileageTitle);

            var mileageValue = new Label
            {
                Margin = RelThick(0, 0, 20, 0),
                FontSize = RelSize(16),
                VerticalOptions = LayoutOptions.Center
            };
            // n0 uses the current culture's group separator, so 12345 shows as "12,345원" on most
            // cultures.
            mileageValue.SetBinding(Label.TextProperty, new Binding("Mileage", stringFormat: "{0:n0}원"));
            mileageValue.SetValue(Label.TextColorProperty, Application.Current.Resources["colorLavender"]);
            mileageValue.SetValue(Label.FontFamilyProperty, Application.Current.Resources["font-bold"]);
            mileageRow.Children.Add(mileageValue);

            var mileageChevron = new Image
            {
                Source = "ic_chevron_right",
                WidthRequest = RelSize(19),
                HeightRequest = RelSize(19),
                Margin = RelThick(0, 0, 13, 0)
            };
            mileageChevron.SetBinding(VisualElement.IsVisibleProperty, "IsMileageEnabled");
            mileageRow.Children.Add(mileageChevron);

            mileagePanel.Children.Add(mileageRow);

            var flyoutHeader = new StackLayout();
            flyoutHeader.SetValue(VisualElement.BackgroundColorProperty, Application.Current.Resources["colorMain"]);
            flyoutHeader.Children.Add(userPanel);
            flyoutHeader.Children.Add(mileagePanel);
            FlyoutHeader = flyoutHeader;

            // This is the only item that holds page content, so it is what the shell displays.
            // Hiding it keeps it out of the menu list only. DashBoard is built from the template
            // when first shown.
            var homeItem = new FlyoutItem
            {
                Title = "홈",
                Icon = "home"
            };
            homeItem.Appearing += FlyoutItem_Appearing;
            SetFlyoutItemIsVisible(homeItem, false);
            homeItem.Items.Add(new ShellContent
            {
                ContentTemplate = new DataTemplate(typeof(DashBoard))
            });
            Items.Add(homeItem);

            // Menu items run handlers instead of navigating, and the order of Items.Add is the
            // order of the flyout rows.
            var orderRegistItem = new MenuItem { Text = "오더 접수", IconImageSource = "pin_1" };
            orderRegistItem.Clicked += OrderRegistCommandClick;
            Items.Add(orderRegistItem);

            var orderUsedItem = new MenuItem { Text = "주문 관리", IconImageSource = "check" };
            orderUsedItem.Clicked += OrderUsed_Clicked;
            Items.Add(orderUsedItem);

            var customerManagerItem = new MenuItem { Text = "거래처 관리", IconImageSource = "pin_1" };
            customerManagerItem.Clicked += MyCustomerManager_Clicked;
            Items.Add(customerManagerItem);

            var payManagerItem = new MenuItem { Text = "결제수단 관리", IconImageSource = "phone" };
            payManagerItem.Clicked += PayManager_Clicked;
            Items.Add(payManagerItem);

            var customerCenterItem = new MenuItem { Text = "긴급지원센터", IconImageSource = "clip" };
            customerCenterItem.Clicked += CustomerCenter_Clicked;
            Items.Add(customerCenterItem);

            var appSettingItem = new MenuItem { Text = "앱 설정", IconImageSource = "gear" };
            appSettingItem.Clicked += AppSetting_Clicked;
            Items.Add(appSettingItem);

            // Has no text or handler; its template replaces the row with the footer links.
            var bottomItem = new MenuItem();
            SetMenuItemTemplate(bottomItem, new DataTemplate(LoadBottomMenuItemTemplate));
            Items.Add(bottomItem);
        }

        private static double RelSize(double size)
        {
            // ProvideValue gets no service provider, so the markup extension must not need one.
            return (double)((IMarkupExtension)new DraviTix.MarkupExtension.RelativeSize { Size = size }).ProvideValue(null);
        }

        private static Thickness RelThick(double left, double top, double right, double bottom)
        {
            return (Thickness)((IMarkupExtension)new DraviTix.MarkupExtension.RelativeThick { Thick = new Thickness(left, top, right, bottom) }).ProvideValue(null);
        }

        /// <summary>
        /// The flyout's last row: links to the terms of use, the privacy policy and the owner
        /// information.
        /// </summary>
        private object LoadBottomMenuItemTemplate()
        {
            var links = new StackLayout
            {
                Padding = RelThick(20, 20, 20, 30),
                Spacing = RelSize(12)
            };
            links.Children.Add(FooterLink("이용약관", OpenTerms_Tapped));
            links.Children.Add(FooterLink("개인정보처리방침", OpenPrivacy_Tapped));
            links.Children.Add(FooterLink("사업자정보확인", OwnerInfo_Tapped));
            return links;
        }

        private static Label FooterLink(string text, EventHandler tapped)
        {
            var label = new Label
            {
                Text = text,
                FontSize = RelSize(12),
                TextColor = Color.FromHex("#B4FFFFFF")
            };
            label.SetValue(Label.FontFamilyProperty, Application.Current.Resources["font-regular"]);
            var tap = new TapGestureRecognizer();
            // The label takes the tap from the flyout row, so the flyout is closed here.
            tap.Tapped += (s, e) => Current.FlyoutIsPresented = false;
            // Handlers run in subscription order, so the flyout is already closing when the target
            // handler starts.
            tap.Tapped += tapped;
            label.GestureRecognizers.Add(tap);
            return label;
        }
    }
}
