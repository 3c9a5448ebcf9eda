/*
 * Builds the inquire page from its compiled XAML, then gives its list three empty-string items.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InquirePage : ContentPage
    {
        public InquirePage()
        {
            // This must run first, because it creates cvInquireList, which the next line sets.
            InitializeComponent();

            cvInquireList.ItemsSource = new string[] { "", "", "" };
        }

        void TopView_OnTopRightButtonClicked(object sender, EventArgs e)
        {

        }
    }
}
