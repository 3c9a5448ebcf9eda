/*
 * Shows the signed-in member's saved payment cards from the shared shell view model, with the
 * default card listed first, and lets the user set a default card, delete a card, reload the list
 * or register a new card. Every change goes through AppShell.Instance.VM, and the list's
 * ItemsSource is then rebuilt as a fresh sorted copy. When an order-registration page instance
 * exists, its selected card and pay type are updated to match. A card cannot be deleted while one
 * of today's orders still uses it.
 */
using ClosedXML.Excel;
using DraviTix.ETC;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayManager : ContentPage
    {
        /// <summary>
        /// Blocks a second slide menu from opening while one is shown; it is cleared only once Show
        /// returns.
        /// </summary>
        bool isRunning = false;

        public PayManager()
        {
            InitializeComponent();

            // There are three empty states: not a member, card loading failed (a null list, with
            // the reload label shown instead of the register label), or no cards registered.
            if (!App.IsMember)
            {
                clvCardList.EmptyView = "로그인이 필요한 서비스 입니다.";
            }
            else
            {
                if (AppShell.Instance.VM.MyCardList == null)
                {
                    clvCardList.EmptyView = "카드정보 불러오기가 실패하였습니다.";
                    lbRegist.IsVisible = false;
                    lbReload.IsVisible = true;
                }
                else
                {
                    clvCardList.EmptyView = "등록된 카드가 없습니다.";
                    // Sorting on the boolean IsDefault in descending order puts the default card
                    // (true) first. The result is a sorted copy, so every later change to
                    // MyCardList must reassign ItemsSource before the list shows it.
                    clvCardList.ItemsSource = AppShell.Instance.VM.MyCardList.OrderByDescending(x => x.IsDefault).ToList();
                }
            }
        }

        async void CardList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection lets the same card be tapped again. Clearing it also raises
            // this event a second time, and that call returns here because SelectedItem is null.
            if ((sender as CollectionView).SelectedItem == null) return;
            (sender as CollectionView).SelectedItem = null;

            if (isRunning) return;
            isRunning = true;

            // The card is read from the event args because SelectedItem has already been cleared.
            var selectedCard = e.CurrentSelection[0] as CardData;

            SlideCardMenuView slideMenu = new SlideCardMenuView(selectedCard);
            slideMenu.OnDefaultSelected += (s, args) =>
            {
                AppShell.Instance.VM.SetDefaultCard(selectedCard);
                clvCardList.ItemsSource = AppShell.Instance.VM.MyCardList.OrderByDescending(x => x.IsDefault).ToList();
            };
            slideMenu.OnDeleteSelected += async (s, args) =>
            {
                var answer = await DisplayAlert("", "선택하신 카드를 삭제하시겠습니까?", "예", "아니요");
                if (answer)
                {
                    indicator.IsVisible = true;
                    // A null result can mean either that the request failed or that there is
                    // nothing to return. The error code checked below tells these apart.
                    var orderList = await App.RestService.GetCustOrderToday(Preferences.Get("cust_code", null));
                    if (orderList != null)
                    {
                        // An order blocks deletion when its status is not "30", it is paid by
                        // card, and its memo contains this card's key. For example, an order with
                        // status "10", paid by card, whose memo holds the key stops the deletion.
                        if (orderList.Any(o => o.상태 != "30" &&
                                                    o.요금구분 == "카드" && o.오더메모.Contains(selectedCard.CardKey)))
                        {
                            await DisplayAlert("", "삭제하실 카드와 연관된 오더가 있습니다. 오더 완료후에 삭제바랍니다.", "확인");
                            indicator.IsVisible = false;
                            return;
                        }
                    }
                    else
                    {
                        // Only a network error stops the deletion. Any other null result goes on
                        // to delete the card.
                        if (App.RestService.eResultCode == EResultCode.NETWORK_ERROR)
                        {
                            Common.Toast("통신오류로 인해 상태를 확인할 수 없습니다. 잠시후에 다시 확인바랍니다.", EToastDuration.SHORT);
                            indicator.IsVisible = false;
                            return;
                        }
                    }

                    var result = await App.RestService.DeleteCardInfo(selectedCard.CardKey);
                    if (!result)
                    {
                        Common.Toast("오류로 인해 카드삭제를 실패하였습니다.\n" + App.RestService.sErrorMsg, EToastDuration.SHORT);
                        indicator.IsVisible = false;
                        return;
                    }

                    // The local list changes only after the server delete has succeeded.
                    AppShell.Instance.VM.MyCardList.Remove(selectedCard);
                    if (selectedCard.IsDefault)
                        AppShell.Instance.VM.SetDefaultCard(null);

                    clvCardList.ItemsSource = AppShell.Instance.VM.MyCardList.OrderByDescending(x => x.IsDefault).ToList();
                    indicator.IsVisible = false;

                    if (OrderRegist.GetRealInstance != null)
                    {
                        var vm = OrderRegist.GetRealInstance.VM;
                        // Only matters if the order page currently has the deleted card selected.
                        if (vm.CardDetail?.CardKey == selectedCard.CardKey)
                        {
                            // With no cards left, the order falls back to the Pre pay type.
                            // Otherwise it takes the default card, and a Card pay type is assigned
                            // again as a new value.
                            if (AppShell.Instance.VM.MyCardList.Count == 0)
                            {
                                vm.CardDetail = null;
                                vm.PayType = Model.PayType.GetPayType(EPayType.Pre);
                            }
                            else
                            {
                                vm.CardDetail = AppShell.Instance.VM.GetDefaultCard();
                                if (vm.PayType.ID == EPayType.Card)
                                    vm.PayType = Model.PayType.GetPayType(EPayType.Card);
                            }
                        }
                    }

                }
            };
            await slideMenu.Show();
            isRunning = false;
        }

        async void ReloadButton_Clicked(object sender, EventArgs e)
        {
            indicator.IsVisible = true;
            // If loading still yields null, the reload label stays visible and the register label
            // stays hidden.
            await AppShell.Instance.VM.LoadCardList();
            if (AppShell.Instance.VM.MyCardList != null)
            {
                clvCardList.ItemsSource = AppShell.Instance.VM.MyCardList.OrderByDescending(x => x.IsDefault).ToList();
                lbReload.IsVisible = false;
                lbRegist.IsVisible = true;
            }
            indicator.IsVisible = false;
        }
        async void RegistButton_Clicked(object sender, EventArgs e)
        {
            if (!App.IsMember)
            {
                Common.Toast("로그인이 필요합니다.", EToastDuration.SHORT);
                return;
            }

            // Registration stops at 10 cards.
            if (AppShell.Instance.VM.MyCardList.Count >= 10)
            {
                Common.Toast("최대 10개까지 등록이 가능합니다.", EToastDuration.SHORT);
                return;
            }

            (sender as Xamarin.Forms.View).IsEnabled = false;

            // The argument passed to the popup is whether the member already has at least one
            // card.
            var cardMoulder = new PopupCardRegist(AppShell.Instance.VM.MyCardList.Count > 0);
            var response = await cardMoulder.Show();
            if (response.NewCard != null || response.IsRecovery)
            {
                clvCardList.ItemsSource = AppShell.Instance.VM.MyCardList.OrderByDescending(x => x.IsDefault).ToList();
                if (OrderRegist.GetRealInstance != null)
                {
                    // A recovery without a new card selects the shell's default card for the
                    // order. A newly registered card is selected directly.
                    if (response.NewCard == null)
                    {
                        OrderRegist.GetRealInstance.VM.CardDetail = AppShell.Instance.VM.GetDefaultCard();
                    }
                    else
                    {
                        OrderRegist.GetRealInstance.VM.CardDetail = response.NewCard;
                    }

                    OrderRegist.GetRealInstance.VM.PayType = Model.PayType.GetPayType(EPayType.Card);
                }
            }

            (sender as Xamarin.Forms.View).IsEnabled = true;
        }
    }
}
