/*
 * Runs the search tab: it shows the signed-in user's pinned restaurants, filters them by typed
 * text or a quick-meal toggle, keeps recent searches, and builds a map of the selected city's
 * restaurants once. InitRestaurants creates SearchPageViewModel with a callback. The callback's
 * first run copies the pin list into searchList and the view model. Later runs rebuild one pin,
 * given by its index, from Common.allRestaurants. Typing moves viewModel.SearchPosition around the
 * items until one matches, and FeedCollection shows that position. Search history lives in
 * Common.db and Common.user.Histories at once: every add or delete updates both, then calls
 * viewModel.ResetSearchState.
 */
using Microsoft.AppCenter.Analytics;
using Plugin.CloudFirestore;
using DraviTix.CustomRenderer;
using DraviTix.CustomView;
using DraviTix.Models;
using DraviTix.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class SearchPage : ContentPage
    {
        /// <summary>
        /// Replaced on every InitRestaurants call, so its callback and search position start over
        /// whenever the page is reloaded.
        /// </summary>
        SearchPageViewModel viewModel;
        /// <summary>
        /// Copy of the pin list taken on the callback's first run; clearing the search text and
        /// turning off the quick-meal toggle both return to this list.
        /// </summary>
        List<UserRestaurant> searchList = new List<UserRestaurant>();
        /// <summary>
        /// isFirst becomes true once the callback has loaded the full pin list, so later callbacks
        /// take the single-item path. isSearchView is true while the box holds text or a history
        /// entry was picked.
        /// </summary>
        bool isFirst = false, isSearchView;
        /// <summary>
        /// Previous search text. If the new text is longer the match scan steps forward, otherwise
        /// it steps backward.
        /// </summary>
        string lastText = "";
        bool isFirstMapShow = true;
        /// <summary>
        /// Created at most once, by OnAppearing or OnPlusButtonClicked, whichever first finds
        /// restaurants loaded; both check for null so a second map is not added.
        /// </summary>
        CustomMap map;

        public SearchPage()
        {
            try
            {
                InitializeComponent();
                //테마에 따른 뷰 컬러 설정
                LightColorButton.SetStatus(false);
                // Loading runs here and again from OnAppearing whenever Common.isMainRefresh is
                // set.
                InitRestaurants();
            }
            catch(Exception e)
            {
                // Each handler reports under its own event name, with the full exception text in
                // the error property.
                Analytics.TrackEvent("SearchPage_184", new Dictionary<string, string> { { "error", e.ToString() } });
            }
        }
        void InitRestaurants()
        {
            try
            {
                // Cleared so the next callback run reloads the whole list instead of refreshing
                // one item.
                isFirst = false;
                // The callback receives an index into Common.user.PinList, which is used only on
                // the refresh path below.
                viewModel = new SearchPageViewModel(old =>
                {
                    if (!isFirst)
                    {
                        //로그인 돼 있는 상태
                        searchList = new List<UserRestaurant>(Common.user.PinList);
                        
                        // The view and the view model are handed the same searchList instance.
                        RestaurantCollectionView.ItemsSource = searchList;
                        viewModel.ResetData(searchList);

                        // The history view is bound only when history exists; otherwise its source
                        // is cleared.
                        if (Common.user.Histories.Count > 0)
                        {
                            SearchHistoryCollectionView.ItemsSource = Common.user.Histories;
                            SearchHistoryCollectionView.SetEmptyDataView("최근 검색 기록이 없습니다.\n\nDraviTix의 다양한 매장들을 검색해 보세요.", null, Color.FromHex("#6A6A6A"));
                            viewModel.ResetSearchState(Common.user.Histories);
                        }
                        else
                            SearchHistoryCollectionView.ItemsSource = null;

                        isFirst = true;
                    }
                    else
                    {
                        // A restaurant counts as the same pin when the ID part before the first
                        // underscore and the brand both match, e.g. IDs "A_1" and "A_2" of one
                        // brand.
                        Restaurant newRestaurant = Common.allRestaurants.Find(rt => rt.ID.Split('_')[0] == Common.user.PinList[old].ID.Split('_')[0] && rt.Brand == Common.user.PinList[old].Brand);
                        // The rebuilt entry keeps the memo of the old pin.
                        Common.user.PinList[old] = new UserRestaurant(newRestaurant, Common.user.PinList[old].Memo);

                        // Clearing the source and then binding a new collection makes the view
                        // rebind, instead of keeping the same pin list object.
                        RestaurantCollectionView.ItemsSource = null;
                        ObservableCollection<UserRestaurant> temp = new ObservableCollection<UserRestaurant>();
                        foreach (UserRestaurant r in Common.user.PinList)
                            temp.Add(r);
                        RestaurantCollectionView.ItemsSource = temp;
                    }
                    //피드뷰 관계없이 포지션 다시 지정
                    viewModel.SearchPosition = 0;
                    FeedCollection.IsVisible = false;
                    // The list shows only when pins exist, and the empty-state text depends on
                    // whether search text is present.
                    RestaurantCollectionView.IsVisible = Common.user.PinList.Count > 0;
                    RestaurantCollectionView.SetEmptyDataView(string.IsNullOrEmpty(SearchText.Text) ? "갈망 리스트가 비어 있습니다.\n\n원하는 매장을 갈망리스트에 추가해\n'빠르게'찾아 먹어보세요!" : "검색 결과가 없습니다.", null, Color.FromHex("#6A6A6A"));

                });

                // Without a signed-in user the search box is hidden and newRestaurantP2W is shown
                // instead.
                if (Common.user != null)
                {
                    newRestaurantP2W.SetIsVisible(false);
                    SearchBox.IsVisible = true;
                }
                else
                {
                    newRestaurantP2W.SetIsVisible(true);
                    SearchBox.IsVisible = false;
                }
            }
            catch(Exception e)
            {
                Analytics.TrackEvent("SearchPage_252", new Dictionary<string, string> { { "error", e.ToString() } });
            }
        }
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                if (Common.isMainRefresh)
                {
                    // The flag is cleared before reloading, so one request causes one reload.
                    Common.isMainRefresh = false;
                    InitRestaurants();
                }


                // Waits until restaurants have loaded, and builds the map only if none exists yet.
                if (Common.allRestaurants.Count > 0 && map == null)
                {
                    // For that one city only City "19" is kept; any other selection keeps six
                    // codes, including the empty string.
                    string[] filter19 = Common.CitySelectedItem == "울산광역시" ? new string[] { "19" } : new string[] { "", "01", "21", "14", "15", "19" };

                    List<Restaurant> rlist = new List<Restaurant>(Common.allRestaurants.FindAll(r => filter19.Contains(r.City)));


                    // The second argument true is passed here only; OnPlusButtonClicked builds its
                    // map without it.
                    map = new CustomMap(rlist, true)
                    {
                        IsShowingUser = true,
                        MapType = MapType.Street,
                        HasZoomEnabled = true,
                        HasScrollEnabled = true,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };

                    MapLayout.Children.Add(map);

                    StackLayout mapHeader = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Start,
                        WidthRequest = 200,
                        HeightRequest = 40,
                        Padding = new Thickness(5, 2.5),
                        Orientation = StackOrientation.Horizontal,
                        BackgroundColor = Color.FromHex("#151515"),
                    };
                    mapHeader.Children.Add(new Image { Source = "map.png", HeightRequest = 15, Scale = 1.5 });
                    mapHeader.Children.Add(new Label { Text = $"{Common.CitySelectedItem}", Style = (Style)Application.Current.Resources["label_header"] });
                    MapLayout.Children.Add(mapHeader);
                    // X and Y are proportional (centred, 2% from the top) while the 200 by 40 size
                    // stays absolute, as PositionProportional sets.
                    AbsoluteLayout.SetLayoutBounds(mapHeader, new Rectangle(0.5, 0.02, 200, 40));
                    AbsoluteLayout.SetLayoutFlags(mapHeader, AbsoluteLayoutFlags.PositionProportional);

                    StackLayout mapHeader2 = new StackLayout
                    {
                        Padding = new Thickness(0, 5),
                        WidthRequest = 70,
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.Start,
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Image
                            {
                                Source="close.png",
                                HeightRequest=15,
                                Scale=1.2
                            }
                        }
                    };
                     // Tapping the close icon only hides MapLayout; the map object stays for the
                     // next time it is shown.
                     mapHeader2.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command(() => MapLayout.IsVisible = false)
                        });
                    // The close button is placed inside the title header, so it moves with it.
                    mapHeader.Children.Add(mapHeader2);
                }
            }
            catch(Exception e)
            {
                Analytics.TrackEvent("SearchPage_344", new Dictionary<string, string> { { "error", e.ToString() } });
            }
        }
        protected override bool OnBackButtonPressed()
        {
            // An open map is hidden first, but returning false still lets the default back
            // handling run.
            if (MapLayout.IsVisible)
                MapLayout.IsVisible = false;

            return false;
        }
        async void OnSearchButtonPressed(object sender, EventArgs e)
        {
            try
            {
                (sender as CustomEntry).Unfocus();

                // History is saved only for non-empty text and only when isSubPlus() is false;
                // otherwise the method goes straight to ResetSearchState.
                if (!string.IsNullOrEmpty(SearchText.Text) && !Common.user.isSubPlus())
                {
                    // At 20 entries an alert shows and the method returns before ResetSearchState.
                    if (Common.user.Histories.Count >= 20)
                    {
                        await DisplayAlert("제한 횟수를 넘겼습니다.", "최근 검색 기록은 20개까지 허용됩니다.", "확인");
                        return;
                    }
                    else
                    {
                        // Only the last stored row is compared, so a repeated search is saved
                        // once: "pizza","pizza" stores one row, but "pizza","sushi","pizza" stores
                        // three.
                        var history = await Common.db.GetItemsAsync<SearchHistory>();
                        SearchHistory recentHistory = null;
                        if (history.Count > 0)
                            recentHistory = history[history.Count - 1];

                        //최근 검색기록과 다른 경우 데이터 추가
                        if (recentHistory == null || (recentHistory != null && SearchText.Text != recentHistory.Search))
                        {
                            SearchHistory sc = new SearchHistory(DateTime.Now, SearchText.Text);
                            // The database write comes first, then the in-memory list, so both
                            // keep the same order.
                            await Common.db.AddItemAsync(sc);
                            Common.user.Histories.Add(sc);
                        }

                    }

                }
                viewModel.ResetSearchState(Common.user.Histories);
            }
            catch(Exception ee)
            {
                Analytics.TrackEvent("SearchPage_380", new Dictionary<string, string> { { "error", ee.ToString() } });
            }
        }
        void OnMyLocationImageTapped(object sender, EventArgs e)
        {
            // The map panel is revealed only after a map has been built.
            if (map != null)
                MapLayout.IsVisible = true;
        }
        void OnMyLocationClicked(object sender, EventArgs e)
        {
            // Centres on the saved Latitude and Longitude preferences within a 20 km radius; both
            // default to 0.0 when never saved.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Xamarin.Forms.GoogleMaps.Position(Preferences.Get("Latitude", 0.0), Preferences.Get("Longitude", 0.0)), Distance.FromKilometers(20)));

        }
        async void OnPlusButtonClicked(object sender, EventArgs e)
        {
            // Same guard and city filter as OnAppearing; whichever runs first creates the map.
            if (Common.allRestaurants.Count > 0 && map == null)
            {
                string[] filter19 = Common.CitySelectedItem == "울산광역시" ? new string[] { "19" } : new string[] { "", "01", "21", "14", "15", "19" };

                map = new CustomMap(new List<Restaurant>(Common.allRestaurants.FindAll(r => filter19.Contains(r.City))))
                {
                    IsShowingUser = true,
                    MapType = MapType.Street,
                    HasZoomEnabled = true,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };
                map.UiSettings.ScrollGesturesEnabled = true;
                map.UiSettings.ZoomControlsEnabled = true;

                MapLayout.Children.Add(map);
            }
        }
        async void LightColor_Tapped(object sender, EventArgs e)
        {
            // Signed-out users cannot use the toggle.
            if (Common.user == null)
                return;

            CustomButton btn = (CustomButton)sender;
            // isWork stays true for one second after the tap and is cleared at the end.
            btn.isWork = true;

            // Tag holds the toggle state as a value bool.Parse can read; each tap flips it and
            // recolours the button.
            if (bool.Parse(btn.Tag.ToString()))
            {
                btn.Tag = false;
                btn.SetStatus(false, "#262626");
            }
            else
            {
                btn.Tag = true;
                btn.SetStatus(true, "#636363");
            }

            // Keeps pins that are in the list now shown (matched by ID) and have IsLightColor set;
            // e.g. three shown pins with one light pin leave just that one. When the toggle is off
            // or nothing matches, the full searchList comes back, not the current search results.
            List<UserRestaurant> restaurants;

            //라이트 버튼 변경에 따라 리스트 갯수가 바뀜 -> 따라서 널 검증 해줌
            
            if (RestaurantCollectionView.ItemsSource == null)
                restaurants = new List<UserRestaurant>();
            else
                restaurants = RestaurantCollectionView.ItemsSource.Cast<UserRestaurant>().ToList();

            //원본리스트에서 빠른 식사가 체크된 애들만 모아줌
            List<UserRestaurant> filterList = Common.user.PinList.FindAll(s => restaurants.Exists(p => p.ID == s.ID) && s.IsLightColor);
            
            //빠른식사가 없으면 그냥 원본 리스트 보여줌
            if (!(bool)btn.Tag || filterList.Count == 0)
                RestaurantCollectionView.ItemsSource = searchList;
            else
                RestaurantCollectionView.ItemsSource = filterList;

            await Task.Delay(1000);
            btn.isWork = false;
        }
        /// <summary>
        /// Signed-out users are offered sign-in, and accepting replaces the main page with a
        /// navigation view on MyPage; signed-in users get no action here.
        /// </summary>
        async void OnStarButtonP2W(object sender, EventArgs e)
        {
            if(Common.user == null)
            {
                bool result = await DisplayAlert("로그인 후 즐겨찾기 기능을 이용할 수 있습니다.", "로그인 하시겠습니까?", "예", "아니요");
                
                if (result)
                    Application.Current.MainPage = new CustomNavigationView(new MyPage(), true);

                return;
            }
        }
        void OnPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        private void RestaurantCollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {

        }
        void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                CustomEntry entry = (CustomEntry)sender;
                string hitText = entry.Text;
                // Spaces are removed before matching: categories and tags match when they appear
                // inside the text, while brand and main category must equal it exactly.
                string search = hitText.Replace(" ", "");

                isSearchView = !string.IsNullOrEmpty(hitText);
                int swipeCount = 0;
                // Once loaded, an empty box restores the full list and hides the bottom buttons
                // and the list.
                if (!isSearchView && isFirst)
                {
                    viewModel.ResetData(searchList);
                    BottomButtonsVisible(false);
                    return;
                }

                // Tries at most ViewModelsCount items from the current SearchPosition, wrapping at
                // both ends; with 5 items, position 4 and longer text, the next one tried is 0.
                int searchCnt = viewModel.ViewModelsCount;
                while (searchCnt > 0)
                {
                    Models.UserRestaurant rt = viewModel.SearchItems[viewModel.SearchPosition];

                    if (rt.ArrCategory.Any(s => search.Contains(s.Replace(" ", ""))) || rt.Tag.Any(s => search.Contains(s.Replace(" ", ""))) || hitText.Replace(" ", "") == rt.Brand.Replace(" ", "") || hitText.Replace(" ", "") == rt.MainCategory.Replace(" ", ""))
                    {
                        break;
                    }

                    else
                    {
                        if (lastText.Length < hitText.Length)
                            viewModel.SearchPosition = viewModel.SearchPosition < viewModel.ViewModelsCount - 1 ? viewModel.SearchPosition + 1 : 0;
                        else
                            viewModel.SearchPosition = viewModel.SearchPosition > 0 ? viewModel.SearchPosition - 1 : viewModel.ViewModelsCount - 1;

                        // swipeCount counts misses; if every item misses it equals
                        // ViewModelsCount, and the feed is hidden below.
                        searchCnt--;
                        swipeCount++;
                    }
                }
                // Saved for the next call's direction check.
                lastText = hitText;
                FeedCollection.Position = viewModel.SearchPosition;

                // An empty view model shows as a null source, so the empty-state view appears.
                RestaurantCollectionView.ItemsSource = viewModel.ViewModelsCount == 0 ? null : viewModel.SearchItems;
                // SearchMoreText shows only when the history empty-view call returns 0 and the box
                // is empty.
                SearchMoreText.IsVisible = SearchHistoryCollectionView.SetEmptyDataView("최근 검색 기록이 없습니다.\n\nDraviTix의 다양한 매장들을 검색해 보세요.", null, Color.FromHex("#6A6A6A")) == 0 && string.IsNullOrEmpty(hitText);
                RestaurantCollectionView.SetEmptyDataView(Common.user.PinList.Count == 0 ? "갈망 리스트가 비어 있습니다.\n\n원하는 매장을 갈망리스트에 추가해\n'빠르게'찾아 먹어보세요!" : "검색 결과가 없습니다.", null, Color.FromHex("#6A6A6A"));
                FeedCollection.IsVisible = swipeCount < viewModel.ViewModelsCount;
                
            }
            catch(Exception err)
            {
                Analytics.TrackEvent("SearchPage_551", new Dictionary<string, string> { { "error", err.ToString() } });
            }
        }
        async void SearchMoreTapped(object sender, EventArgs e)
        {
            FeedCollection.IsVisible = false;
            // The history popup opens only when there is history.
            if (Common.user.Histories.Count > 0)
            {
                PopupPage newPage = new SearchHistoryPopup();
                await PopupNavigation.Instance.PushAsync(newPage);
            }
        }
        void HistoryEdit_Tapped(object sender, EventArgs e)
        {
            HistoryDelVisible(true);
        }
        async void RestaurantTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;


            UserRestaurant restaurant = (UserRestaurant)e.Item;
            
            // Tapping a result while searching saves the text as OnSearchButtonPressed does, but
            // with no subscription check, and at 20 entries it still goes on.
            if (isSearchView)
            {
                if (Common.user.Histories.Count >= 20)
                {
                    await DisplayAlert("제한 횟수를 넘겼습니다.", "최근 검색 기록은 20개까지 허용됩니다.", "확인");

                }
                else
                {
                    var history = await Common.db.GetItemsAsync<SearchHistory>();
                    SearchHistory recentHistory = null;
                    if (history.Count > 0)
                        recentHistory = history[history.Count - 1];

                    //최근 검색기록과 다른 경우 데이터 추가
                    if (recentHistory == null || (recentHistory != null && SearchText.Text != recentHistory.Search))
                    {
                        SearchHistory sc = new SearchHistory(DateTime.Now, SearchText.Text);
                        await Common.db.AddItemAsync(sc);
                        Common.user.Histories.Add(sc);
                    }

                }
                viewModel.ResetSearchState(Common.user.Histories);
            }
            // The feed position is found in the pin list by brand, main category and area, not by
            // ID.
            FeedCollection.Position = Common.user.PinList.FindIndex(p => p.Brand == restaurant.Brand && p.MainCategory == restaurant.MainCategory && p.Area == restaurant.Area);
            FeedCollection.IsVisible = true;
        }
        /// <summary>
        /// One flag sets the quick-meal area, the star area and the restaurant list together.
        /// </summary>
        void BottomButtonsVisible(bool flag) => bottomLayout_Light.IsVisible = _bottomLayout_StarP2W.IsVisible = RestaurantCollectionView.IsVisible = flag;
        async void FeedCollection_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            if (e.CurrentItem == null)
                return;

            // Queries the Restaurants collection in Firestore by the ID part before the first
            // underscore.
            string rtDocPath = ((UserRestaurant)e.CurrentItem).ID.Split('_')[0];
            var rt = (await CrossCloudFirestore.Current.Instance.Collection("Restaurants").WhereEqualsTo("ID", rtDocPath).GetDocumentsAsync()).ToObjects<Restaurant>().ToList();

            // The bottom buttons show only if Firestore returned a match.
            BottomButtonsVisible(rt.Count > 0);

            // newRestaurantView is hidden when the signed-in user has already pinned the match.
            if (rt.Count > 0 && Common.user != null && Common.user.PinList.Exists(p => p.ID == rt[0].ID))
                newRestaurantView.SetIsVisible(false);
            else
                newRestaurantView.SetIsVisible(true);
        }
        void SearchEditClicked(object sender, EventArgs e)
        {
            HistoryDelVisible(false);
        }
        void SearchHistory_Tapped(object sender, ItemTappedEventArgs e)
        {
            FeedCollection.IsVisible = false;
            isSearchView = true;
            HistoryDelVisible(false);

            if (e.Item != null)
            {
                // Setting a different text raises SearchText_TextChanged, which runs the search
                // for this entry.
                SearchText.Text = ((SearchHistory)e.Item).Search;
                BottomButtonsVisible(RestaurantCollectionView.SetEmptyDataView("최근 검색 기록이 없습니다.\n\nDraviTix의 다양한 매장들을 검색해 보세요.", null, Color.FromHex("#6A6A6A")) == 0);
                SearchHistoryCollectionView.SetEmptyDataView("최근 검색 기록이 없습니다.\n\nDraviTix의 다양한 매장들을 검색해 보세요.", null, Color.FromHex("#6A6A6A"));
            }
        }
        void HistoryDel_Tapped(object sender, EventArgs e)
        {
            // The tapped StackLayout is bound to the history item to delete.
            SearchHistory del = (SearchHistory)((StackLayout)sender).BindingContext;

            // Removed from the database and from memory, then the view model's search state is
            // reset.
            Common.db.RemoveItemAsync(del);
            Common.user.Histories.Remove(del);
            viewModel.ResetSearchState(Common.user.Histories);
        }
        /// <summary>
        /// True enters delete mode; the complete and edit controls and the history list get the
        /// opposite, and stay hidden when there is no history.
        /// </summary>
        void HistoryDelVisible(bool mode)
        {
            recentHistoryDelete.IsVisible = mode;
            recentHistoryComplete.IsVisible = recentHistoryDelete_CollectionView_IsVisible(!mode);
            recentHistoryEdit.IsVisible = recentHistoryDelete_CollectionView_IsVisible(!mode);
        }
        /// <summary>
        /// Sets the history list's visibility and returns it in one expression.
        /// </summary>
        bool recentHistoryDelete_CollectionView_IsVisible(bool mode) => SearchHistoryCollectionView.IsVisible = Common.user.Histories.Count > 0 && mode;
        async void DelAll_Tapped(object sender, EventArgs e)
        {
            // Database rows go first, then the in-memory list is cleared and delete mode is
            // closed.
            await Common.db.RemoveItemsAsync(Common.user.Histories);
            Common.user.Histories.Clear();
            viewModel.ResetSearchState(Common.user.Histories);
            HistoryDelVisible(false);
        }
    }
}
