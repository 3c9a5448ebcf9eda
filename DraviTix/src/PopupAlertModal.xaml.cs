/*
 * Shows a modal popup with a title, some content and one or two buttons, and lets the caller await
 * which button was pressed as a bool. Show makes a new completion source, pushes the page and
 * returns that source's task. Each button handler sets the result and then pops the page. The back
 * button and background taps do not close the popup, so the wait ends only through a button.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupAlertModal : PopupPage
	{
        private TaskCompletionSource<bool> _tcs;
        /// <summary>
        /// When false, the right button yields true and the left yields false; when true, the
        /// mapping is reversed.
        /// </summary>
        private bool _isLeftBtnTrue;
        
        public string BtnLeftText
        {
            set { btnLeft.Text = value; }
        }

        public string BtnRightText
        {
            set { btnRight.Text = value; }
        }

        public Thickness ContentPadding
        {
            set { cvContent.Padding = value; }
        }

        public int ContentHeight
        {
            set { cvContent.HeightRequest = value; }
        }

        public PopupAlertModal (string title, object content, bool isTwoButton = true, bool isLeftBtnTrue = false)
		{
			InitializeComponent();

            lbTitle.Text = title;
            _isLeftBtnTrue = isLeftBtnTrue;

            if(!isTwoButton) { 
                // With one button, the right one takes column 0 and returns !_isLeftBtnTrue.
                gdButtonSet.Children.Remove(btnLeft);
                Grid.SetColumn(btnRight, 0);
            }

            if (content is View viewContent)
            {
                cvContent.Content = viewContent;
            }
            else
            {
                // Content that is not a View is shown as its ToString text in a centered label.
                cvContent.Content = new Label
                {
                    Text = content.ToString(),
                    Style = (Style)Application.Current.Resources["medium-black"],
                    FontSize = 16,
                    HorizontalTextAlignment = TextAlignment.Center
                };
            }

            CloseWhenBackgroundIsClicked = false;
        }

        public async Task<bool> Show()
        {
            // Each call makes a new source, so the popup can be shown again after an earlier
            // result.
            _tcs = new TaskCompletionSource<bool>();
            await PopupNavigation.Instance.PushAsync(this);
            return await _tcs.Task;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press.
            return true;
        }

        private async void ButtonLeft_Clicked(object sender, System.EventArgs e)
        {
            (sender as View).IsEnabled = false;
            // TrySetResult ignores later completions, so only the first click sets the result.
            _tcs?.TrySetResult(_isLeftBtnTrue);
            await PopupNavigation.Instance.PopAsync();
            (sender as View).IsEnabled = true;
        }

        private async void ButtonRight_Clicked(object sender, System.EventArgs e)
        {
            (sender as View).IsEnabled = false;
            _tcs?.TrySetResult(!_isLeftBtnTrue);
            await PopupNavigation.Instance.PopAsync();
            (sender as View).IsEnabled = true;
        }
    }
}
