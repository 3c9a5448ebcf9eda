/*
 * Shows a popup that lets the user pick one card from the view model's card list, or register a
 * new one, and returns the choice through an awaited task. Show creates a fresh
 * TaskCompletionSource, pushes the popup and waits on it. A selection, a new registration, the
 * back button or a background tap completes it. Dismissal yields null. The handlers only deliver a
 * result after Show has run.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using Xamarin.Forms;

namespace DraviTix
{
    public partial class PopupCardSelect
    {
        private TaskCompletionSource<CardData> _tcs;

        private bool isRunning;

        public PopupCardSelect()
        {
            InitializeComponent();

            var ls = AppShell.Instance.VM.MyCardList;
            // The list shows at most five rows. For example, seven cards give 5*60 + 4*11 = 344,
            // scaled by SizeRatio.
            int maxHeight = ls.Count > 5 ? 5 : ls.Count;
            clvCardList.HeightRequest = maxHeight * (60d * App.SizeRatio) + (maxHeight - 1) * (11d * App.SizeRatio);
            clvCardList.ItemsSource = ls;
        }

        public async Task<CardData> Show()
        {
            _tcs = new TaskCompletionSource<CardData>();

            await PopupNavigation.Instance.PushAsync(this);

            return await _tcs.Task;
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

        async void CardList_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            // Clearing SelectedItem raises this event again with null, and this check ends that
            // second pass.
            if ((sender as CollectionView).SelectedItem == null)
                return;

            (sender as CollectionView).SelectedItem = null;

            // Blocks a second selection while the pop animation is still awaited.
            if (isRunning)
                return;

            isRunning = true;
            _tcs?.TrySetResult(e.CurrentSelection[0] as CardData);
            await PopupNavigation.Instance.PopAsync(true);
            isRunning = false;
        }

        async void AddCard_Tapped(Object sender, EventArgs e)
        {
            // The card count is capped at ten, and a toast explains this instead of opening
            // registration.
            if (AppShell.Instance.VM.MyCardList.Count >= 10)
            {
                Common.Toast("최대 10개까지 등록이 가능합니다.", EToastDuration.SHORT);
                return;
            }

            (sender as View).IsEnabled = false;

            var popup = new PopupCardRegist(true);
            var result = await popup.Show();
            // The picker stays open when registration returns no new card.
            if(result.NewCard != null)
            {
                _tcs?.TrySetResult(result.NewCard);
                await PopupNavigation.Instance.RemovePageAsync(this);
            }

            (sender as View).IsEnabled = true;
        }
    }
}
