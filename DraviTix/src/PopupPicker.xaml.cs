/*
 * Shows a list of picker entries in a popup and lets a caller await the chosen entry's NValue.
 * Show pushes the page and returns a task backed by a TaskCompletionSource. Picking an item
 * completes that task with the item's NValue. The back button, a background click and the button
 * handler complete it with -1 instead. TrySetResult keeps only the first outcome, so later closes
 * cannot change the result.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupPicker : Rg.Plugins.Popup.Pages.PopupPage
    {
        TaskCompletionSource<int> _tcs;
        bool isRunning = false;
        public PopupPicker(string title, List<Model.PopupPickerData> list, int defaultIndex = 0)
        {
            InitializeComponent();

            lbTitle.Text = title;

            var rows = list.Count;
            if (rows > 8)
                rows = 8;
            else if (rows < 3)
                rows = 3;
            // Rows are clamped to the range 3 to 8: for example, 12 items give 8 rows and 1 item
            // gives 3. Each row is 50 units scaled by App.SizeRatio.
            clvItemList.HeightRequest = rows * (50 * App.SizeRatio);
            clvItemList.ItemsSource = list;

        }
        public async Task<int> Show()
        {
            // Each Show call creates a fresh source. Close events raised before Show do nothing,
            // because every use of _tcs is null-conditional.
            _tcs = new TaskCompletionSource<int>();
            await PopupNavigation.Instance.PushAsync(this);

            // Wait for result
            return await _tcs.Task;
        }
        protected override bool OnBackButtonPressed()
        {
            this._tcs?.TrySetResult(-1);
            return base.OnBackButtonPressed();
        }
        protected override bool OnBackgroundClicked()
        {
            this._tcs?.TrySetResult(-1);
            return base.OnBackgroundClicked();
        }

        private async void ItemList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing SelectedItem raises this event again with a null selection, and this check
            // returns early on it. Clearing it also lets the same item be picked again.
            if ((sender as CollectionView).SelectedItem == null)
                return;

            (sender as CollectionView).SelectedItem = null;

            // isRunning stops a second selection from popping the page again while PopAsync is
            // still running.
            if (isRunning) return;
            isRunning = true;

            _tcs?.TrySetResult((e.CurrentSelection[0] as Model.PopupPickerData).NValue);

            // 창 종료

            await PopupNavigation.Instance.PopAsync(true);
            isRunning = false;
        }

        /// <summary>
        /// The sender is disabled until PopAsync finishes, which blocks repeated taps.
        /// </summary>
        async void Button_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            _tcs?.TrySetResult(-1);

            await PopupNavigation.Instance.PopAsync(true);
            (sender as View).IsEnabled = true;
        }
    }
}
