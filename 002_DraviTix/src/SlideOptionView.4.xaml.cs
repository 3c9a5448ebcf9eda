using DraviTix.Abstraction;
using DraviTix.Controller;
using DraviTix.MarkupExtension;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideOptionView : PopupPage
    {
        private void ItemType_Tapped(object sender, EventArgs e)
        {
            // ClassId must hold the tile's list index as digits, otherwise int.Parse throws.
            int nIndex = int.Parse(((Frame)sender).ClassId);
            if (nIndex < 0 || nIndex >= m_oSlideList.Count) return;

            m_oSelectedSlide = m_oSlideList[nIndex];

            // The selection is stored before refreshing so the list redraws with the new choice.
            ReflashSlideOptionList();

            PushOptionAnimation(nIndex);

            // Applying the factor twice leaves 81% of the current height. Each tap shrinks it
            // again.
            ItemTypeView.HeightRequest *= 0.9;
            ItemTypeView.HeightRequest *= 0.9;

            // This waits for the 200 ms slide and a short pause before resetting. ContinueWith
            // runs off the UI thread, so the view work is marshalled back to the main thread.
            Task.Delay(270)
                .ContinueWith(_ =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        int nTotal = m_oSlideList.Count;
                        for (int i = 0; i < nTotal; i++)
                        {
                            // This returns every tile to its resting offset so the next opening
                            // starts unshifted.
                            SlideViewInstance.m_arrSlideOptionWv[i].TranslateTo(0, 0, 200, Easing.CubicOut);
                        }

                        await Task.Delay(100);

                        // The main view is refreshed before the pop-up closes so the new selection
                        // is visible underneath.
                        SlideViewInstance.FrameReflash(true);
                        await PopupNavigation.Instance.PopAsync(true);
                    });
                });
        }

        private void PushOptionAnimation(int nIndex)
        {
            int nTotal = m_oSlideList.Count;

            // Integer division puts the centre on the lower middle tile when the count is even, so
            // 4 tiles give centre 1.
            int nCenterX = (nTotal - 1) / 2;

            nIndex -= nCenterX;
            // The start key shifts with the tapped tile's distance from the centre. Tapping the
            // centre tile always starts at key nTotal.
            int nTotal_cp = int.Parse((nIndex + nTotal).ToString());
            for (int i = 0; i < nTotal; i++)
            {
                // The key is a running count, not a tile index, so the dictionary needs an entry
                // for every value from nIndex - nCenterX + nTotal up to that plus nTotal - 1. For
                // example, nTotal 5 and nIndex 3 read keys 6 through 10.
                int nSlideX = int.Parse(VariableSet.m_dicPopoutSlideX["" + nTotal_cp]);
                // Each dictionary step moves a tile by 22 units horizontally.
                SlideViewInstance.m_arrSlideOptionWv[i].TranslateTo(22 * nSlideX, 0, 200, Easing.CubicOut);

                nTotal_cp = int.Parse((++nTotal_cp).ToString());
            }
        }

        private DataTemplate CreateItemTypeTemplate()
        {
            return new DataTemplate(() =>
            {
                var oIcon = new Image
                {
                    WidthRequest = RelativeSizeOf(38d),
                    HeightRequest = RelativeSizeOf(38d)
                };
                oIcon.SetBinding(Image.SourceProperty, "Icon");

                var oDisplay = new Label
                {
                    Style = (Style)FindResource("bold-black"),
                    FontSize = RelativeSizeOf(14d),
                    HorizontalOptions = LayoutOptions.Center
                };
                oDisplay.SetBinding(Label.TextProperty, "Display");

                var oDiscription = new Label
                {
                    Style = (Style)FindResource("reqular-black"),
                    FontSize = RelativeSizeOf(13d),
                    HorizontalOptions = LayoutOptions.Center
                };
                oDiscription.SetBinding(Label.TextProperty, "Discription");

                var oContent = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center
                };
                oContent.Children.Add(oIcon);
                oContent.Children.Add(oDisplay);
                oContent.Children.Add(oDiscription);

                var oInnerFrame = new Frame
                {
                    CornerRadius = 8f,
                    Content = oContent
                };

                var oItemFrame = new Frame
                {
                    WidthRequest = RelativeSizeOf(130d),
                    HeightRequest = RelativeSizeOf(80d),
                    Padding = (Thickness)((IMarkupExtension)new RelativeThick { Thick = new Thickness(3d) }).ProvideValue(null),
                    BorderColor = (Color)FindResource("colorTextAction"),
                    CornerRadius = 10f,
                    HorizontalOptions = LayoutOptions.Start,
                    Content = oInnerFrame
                };

                var oTap = new TapGestureRecognizer();
                oTap.Tapped += ItemType_Tapped;
                oItemFrame.GestureRecognizers.Add(oTap);

                var oNormal = new VisualState { Name = "Normal" };

                var oSelected = new VisualState { Name = "Selected" };
                oSelected.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = FindResource("colorLavender") });
                oSelected.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindResource("colorLavender") });

                var oCommonStates = new VisualStateGroup { Name = "CommonStates" };
                oCommonStates.States.Add(oNormal);
                oCommonStates.States.Add(oSelected);

                // The state names must match the names the refresh code sets for the highlight to
                // apply.
                VisualStateManager.GetVisualStateGroups(oItemFrame).Add(oCommonStates);

                var oRoot = new StackLayout();
                oRoot.Children.Add(oItemFrame);
                return oRoot;
            });
        }

        private static double RelativeSizeOf(double dSize)
        {
            return (double)((IMarkupExtension)new RelativeSize { Size = dSize }).ProvideValue(null);
        }

        /// <summary>
        /// Page resources win over application resources, and a missing key returns null.
        /// </summary>
        private object FindResource(string strKey)
        {
            if (Resources != null && Resources.TryGetValue(strKey, out object oValue))
                return oValue;

            if (Application.Current != null && Application.Current.Resources.TryGetValue(strKey, out oValue))
                return oValue;

            return null;
        }
    }
}
