/*
 * Runs the start or destination search page of an order. With no keyword it lists recent searches
 * from SQLite and the saved customers; a keyword search lists matching customers and then pages of
 * Kakao keyword results, loaded one page at a time as the list nears its end. A chosen row becomes
 * a LocationInfo, and the page pops before the view model is updated. The map and own-place paths
 * instead update the view model and recompute the fee. The handlers share the page's fields:
 * m_Keyword tells whether results or the default list are shown, m_SearchList and m_CurPage carry
 * the paging, and m_IsRunning blocks overlapping selections. Bookmarks and recent searches live in
 * SQLite, while saved customers are deleted on the server.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DraviTix.Model;
using DraviTix.Util;
using DraviTix.ViewModel;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace DraviTix
{
    /// <summary>
    /// The start or destination search of an order: bookmarks, the member's own place, recent
    /// searches and saved customers, and a Kakao keyword search. A chosen place is handed to
    /// OrderViewModel.CheckLocationToVM and the page closes.
    /// </summary>
    public partial class SearchPage : ContentPage
    {
        /// <summary>
        /// The order view model that receives the chosen place; m_IsStart decides whether it
        /// becomes the start or the destination.
        /// </summary>
        private OrderViewModel VM { get; set; }
        private bool m_IsStart;
        /// <summary>
        /// Trimmed keyword of the last search; null means the default list is showing.
        /// </summary>
        private string m_Keyword;
        /// <summary>
        /// The result group that each further Kakao page is appended to, so the list grows in
        /// place.
        /// </summary>
        private MyGroup<MySearch> m_SearchList;
        /// <summary>
        /// The last Kakao page loaded, or 0 once a call has reported the end. For example, after
        /// page 1 with more to come it is 1, and the next threshold event asks for page 2.
        /// </summary>
        private int m_CurPage;
        /// <summary>
        /// True while a selection is being resolved, so taps during the awaits are ignored.
        /// </summary>
        private bool m_IsRunning;

        public SearchPage(OrderViewModel vm, bool isStart) : this()
        {
            VM = vm;
            m_IsStart = isStart;
            cvTopView.Title = isStart ? "출발지 검색" : "도착지 검색";
            // Bookmarks and the member's own place only make sense for members, so both rows are
            // hidden otherwise.
            slBookmark.IsVisible = slMyInfo.IsVisible = App.IsMember;
            slMyInfo.BindingContext = AppShell.Instance.VM;
            clvBookmark.ItemsSource = App.MyBookmarks;
            clvMain.GroupHeaderTemplate = new GroupTemplateSelector(this);
            clvMain.ItemTemplate = new ItemTemplateSelector(this);
            // Appearing fires again when a pushed page returns; with a keyword set, the current
            // results are kept rather than replaced by the default list.
            Appearing += async (s, e) => { if (m_Keyword == null) await ShowDefaultList(); };
        }

        #region --- 목록 ---
        /// <summary>
        /// Recent searches (newest ten) and the saved customers.
        /// </summary>
        private async Task ShowDefaultList()
        {
            // All history rows are read and sorted in memory, newest first, and only the first ten
            // are kept.
            var histories = (await App.SqliteService.DatabaseAsync.Table<MyHistory>().ToListAsync())
                .OrderByDescending(x => x.RegDate).Take(10).ToObservableCollection();
            var groups = new List<object>();
            // The recent-search group appears only when non-empty; the customer group is always
            // added, even when empty.
            if (histories.Any())
                groups.Add(new MyGroup<MyHistory>("최근 검색", histories));
            groups.Add(new MyGroup<MyCustomer>("거래처", App.MyCustomers));
            clvMain.ItemsSource = groups;
        }

        /// <summary>
        /// Customers matching the keyword (initials allowed), then the first page of the Kakao
        /// keyword search; further pages load at the end of the list.
        /// </summary>
        private async Task Search(string keyword)
        {
            // A blank keyword clears the search state and goes back to the default list.
            if (string.IsNullOrWhiteSpace(keyword))
            {
                m_Keyword = null;
                await ShowDefaultList();
                return;
            }
            indicator.IsVisible = true;
            m_Keyword = keyword.Trim();
            m_SearchList = new MyGroup<MySearch>("검색결과", new ObservableCollection<MySearch>());
            // Fills m_SearchList with page 1; the call returns true when there is no further page.
            bool isEnd = await App.RestService.GetKakaoKeywordData(m_Keyword, m_SearchList, 1);
            m_CurPage = isEnd ? 0 : 1;
            // A threshold of -1 turns off RemainingItemsThresholdReached; 3 raises it when three
            // items remain unseen.
            clvMain.RemainingItemsThreshold = isEnd ? -1 : 3;

            var groups = new List<object>();
            var customers = App.MyCustomers.SearchHan(m_Keyword).ToObservableCollection();
            if (customers.Any())
                groups.Add(new MyGroup<MyCustomer>("거래처", customers));
            // The result group comes after the customers and is added even when Kakao found
            // nothing.
            groups.Add(m_SearchList);
            clvMain.ItemsSource = groups;
            indicator.IsVisible = false;
        }

        private async void Collection_RemainingItemsThresholdReached(object sender, EventArgs e)
        {
            // Switched off first so the event cannot fire again while the next page is loading; it
            // is switched back on only if more pages remain.
            clvMain.RemainingItemsThreshold = -1;
            if (m_CurPage > 0)
            {
                indicator.IsVisible = true;
                // With m_CurPage 2, page 3 is requested. At the end m_CurPage becomes 0 and the
                // threshold stays off; otherwise it becomes 3 and the threshold is set back to 3.
                if (await App.RestService.GetKakaoKeywordData(m_Keyword, m_SearchList, m_CurPage + 1))
                    m_CurPage = 0;
                else
                {
                    m_CurPage++;
                    clvMain.RemainingItemsThreshold = 3;
                }
                indicator.IsVisible = false;
            }
        }
        #endregion

        #region --- 검색 ---
        private async void Entry_Completed(object sender, EventArgs e)
        {
            await Search(etSearch.Text);
        }

        private async void SearchButton_Clicked(object sender, EventArgs e)
        {
            // The search task is passed to PreventDoubleTapAsync together with the tapped button.
            await Common.PreventDoubleTapAsync(sender, Search(etSearch.Text));
        }

        /// <summary>
        /// Searches the address of the current position.
        /// </summary>
        private async void CurLocation_Clicked(object sender, EventArgs e)
        {
            try
            {
                indicator.IsVisible = true;
                // Waits up to ten seconds for a best-accuracy fix. A null location or a failed
                // address lookup both end in the same alert below.
                var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(10)));
                var address = location == null ? null : await App.RestService.GetKakaoGeoData(location.Latitude, location.Longitude);
                indicator.IsVisible = false;
                if (address == null)
                {
                    await DisplayAlert("알림", "GPS 수신상태로 인하여 현재위치를 가져올 수 없습니다.", "확인");
                    return;
                }
                // The jibun address is put into the entry as well as searched, so the shown
                // keyword matches the results.
                etSearch.Text = address.AddressJibun;
                await Search(address.AddressJibun);
            }
            catch (Exception ex)
            {
                indicator.IsVisible = false;
                Crashes.TrackError(ex);
                await DisplayAlert("알림", "GPS 수신상태로 인하여 현재위치를 가져올 수 없습니다.", "확인");
            }
        }

        /// <summary>
        /// Picks the place on the map instead; this page closes once the map page has set it.
        /// </summary>
        private async void MapLocation_Clicked(object sender, EventArgs e)
        {
            var mapPage = new MapPage(VM, m_IsStart);
            // Runs once the map page reports a position: one page is popped without animation,
            // then the start/end check and the fee calculation follow, in the same order as
            // MyLocation_Tapped.
            mapPage.OnMapPositionChanged += async () =>
            {
                await Navigation.PopAsync(false);
                VM.CheckStartEndSame(m_IsStart);
                await VM.CalcStartDestFee();
            };
            await Common.PreventDoubleTapAsync(sender, Navigation.PushAsync(mapPage, false));
        }

        private async void TopView_OnTopBackButtonClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
        #endregion

        #region --- 선택 ---
        private async void MyLocation_Tapped(object sender, EventArgs e)
        {
            // The page is popped before the view model is updated, and the fee is recalculated
            // last.
            await Navigation.PopAsync();
            VM.SetMyInfo(m_IsStart);
            VM.CheckStartEndSame(m_IsStart);
            await VM.CalcStartDestFee();
        }

        /// <summary>
        /// A customer or bookmark is read from the server for its position; a searched place is
        /// saved to the recent searches and, lacking its region, looked up by its coordinates.
        /// </summary>
        private async void Collection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var collection = sender as CollectionView;
            if (collection.SelectedItem == null || m_IsRunning)
                return;
            object item = collection.SelectedItem;
            // Clearing the selection lets the same row be chosen again later.
            collection.SelectedItem = null;
            m_IsRunning = true;
            indicator.IsVisible = true;

            LocationInfo location = null;
            if (item is MyCustomer customer)
            {
                // The customer's position and region come from the server's main info; a null
                // answer leaves location null.
                var info = await App.RestService.GetMainInfo(customer.CustCode);
                if (info != null)
                {
                    location = new LocationInfo
                    {
                        CustCode = customer.CustCode,
                        CustName = customer.CustName,
                        DeptName = customer.DeptName,
                        ChargeName = customer.ChargeName,
                        TelNumber = customer.TelNumber,
                        Position = new Position(info.LAT / 360000, info.LON / 360000),
                        SiGuDongRi = new string[] { info.시도명, info.군구명, info.기준동명.ToSingleDong(), info.리명 },
                        AddressExt = info.상세위치.ToLocation()
                    };
                    // string.Join turns a null part into an empty piece, which can leave a double
                    // space in the address.
                    location.Address = string.Join(" ", location.SiGuDongRi);
                }
            }
            else if (item is MySearch search)
            {
                // A place without Sido has no region yet. The coordinate lookup writes the four
                // region fields onto the search object itself, so a later pick of the same object
                // skips the lookup.
                if (search.Sido == null)
                {
                    var address = await App.RestService.GetKakaoGeoData(search.Latitude, search.Longitude);
                    if (address != null)
                    {
                        search.Sido = address.Sido;
                        search.GunGu = address.GunGu;
                        search.Dong = address.Dong;
                        search.Ri = address.Ri;
                    }
                }
                // Only a place whose region is known is saved to history and used; otherwise
                // location stays null and the toast shows.
                if (search.Sido != null)
                {
                    await SaveHistory(search);
                    location = new LocationInfo
                    {
                        CustName = search.PlaceName,
                        TelNumber = search.PlaceTel,
                        Position = new Position(search.Latitude, search.Longitude),
                        SiGuDongRi = new string[] { search.Sido, search.GunGu, search.Dong, search.Ri },
                        Address = search.AddressJibun
                    };
                }
            }

            indicator.IsVisible = false;
            if (location == null)
                Common.Toast("위치정보를 불러오지 못했습니다.");
            else
            {
                // Popped before CheckLocationToVM runs, so the view model updates after this page
                // has closed.
                await Navigation.PopAsync();
                await VM.CheckLocationToVM(location, m_IsStart);
            }
            m_IsRunning = false;
        }

        private static async Task SaveHistory(MySearch search)
        {
            // A picked history row only has its RegDate refreshed, which moves it to the top of
            // the recent list. Any other place is copied into a new history row.
            if (search is MyHistory history)
            {
                history.RegDate = DateTime.Now;
                await App.SqliteService.DatabaseAsync.UpdateAsync(history);
                return;
            }
            await App.SqliteService.DatabaseAsync.InsertAsync(new MyHistory
            {
                MainText = search.MainText,
                SubText = search.SubText,
                PlaceName = search.PlaceName,
                PlaceTel = search.PlaceTel,
                AddressJibun = search.AddressJibun,
                AddressRoad = search.AddressRoad,
                Latitude = search.Latitude,
                Longitude = search.Longitude,
                Sido = search.Sido,
                GunGu = search.GunGu,
                Dong = search.Dong,
                Ri = search.Ri,
                RegDate = DateTime.Now
            });
        }
        #endregion

        #region --- 즐겨찾기 / 편집 ---
        /// <summary>
        /// The star of a customer row adds it to the bookmarks of this member or removes it.
        /// </summary>
        private async void AddBookmark_Clicked(object sender, EventArgs e)
        {
            if (!((sender as BindableObject).BindingContext is MyCustomer customer))
                return;
            // The member code stored with a new bookmark ties it to this member.
            string masterCode = Preferences.Get("cust_code", null);
            // Matched by CustCode. An existing bookmark means the star turns it off: it is removed
            // from the list and the database, and the customer's star is cleared.
            var bookmark = App.MyBookmarks.FirstOrDefault(x => x.CustCode == customer.CustCode);
            if (bookmark != null)
            {
                App.MyBookmarks.Remove(bookmark);
                await App.SqliteService.DatabaseAsync.DeleteAsync(bookmark);
                customer.IsBookmarked = false;
                return;
            }
            bookmark = new MyBookmark
            {
                MainText = customer.MainText,
                SubText = customer.SubText,
                ChargeName = customer.ChargeName,
                TelNumber = customer.TelNumber,
                CustCode = customer.CustCode,
                CustName = customer.CustName,
                DeptName = customer.DeptName,
                Dong = customer.Dong,
                AddressDetail = customer.AddressDetail,
                IsBookmarked = true,
                Position = App.MyBookmarks.Count,
                MasterCode = masterCode
            };
            // Written to the database before it is added to the shown list.
            await App.SqliteService.DatabaseAsync.InsertAsync(bookmark);
            App.MyBookmarks.Add(bookmark);
            customer.IsBookmarked = true;
        }

        private async void BookmarkEdit_Tapped(object sender, EventArgs e)
        {
            var view = new SlideListEditView(App.MyBookmarks);
            // For each deleted bookmark, the row is removed from SQLite and the star of the
            // matching saved customer is cleared. The items are copied with ToList before the
            // loop.
            view.OnItemsDeleted += async (s, items) =>
            {
                foreach (MyBookmark bookmark in items.ToList())
                {
                    await App.SqliteService.DatabaseAsync.DeleteAsync(bookmark);
                    var customer = App.MyCustomers.FirstOrDefault(x => x.CustCode == bookmark.CustCode);
                    if (customer != null)
                        customer.IsBookmarked = false;
                }
            };
            await Common.PreventDoubleTapAsync(sender, view.Show());
        }

        /// <summary>
        /// "편집" of a group header: deletes saved customers on the server, recent searches on the
        /// device.
        /// </summary>
        private async void CustomerEdit_Tapped(object sender, EventArgs e)
        {
            var context = (sender as BindableObject).BindingContext;
            SlideListEditView view;
            if (context is MyGroup<MyHistory> histories)
            {
                view = new SlideListEditView(histories);
                view.OnItemsDeleted += async (s, items) =>
                {
                    foreach (MyHistory history in items.ToList())
                        await App.SqliteService.DatabaseAsync.DeleteAsync(history);
                };
            }
            else if (context is MyGroup<MyCustomer> customers)
            {
                view = new SlideListEditView(customers);
                view.OnItemsDeleted += async (s, items) =>
                {
                    foreach (MyCustomer customer in items.ToList())
                    {
                        // Customers are deleted on the server one by one. A customer is removed
                        // from App.MyCustomers only if the server call succeeds; each failure
                        // shows its own toast.
                        if (await App.RestService.DeleteStartDestList(Preferences.Get("cust_code", null), customer.CustCode))
                            App.MyCustomers.Remove(customer);
                        else
                            Common.Toast("거래처 삭제가 실패하였습니다.");
                    }
                };
            }
            else
                return;
            await Common.PreventDoubleTapAsync(sender, view.Show());
        }
        #endregion

        #region --- 템플릿 ---
        /// <summary>
        /// The customer and history headers share the same editable group header.
        /// </summary>
        private object LoadHeaderCustomerTemplate() => CreateGroupHeaderTemplate().CreateContent();

        private object LoadHeaderHistoryTemplate() => CreateGroupHeaderTemplate().CreateContent();

        /// <summary>
        /// The search-result header is a plain label bound to the group Name, with no edit action.
        /// </summary>
        private object LoadHeaderSearchTemplate()
        {
            var label = new Label { Style = FindStyle("label_header") };
            label.SetBinding(Label.TextProperty, "Name");
            return label;
        }

        private object LoadContentCustomerTemplate() => LoadDataTemplate().CreateContent();

        private object LoadContentSearchTemplate() => CreateSearchItemTemplate().CreateContent();

        /// <summary>
        /// A bookmark card of the horizontal bookmark list.
        /// </summary>
        private object LoadBookmarkItemTemplate()
        {
            var mainText = new Label
            {
                FontFamily = (string)FindStaticResource("font-bold"),
                FontSize = RelativeSizeOf(14d),
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            mainText.SetBinding(Label.TextProperty, "MainText");
            var subText = new Label
            {
                FontFamily = (string)FindStaticResource("font-regular"),
                FontSize = RelativeSizeOf(12d),
                TextColor = (Color)FindStaticResource("colorPlaceholder"),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            subText.SetBinding(Label.TextProperty, "SubText");
            return new Frame
            {
                WidthRequest = RelativeSizeOf(140d),
                Padding = RelativeThickOf(new Thickness(12d)),
                BorderColor = (Color)FindStaticResource("colorBorder"),
                CornerRadius = 5,
                Content = new StackLayout { Spacing = RelativeSizeOf(5d), Children = { new Image { Source = "star_on", WidthRequest = RelativeSizeOf(20d), HorizontalOptions = LayoutOptions.Start }, mainText, subText } }
            };
        }

        /// <summary>
        /// Header by group: customers and recent searches can be edited, search results not.
        /// </summary>
        private sealed class GroupTemplateSelector : DataTemplateSelector
        {
            readonly SearchPage page;
            public GroupTemplateSelector(SearchPage page) { this.page = page; }

            /// <summary>
            /// The template is chosen by the group's type from the page resources; any group that
            /// is neither customers nor history gets header_search.
            /// </summary>
            protected override DataTemplate OnSelectTemplate(object item, BindableObject container) =>
                (DataTemplate)page.Resources[item is MyGroup<MyCustomer> ? "header_customer" : item is MyGroup<MyHistory> ? "header_history" : "header_search"];
        }

        /// <summary>
        /// Row by item: a customer row with its bookmark star, else a searched place.
        /// </summary>
        private sealed class ItemTemplateSelector : DataTemplateSelector
        {
            readonly SearchPage page;
            public ItemTemplateSelector(SearchPage page) { this.page = page; }

            /// <summary>
            /// Every item that is not a MyCustomer, which includes search results and history rows,
            /// uses content_search.
            /// </summary>
            protected override DataTemplate OnSelectTemplate(object item, BindableObject container) =>
                (DataTemplate)page.Resources[item is MyCustomer ? "content_customer" : "content_search"];
        }
        #endregion
    }
}
