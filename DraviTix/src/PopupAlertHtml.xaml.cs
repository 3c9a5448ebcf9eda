using Rg.Plugins.Popup.Pages;
using System.IO;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Reflection;
using Rg.Plugins.Popup.Services;

namespace DraviTix
{
    public partial class PopupAlertHtml : PopupPage
    {
        /// <summary>
        /// Created anew by each Show call, so the close handlers skip completing it when Show was
        /// never called.
        /// </summary>
        TaskCompletionSource<bool> _tcs;

        public PopupAlertHtml(string fileName, bool isTwoButton = false, string buttonName = "실행")
        {
            InitializeComponent();

            webView.Navigating += async (s, e) =>
            {
                if (e.Url.StartsWith("height://"))
                {
                    e.Cancel = true;

                    int height;
                    if (int.TryParse(await webView.EvaluateJavaScriptAsync("document.body.scrollHeight;"), out height))
                    {
                        webView.HeightRequest = height;
                    }
                }
            };

            HtmlWebViewSource htmlSource = new HtmlWebViewSource();
            var assembly = Assembly.GetExecutingAssembly();
            // A fileName of "notice" loads the embedded resource "DraviTix.Resources.notice.html".
            var resourcePath = $"DraviTix.Resources." + fileName + ".html";
            // If no resource has this name, the stream is null and the StreamReader constructor
            // throws.
            using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(resourcePath)))
            {
                htmlSource.Html = reader.ReadToEnd();
            }
            webView.Source = htmlSource;


            // The right button gets buttonName and is made visible only when isTwoButton is true.
            if(isTwoButton == true)
            {
                btnRight.Text = buttonName;
                btnRight.IsVisible = true;
            }
        }

        public async Task<bool> Show()
        {
            _tcs = new TaskCompletionSource<bool>();

            await PopupNavigation.Instance.PushAsync(this);

            return await _tcs.Task;
        }

        protected override bool OnBackButtonPressed()
        {
            // TrySetResult is used so that a later second close does not throw. The first result
            // stays.
            _tcs?.TrySetResult(false);
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            _tcs?.TrySetResult(false);
            return base.OnBackgroundClicked();
        }


        private async void CloseButton_Clicked(object sender, System.EventArgs e)
        {
            (sender as View).IsEnabled = false;
            _tcs?.TrySetResult(false);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            (sender as View).IsEnabled = true;
        }

        private async void ButtonLeft_Clicked(object sender, System.EventArgs e)
        {
            (sender as View).IsEnabled = false;
            _tcs?.TrySetResult(false);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            (sender as View).IsEnabled = true;
        }

        private async void ButtonRight_Clicked(object sender, System.EventArgs e)
        {
            (sender as View).IsEnabled = false;
            // This is the only path that yields true. The result is set before the pop, so the
            // caller's Show resumes with it.
            _tcs?.TrySetResult(true);

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            (sender as View).IsEnabled = true;
        }
    }
}
