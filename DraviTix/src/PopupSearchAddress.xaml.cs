/*
 * Shows a popup where the user searches addresses through App.RestService.GetKakaoAddressData and
 * returns the picked MySearch to whoever awaited Show. Show pushes the page and waits on a
 * TaskCompletionSource. That source gets the selected row, or null when the user leaves by back
 * button, background tap or the back control. Results fill an ObservableCollection bound to
 * clvAddressList. curPage and RemainingItemsThreshold together drive loading further pages while
 * the list scrolls.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DraviTix.Model;
using System.Text.RegularExpressions;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupSearchAddress : PopupPage
    {
        /// <summary>
        /// Null until Show runs, so results are dropped if the page is pushed another way;
        /// TrySetResult makes any later completion a no-op.
        /// </summary>
        TaskCompletionSource<MySearch> _tcs;

        ObservableCollection<MySearch> portalList;
        /// <summary>
        /// Zero means paging has stopped; otherwise it counts fetched pages. After a first fetch
        /// returning false it is 1, so the next request asks for page 2.
        /// </summary>
        int curPage = 0;
        /// <summary>
        /// Blocks a second selection while the popup is still being popped.
        /// </summary>
        bool isRunning = false;

        public PopupSearchAddress(string keyword, bool isAutoSearch = false)
        {
            InitializeComponent();

            etSearchBar.Text = keyword;

            if (isAutoSearch)
            {
                // Started without awaiting, and the focus handler is not attached in this case.
                SearchAddress(keyword);
            }
            else
            {
                this.Appearing += SearchAddressPage_Appearing;
            }
        }

        void SearchAddressPage_Appearing(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(etSearchBar.Text))
            {
                etSearchBar.CursorPosition = etSearchBar.Text.Length;
            }
            etSearchBar.Focus();
        }

        public async Task<MySearch> Show()
        {
            _tcs = new TaskCompletionSource<MySearch>();
            await PopupNavigation.Instance.PushAsync(this);
            MySearch result = await _tcs.Task;
            return result;
        }

        protected override bool OnBackButtonPressed()
        {
            _tcs?.TrySetResult(null);
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            _tcs?.TrySetResult(null);
            return base.OnBackgroundClicked();
        }

        async void BackButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            _tcs?.TrySetResult(null);
            await PopupNavigation.Instance.PopAsync();
            (sender as View).IsEnabled = true;
        }

        async void SearchButton_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(etSearchBar.Text))
            {
                // Searching needs at least one digit; the alert asks for a lot or building number.
                if (!new Regex(@"[0-9]").IsMatch(etSearchBar.Text))
                {
                    await DisplayAlert("", "지번 또는 건물번호 포함된 주소를 입력해주세요.", "확인");
                    return;
                }

                await Util.Common.PreventDoubleTapAsync(sender, SearchAddress(etSearchBar.Text));
            }
        }

        async void AddressList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedItem raises this handler again with null, which this check drops,
            // and lets the same row be picked again.
            if ((sender as CollectionView).SelectedItem == null)
                return;
            (sender as CollectionView).SelectedItem = null;

            if (isRunning)
                return;

            isRunning = true;
            _tcs?.TrySetResult(e.CurrentSelection[0] as MySearch);
            await PopupNavigation.Instance.PopAsync();
            isRunning = false;
        }

        async void AddressList_RemainingItemsThresholdReached(object sender, EventArgs e)
        {
            // -1 stops further triggers during this fetch; 3 is restored only when paging
            // continues.
            clvAddressList.RemainingItemsThreshold = -1;
            if (curPage > 0)
            {
                indicator.IsVisible = true;
                // The call appends into portalList; true is treated as the last page.
                if (await App.RestService.GetKakaoAddressData(etSearchBar.Text, portalList, curPage + 1))
                {
                    curPage = 0;
                }
                else
                {
                    curPage++;
                    clvAddressList.RemainingItemsThreshold = 3;
                }
                indicator.IsVisible = false;
            }
        }

        async Task SearchAddress(string keyword)
        {
            indicator.IsVisible = true;
            // A fresh collection discards earlier results and is bound only after the first page
            // arrives.
            portalList = new ObservableCollection<MySearch>();
            curPage = 0;
            if (await App.RestService.GetKakaoAddressData(keyword, portalList, curPage + 1))
            {
                curPage = 0;
            }
            else
            {
                curPage++;
                clvAddressList.RemainingItemsThreshold = 3;
            }
            clvAddressList.ItemsSource = portalList;
            clvAddressList.EmptyView = "검색결과가 없습니다.";
            indicator.IsVisible = false;
        }
    }
}
