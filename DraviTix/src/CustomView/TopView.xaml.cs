/*
 * Header bar with a title label and back, left and right image buttons that pass their clicks to
 * the hosting page as events; the back button pops the navigation stack when nothing handles it.
 */
using DraviTix.MarkupExtension;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix.CustomView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopView : ContentView
    {
        public event EventHandler OnTopBackButtonClicked = null;
        public event EventHandler OnTopLeftButtonClicked = null;
        public event EventHandler OnTopRightButtonClicked = null;
        public TopView()
        {
            InitializeComponent();
        }
        public string Title { set => lbTitle.Text = value; }
        /// <summary>
        /// Write-only; assigning an image also makes the button visible.
        /// </summary>
        public ImageSource SourceLeft { set { btLeft.Source = value; btLeft.IsVisible = true; } }
        public ImageSource SourceRight { set { btRight.Source = value; btRight.IsVisible = true; } }
        private void BackButton_Clicked(object sender, EventArgs e)
        {
            // With no subscriber the current page is popped by default; once any handler is
            // attached, popping is left to that handler.
            if (OnTopBackButtonClicked == null)
            {
                Navigation.PopAsync();
                return;
            }
            OnTopBackButtonClicked?.Invoke(this, null);
        }
        private void LeftButton_Clicked(object sender, EventArgs e)
        {
            OnTopLeftButtonClicked?.Invoke(this, null);
        }
        private void RightButton_Clicked(object sender, EventArgs e)
        {
            OnTopRightButtonClicked?.Invoke(this, null);
        }
    }
}
