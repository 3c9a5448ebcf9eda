/*
 * Shows a popup text entry whose result callers await. Show creates a fresh completion source,
 * pushes the page, focuses the entry and waits; the confirm handlers complete it with the entry
 * text, while the back key, a background tap and the back button complete it with null to mean
 * cancel.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SlideEntryView : Rg.Plugins.Popup.Pages.PopupPage
	{
        /// <summary>
        /// Null until Show runs, hence the null-conditional calls; TrySetResult keeps only the
        /// first result per Show.
        /// </summary>
        private TaskCompletionSource<string> _tcs;
        public SlideEntryView()
		{
			InitializeComponent();
		}
        public async Task<string> Show()
        {
            // Made fresh each call so a reused page never hands back a previous result.
            _tcs = new TaskCompletionSource<string>();
            // ポップアップ側にプッシュする
            await PopupNavigation.Instance.PushAsync(this);
            etText.Focus();
            // いったんメソッドが終了するので、その後も呼び出し側のawait処理を維持する
            return await _tcs.Task;
        }
        // バックキーを押した際に呼ばれるメソッド
        protected override bool OnBackButtonPressed()
        {
            // ダイアログの場合は、キーやボタンによって「Cancel」の状態で終了させたい場合がある。
            // このような場合、TrySetResultにNullを渡せば「Cancel」の挙動にすることができる
            _tcs?.TrySetResult(null);
            return base.OnBackButtonPressed();
        }
        // Android端末のバックキー以外でも、外側をタップしたときにキャンセルが実行されるようにする
        protected override bool OnBackgroundClicked()
        {
            _tcs?.TrySetResult(null);
            return base.OnBackgroundClicked();
        }
        void BackButton_Clicked(object sender, EventArgs e)
        {
            _tcs?.TrySetResult(null);
            PopupNavigation.Instance.RemovePageAsync(this);
        }

        void Entry_Completed(object sender, EventArgs e)
        {
            _tcs?.TrySetResult(etText.Text);
            // Removal is not awaited; the result is already set, so the caller does not depend on
            // the close finishing.
            PopupNavigation.Instance.RemovePageAsync(this);
        }
        void Button_Clicked(object sender, EventArgs e)
        {
            _tcs?.TrySetResult(etText.Text);
            PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
