/*
 * Shows a list of customer records and lets the user pick one. Selecting an item stores it and
 * enables the use button. The button broadcasts the choice through MessagingCenter, as
 * "UserChanged" in change mode or "UserSelected" otherwise, then pops back to the root page. A
 * separate tap opens the new-customer page with the shell's phone number.
 */
using System.Linq;
using DraviTix.Util.JsonModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    /// <summary>
    /// 고객정보 확인 form
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExistCustomer : ContentPage
    {
        /// <summary>
        /// Set once in the constructor; picks which message the use button sends.
        /// </summary>
        private bool m_IsChangeMode;
        private bool isRunning = false;
        private CustTelData selectedCustItem;

        public ExistCustomer(System.Collections.Generic.IEnumerable<CustTelData> list, bool isChangeMode = false)
        {
            InitializeComponent();

            cvCustList.ItemsSource = list;
            m_IsChangeMode = isChangeMode;

            this.lbTitle.Text = $"{list.Count()}건의 고객정보가 있습니다. 사용하실 항목을 선택해주세요.";
            if (isChangeMode)
            {
                this.btUseItem.Text = "전환하기";
                this.slBottom.IsVisible = false;
            }
        }

        private void CustList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first entry of the current selection is kept.
            this.selectedCustItem = e.CurrentSelection[0] as CustTelData;
            this.btUseItem.IsEnabled = true;
        }

        private async void UseButton_Clicked(object sender, System.EventArgs e)
        {
            //중복실행방지
            if (this.isRunning)
                return;
            // Blocks repeat taps until PopToRootAsync finishes.
            this.isRunning = true;

            if (this.m_IsChangeMode)
                // 단말기 변경일 때
                MessagingCenter.Send(this, "UserChanged", this.selectedCustItem);
            else
                // 등록할 때
                MessagingCenter.Send(this, "UserSelected", this.selectedCustItem);
            await Navigation.PopToRootAsync();

            this.isRunning = false;
        }

        private async void NewCustomer_Tapped(object sender, System.EventArgs e)
        {
            (sender as View).IsEnabled = false;

            // The tapped view stays disabled during the push so a second tap cannot open another
            // page.
            await Navigation.PushAsync(new NewCustomer(AppShell.Instance.VM.TelNumber));

            (sender as View).IsEnabled = true;
        }
    }
}
