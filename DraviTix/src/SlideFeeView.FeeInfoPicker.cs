/*
 * Shows a popup listing fees, where each row is built in code as a check image plus a name label
 * and an amount label. The constructor stores the fee list, the current selection and the master
 * page, then LoadDataTemplate gives CarColors the row template and the list as its items. Tapping
 * a row passes that row's bound item to SelectedAction, at most once per 500 ms through the shared
 * times field. The select button passes null instead, and SelectFeeCode reads the code of
 * Select_Fee.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DraviTix.ETC;
using DraviTix.MarkupExtension;
using Common_QuickStd;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideFeeView : PopupPage
    {
        public SelectFee_Info Select_Fee;
        private List<Fee_Info> fee_List;
        /// <summary>
        /// Returns an empty string, not null, when nothing is selected, so callers can compare
        /// codes without a null check.
        /// </summary>
        public string SelectFeeCode
        {
            get
            {
                if (Select_Fee == null)
                    return "";
                else
                    return Select_Fee.CCode;
            }
        }

        public MasterPage MPage;
        public SlideFeeView(List<Fee_Info> selectFee_Infos, SelectFee_Info selectFee_Info, MasterPage mPage)
        {
            InitializeComponent();

            MPage = mPage;

            fee_List = selectFee_Infos;

            Select_Fee = selectFee_Info;

            // Must run after InitializeComponent, because it assigns to CarColors, which
            // InitializeComponent creates from the XAML.
            LoadDataTemplate();
        }

        /// <summary>
        /// Receives the tapped row's item, or null from the select button; nothing is invoked while
        /// no handler is attached.
        /// </summary>
        public Action< SelectFee_Info> SelectedAction;

        DataTemplate dataTemplate;
        public void LoadDataTemplate()
        {
            dataTemplate = new DataTemplate(() =>
            {
                StackLayout renderParent = new StackLayout
                {
                    Padding = ScaleThickness(new Thickness(25, 20, 30, 5)),
                    Spacing = ScaleSize(12),
                    Orientation = StackOrientation.Horizontal
                };
                // Each row gets its own name scope so that the Setter TargetName values below find
                // this row's image and labels, not those of another row.
                var nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(renderParent, nameScope);

                var tapGesture_Fee = new TapGestureRecognizer();
                tapGesture_Fee.Tapped += FeeType_Tapped;
                renderParent.GestureRecognizers.Add(tapGesture_Fee);

                // The Selected state shows the check image and turns both labels black; in the
                // Normal state they keep the placeholder colour and the image stays hidden.
                VisualStateManager.SetVisualStateGroups(renderParent,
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
                                        new Setter { TargetName = "imgCheck", Property = IsVisibleProperty, Value = true },
                                        new Setter { TargetName = "lbFeeName", Property = Label.TextColorProperty, Value = Color.Black },
                                        new Setter { TargetName = "lbFee", Property = Label.TextColorProperty, Value = Color.Black }
                                    }
                                }
                            }
                        }
                    }
                );

                Grid container_Check = new Grid
                {
                    WidthRequest = ScaleSize(24)
                };
                Image img_Check = new Image
                {
                    Source = "check_black",
                    IsVisible = false,
                    StyleId = "imgCheck"
                };
                ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("imgCheck", img_Check);
                container_Check.Children.Add(img_Check);
                renderParent.Children.Add(container_Check);

                Label name = new Label
                {
                    Style = (Style)Application.Current.Resources["medium-black"],
                    FontSize = ScaleSize(18),
                    TextColor = (Color)Application.Current.Resources["colorPlaceholder"],
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    StyleId = "lbFeeName"
                };
                ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("lbFeeName", name);
                name.SetBinding(Label.TextProperty, "Name");
                renderParent.Children.Add(name);

                Label fee = new Label
                {
                    Style = (Style)Application.Current.Resources["medium-black"],
                    FontSize = ScaleSize(18),
                    TextColor = (Color)Application.Current.Resources["colorPlaceholder"],
                    VerticalOptions = LayoutOptions.Center,
                    StyleId = "lbFee"
                };
                ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("lbFee", fee);
                // The n0 format groups thousands and drops decimals before the suffix, so 12000
                // shows as "12,000" followed by the suffix, with separators depending on the
                // current culture.
                fee.SetBinding(Label.TextProperty, new Binding("Fee", stringFormat: "{0:n0}원"));
                renderParent.Children.Add(fee);

                return renderParent;
            });
            CarColors.ItemTemplate = dataTemplate;
            CarColors.ItemsSource = fee_List;
        }

        /// <summary>
        /// Runs the same markup extension used for sizes in XAML, with no service provider, so rows
        /// built in code scale like the XAML layout.
        /// </summary>
        private static double ScaleSize(double size)
        {
            return (double)((IMarkupExtension)new RelativeSize { Size = size }).ProvideValue(null);
        }

        private static Thickness ScaleThickness(Thickness thickness)
        {
            return (Thickness)((IMarkupExtension)new RelativeThick { Thick = thickness }).ProvideValue(null);
        }

        private void FeeType_Tapped(object sender, EventArgs e)
        {
            // Ticks divided by 10000 gives milliseconds. For example, after an accepted tap at
            // 1000 ms, a tap at 1300 ms is ignored because 1500 > 1300, while one at 1600 ms
            // passes. A row with no binding context returns early without resetting the timer.
            if (times + 500 > DateTime.Now.Ticks / 10000 || ((StackLayout)sender).BindingContext == null)
                return;
            times = DateTime.Now.Ticks / 10000;

            // The bound item is cast with as, so an item of another type reaches the handler as
            // null.
            SelectedAction?.Invoke(((StackLayout)sender).BindingContext as SelectFee_Info);
        }

        /// <summary>
        /// Time of the last accepted tap in milliseconds; starting at 0 lets the first tap through.
        /// </summary>
        long times = 0;

        private void Btn_Select_Tapped(object sender, EventArgs e)
        {
            // Sends null and is not throttled by the timer used for row taps.
            SelectedAction?.Invoke(null);
        }
    }
}
