using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Services;

using DraviTix.Util;
using DraviTix.Util.JsonModel;
using DraviTix.Model;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlidePayTypeView : PopupPage
    {
        CardData _curCardDetail = null;
        StackLayout payStack;
        PayType _curPayType;

        ViewModel.OrderViewModel VM { get; set; }

        /// <summary>
        /// Shows exactly one of the card row and the add-card row, depending on whether a card is
        /// set.
        /// </summary>
        CardData CurCardDetail
        {
            get { return _curCardDetail; }
            set
            {
                _curCardDetail = value;
                if (value == null)
                {
                    lbCardInfo.Text = string.Empty;
                    slCard.IsVisible = false;
                    slAddCard.IsVisible = true;
                }
                else
                {
                    // Until the card list is loaded, no card details are shown, only a generic
                    // default-card label.
                    if (AppShell.Instance.VM.MyCardList == null)
                    {
                        lbCardInfo.Text = "기본카드로 결제";
                    }
                    else if (!string.IsNullOrWhiteSpace(value.CardAlias))
                    {
                        lbCardInfo.Text = $"{value.CardCompany} ({value.CardAlias})";
                    }
                    else
                    {
                        lbCardInfo.Text = $"{value.CardCompany} ({value.CardEndNumber})";
                    }
                    slCard.IsVisible = true;
                    slAddCard.IsVisible = false;
                }
            }
        }

        PayType CurPayType 
        { 
            get => _curPayType;
            set
            {
                _curPayType = value;
                ChangePayUI(value);
            }
        }

        public SlidePayTypeView(ViewModel.OrderViewModel vm)
		{
			InitializeComponent();

			var lstPay = PayType.GetPayList(true);
			var PT = lstPay.Find(x => x.ID == EPayType.Trans);
			if (PT != null)
            {
                // Transfer goes to the call centre when the account's own pay type is Trans or the
                // car type isn't Auto. Otherwise it goes to the driver.
                if (AppShell.Instance.VM.PayType == EPayType.Trans || vm.CarType.ID != ECarType.Auto)
                {
                    PT.Display = "콜센터로 계좌이체";
                }
                else
                {
                    PT.Display = "기사님에게 계좌이체";
                }
            }

            BindableLayout.SetItemsSource(slPayItem, lstPay);

            VM = vm;
            CurPayType = vm.PayType;
            CurCardDetail = vm.CardDetail;

            // Greys the label in the fifth row of the bound list, using the same member and
            // balance checks as the mileage branch of PayItem_Tapped. If that row or label can't
            // be reached, the exception is swallowed.
            if (!App.IsMember || AppShell.Instance.VM.Mileage < 10000 || AppShell.Instance.VM.Mileage < VM.TotalFee)
            {
                try
                {
                    (((slPayItem.Children[4] as StackLayout).Children[0]) as Label).TextColor = (Color)Application.Current.Resources["colorPlaceholderLight"];
                }
                catch (Exception) { }
            }
        }

        public async System.Threading.Tasks.Task Show()
        {
            await PopupNavigation.Instance.PushAsync(this, true);
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        /// <summary>
        /// Disabled while popping so repeated taps can't start another PopAsync.
        /// </summary>
        async void BackButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            await PopupNavigation.Instance.PopAsync(true);
            (sender as View).IsEnabled = true;
        }

        void ChkSaveDefault_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            //기본결제수단으로 저장
            if (e.Value)
            {
                if (CurPayType.ID == EPayType.Mileage)
                {
                    // Unchecking raises CheckedChanged again with false, which falls outside the
                    // if, so no second toast is shown.
                    chkSaveDefault.IsChecked = false;
                    Common.Toast("마일리지 결제는 저장이 불가합니다.", EToastDuration.SHORT);
                }
                else
                {
                    Common.Toast("선택하신 결제방법을 기본값으로 저장합니다.", EToastDuration.SHORT);
                }
            }
        }

        void CreditCard_Tapped(object sender, EventArgs e)
        {
            CurPayType = PayType.GetPayType(EPayType.Card);
        }

        void PayItem_Tapped(object sender, EventArgs e)
        {
            PayType tmp = (((StackLayout)sender).BindingContext as PayType);
            if (tmp.ID == EPayType.Trans)
            {
                if (AppShell.Instance.VM.NoUsage.HasFlag(ENoUsage.NoTrans))
                {
                    Common.Toast("죄송합니다. 계좌이체 거래가 불가합니다.", EToastDuration.SHORT);
                    return;
                }
            } 
            else if (tmp.ID == EPayType.Credit) 
            {
                if (AppShell.Instance.VM.PayType != EPayType.Credit)
                {
                    Common.Toast("월정기 신용거래 문의 바랍니다.", EToastDuration.SHORT);
                    return;
                }
                // Credit is blocked by the same NoTrans flag as bank transfer.
                if (AppShell.Instance.VM.NoUsage.HasFlag(ENoUsage.NoTrans))
                {
                    Common.Toast("죄송합니다. 신용거래가 불가합니다.", EToastDuration.SHORT);
                    return;
                }
            }
            else if (tmp.ID == EPayType.Mileage)
            {
                if (!App.IsMember)
                {
                    Common.Toast("마일리지는 로그인후 사용이 가능합니다.", EToastDuration.SHORT);
                    return;
                }
                if (AppShell.Instance.VM.EtcCode.MileagePreCode == '9')
                {
                    Common.Toast("특정사유로 인해 마일리지 결제가 불가합니다.", EToastDuration.SHORT);
                    return;
                }
                if (AppShell.Instance.VM.Mileage < 10000)
                {
                    Common.Toast($"마일리지는 {10000:n0}원 이상 보유시 사용이 가능합니다.", EToastDuration.SHORT);
                    return;
                }
                if (AppShell.Instance.VM.Mileage < VM.TotalFee)
                {
                    Common.Toast($"마일리지는 요금인 {VM.TotalFee:n0}원 이상 보유시 사용이 가능합니다.", EToastDuration.SHORT);
                    return;
                }
            }
            CurPayType = tmp;
        }

        async void AddCard_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            
            PopupCardRegist popSPR = new PopupCardRegist(false);
            var CheckRegist = await popSPR.Show();
            // Any other result without a new card leaves the current selection unchanged.
            if (CheckRegist.NewCard == null)
            {
                // The registration popup can return no new card but still flag recovery. The
                // default card is then reloaded and applied.
                if (CheckRegist.IsRecovery)
                {
                    CurCardDetail = AppShell.Instance.VM.GetDefaultCard();
                    CurPayType = PayType.GetPayType(EPayType.Card);
                    VM.CardDetail = CurCardDetail;
                }
            }
            else
            {
                CurCardDetail = CheckRegist.NewCard;
                CurPayType = PayType.GetPayType(EPayType.Card);
                VM.CardDetail = CheckRegist.NewCard;
            }

            (sender as View).IsEnabled = true;
        }

        async void ChangeCard_Tapped(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            if (!App.IsMember)
            {
                PopupCardRegist popCR = new PopupCardRegist(false);
                var CheckRegist = await popCR.Show();
                if (CheckRegist.NewCard != null)
                {
                    CurCardDetail = CheckRegist.NewCard;
                    CurPayType = PayType.GetPayType(EPayType.Card);
                    VM.CardDetail = CheckRegist.NewCard;
                }
            }
            else
            {
                // Loads the card list on demand. If it is still null after loading, the method
                // stops before opening the selector and re-enables the sender.
                if (AppShell.Instance.VM.MyCardList == null)
                {
                    PopupIndicator indicator = new PopupIndicator();
                    indicator.Show();
                    await AppShell.Instance.VM.LoadCardList();
                    indicator.Close();
                    if (AppShell.Instance.VM.MyCardList == null)
                    {
                        (sender as View).IsEnabled = true;
                        return;
                    }
                }
                PopupCardSelect popCS = new PopupCardSelect();
                var ret = await popCS.Show();
                if (ret != null)
                {
                    CurCardDetail = ret;
                    CurPayType = PayType.GetPayType(EPayType.Card);
                }
            }
            (sender as View).IsEnabled = true;
        }

        async void ApplyButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            if (CurPayType.ID == EPayType.Card)
            {
                // The card choice reaches the order only here. A card picked through
                // PopupCardSelect is held in CurCardDetail until Apply.
                VM.CardDetail = CurCardDetail;
            }
            else if (CurPayType.ID == EPayType.Mileage)
            {
                // Mileage pays only the running fee, so the other fee parts are cleared. With
                // RunFee 15000, TotalFee becomes 15000.
                VM.BasicFee = 0;
                VM.PlusFee = 0;
                VM.MinusFee = 0;
                VM.ConnFee = 0;
                VM.TotalFee = VM.RunFee;
            }

            // Restores a BasicFee that was zeroed, for example by an earlier mileage apply. Only
            // RunFee is copied back; plus, minus and connection fees stay at 0.
            if (CurPayType.ID != EPayType.Mileage && VM.BasicFee == 0)
            {
                VM.BasicFee = VM.RunFee;
            }
            VM.PayType = CurPayType;
            if (chkSaveDefault.IsChecked)
            {
                // Stores the enum as its integer text. The mileage branch of the checkbox handler
                // keeps mileage from being saved, as long as it is selected when the box is
                // ticked.
                Preferences.Set("pay_type", $"{(int)CurPayType.ID}");
            }

            await PopupNavigation.Instance.PopAsync(true);
            (sender as View).IsEnabled = true;
        }

        void ChangePayUI(PayType selectedPay)
        {
            // A null payStack afterwards means the card row is the highlighted one. The else
            // branch relies on this.
            if (selectedPay.ID == EPayType.Card)
            {
                //이전 결제방법 UI 초기화
                if (payStack != null)
                {
                    (payStack.FindByName("lbPayName") as Label).TextColor = (Color)Application.Current.Resources["colorPlaceholder"];
                    (payStack.FindByName("imgCheck") as Image).IsVisible = false;
                    payStack = null;
                }

                lbCardInfo.TextColor = Color.Black;
                lbChangeCard.TextColor = Color.Black;
            }
            else
            {
                // payStack is null either on first use or when the previous choice was a card, so
                // only the card row needs greying.
                if (payStack == null)
                {
                    //카드결제에서 바로 변경
                    lbCardInfo.TextColor = (Color)Application.Current.Resources["colorPlaceholder"];
                    lbChangeCard.TextColor = (Color)Application.Current.Resources["colorPlaceholder"];
                }
                else
                {
                    //이전 결제방법 초기화
                    (payStack.FindByName("lbPayName") as Label).TextColor = (Color)Application.Current.Resources["colorPlaceholder"];
                    (payStack.FindByName("imgCheck") as Image).IsVisible = false;
                }
                //선택된 결제방법으로 UI 변경
                payStack = slPayItem.Children[PayType.GetPayList(true).IndexOf(x => x.Equals(selectedPay))] as StackLayout;
                (payStack.FindByName("lbPayName") as Label).TextColor = Color.Black;
                (payStack.FindByName("imgCheck") as Image).IsVisible = true;
            }

        }
	}
}
