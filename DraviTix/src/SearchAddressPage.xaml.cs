/*
 * Searches addresses by a keyword that must contain a digit, shows the results in a paged list,
 * and on a tap raises OnLocationSelected with the chosen item before popping the page.
 * SearchAddress starts a fresh list at page 1, and the threshold handler appends later pages into
 * the same portalList while curPage is above zero. A true result from the rest call sets curPage
 * to 0, which stops paging; a false one advances curPage and re-arms the threshold at 3.
 */
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DraviTix.Model;
using DraviTix.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchAddressPage : ContentPage
    {
        public event EventHandler<MySearch> OnLocationSelected;

        private ObservableCollection<MySearch> portalList;
        /// <summary>
        /// The last page fetched, or 0 when no more pages will load; e.g. after page 1 returns
        /// false, curPage is 1 and the next load asks for page 2.
        /// </summary>
        private int curPage;
        private bool isRunning;

        public SearchAddressPage(string keyword)
        {
            InitializeComponent();
            if (!string.IsNullOrWhiteSpace(keyword))
            {
                // Focus handling is hooked only when the page opens with prefilled text.
                Appearing += SearchAddressPage_Appearing;
                etSearchBar.Text = keyword;
            }
        }

        private async void SearchAddressPage_Appearing(object sender, EventArgs e)
        {
            await Task.Delay(500);
            etSearchBar.CursorPosition = etSearchBar.Text.Length;
            etSearchBar.Focus();
        }

        private async void SearchButton_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(etSearchBar.Text))
            {
                if (!new Regex(@"[0-9]+").IsMatch(etSearchBar.Text))
                {
                    await DisplayAlert("", "지번 또는 건물번호 포함된 주소를 입력해주세요.", "확인");
                    return;
                }

                await Common.PreventDoubleTapAsync(sender, SearchAddress(etSearchBar.Text));
            }
        }

        private async void AddressList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection raises this event again with a null item, so that call
            // returns here at once.
            if ((sender as CollectionView).SelectedItem == null) return; else (sender as CollectionView).SelectedItem = null;
            // Keeps a second tap from invoking the event and popping twice.
            if (isRunning) return; else isRunning = true;

            var withPop = e.CurrentSelection[0] as MySearch;
            OnLocationSelected?.Invoke(this, withPop);
            await Navigation.PopAsync();
            isRunning = false;
        }

        private async void AddressList_RemainingItemsThresholdReached(object sender, EventArgs e)
        {
            // Disables the threshold so it cannot fire again during this load; only a false result
            // turns it back on.
            clvAddressList.RemainingItemsThreshold = -1;
            if (curPage > 0)
            {
                indicator.IsVisible = true;
                if (await App.RestService.GetKakaoAddressData(etSearchBar.Text, portalList, curPage + 1))
                    curPage = 0;
                else
                {
                    curPage++;
                    clvAddressList.RemainingItemsThreshold = 3;
                }
                indicator.IsVisible = false;
            }
        }

        // 검색
        private async Task SearchAddress(string keyword)
        {
            indicator.IsVisible = true;
            // A new collection per search keeps earlier results and pages out of the new list.
            portalList = new ObservableCollection<MySearch>();
            curPage = 0;

            if (await App.RestService.GetKakaoAddressData(keyword, portalList, curPage + 1))
                curPage = 0;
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
