/*
 * Shows a popup form for editing either the sender or the receiver details of an OrderViewModel.
 * The constructor copies the chosen side's name, department, person-in-charge, phone and address
 * extension into the entries. Show pushes the page onto the popup stack. The contact picker can
 * fill the name and phone. Apply writes the entries back to the same side of the view model and
 * pops the page, while Back pops it without saving.
 */
using System;
using Rg.Plugins.Popup.Pages;
using DraviTix.Util;
using Xamarin.Forms;

namespace DraviTix
{
    public partial class SlideInfoView : PopupPage
    {
        /// <summary>
        /// Blocks ApplyButton_Clicked from running again until its pop has finished.
        /// </summary>
        bool isRunning;
        private ViewModel.OrderViewModel VM { get; set; }
        private bool IsStart { get; set; }

        /// <summary>
        /// isStart picks the Start* or Dest* fields of the view model. ApplyButton_Clicked makes
        /// the same choice again, so the two branches here and there must stay in step.
        /// </summary>
        public SlideInfoView(ViewModel.OrderViewModel vm, bool isStart)
        {
            InitializeComponent();

            VM = vm;
            IsStart = isStart;

            if (IsStart)
            {
                lbTitle.Text = "보내는 분 상세정보";
                etCustName.Text = VM.StartCustName;
                etDeptName.Text = VM.StartDeptName;
                etChargeName.Text = VM.StartChargeName;
                etTelNum.Text = VM.StartTelNum.ToTelFormat();
                edLocation.Text = VM.StartAddressExt;
                // The extension may use whatever remains of 100 characters after the base address
                // plus " / ". For example, a 20-character address leaves 100 - 23 = 77.
                edLocation.MaxLength = 100 - (vm.StartAddress + " / ").Length;

                // Flips the company-type toggle once when a department name is stored, so its
                // label and section match the saved data.
                if (!string.IsNullOrWhiteSpace(vm.StartDeptName))
                    CompType_Tapped(null, null);
            }
            else
            {
                lbTitle.Text = "받는 분 상세정보";
                etCustName.Text = VM.DestCustName;
                etDeptName.Text = VM.DestDeptName;
                etChargeName.Text = VM.DestChargeName;
                etTelNum.Text = VM.DestTelNum.ToTelFormat();
                edLocation.Text = VM.DestAddressExt;
                edLocation.MaxLength = 100 - (vm.DestAddress + " / ").Length;

                if (!string.IsNullOrWhiteSpace(VM.DestDeptName))
                    CompType_Tapped(null, null);
            }
        }

        public async System.Threading.Tasks.Task Show()
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(this);
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        #region EventHandler
        /// <summary>
        /// Keeps the tapped view disabled during the pop, so repeated taps cannot pop more than one
        /// page.
        /// </summary>
        async void BackButton_Clicked(object sender, System.EventArgs e)
        {
            (sender as View).IsEnabled = false;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            (sender as View).IsEnabled = true;
        }

        /// <summary>
        /// Also called from the constructor with null arguments, so it must not use sender or e.
        /// </summary>
        void CompType_Tapped(object sender, System.EventArgs e)
        {
            chkCompType.IsChecked = !chkCompType.IsChecked;

            lbName.Text = chkCompType.IsChecked ? "상호명" : "성명";
            slCompanyType.IsVisible = chkCompType.IsChecked;
        }

        /// <summary>
        /// Contacts-read permission is requested only if not already granted. If it is still
        /// refused, an alert is shown and nothing changes.
        /// </summary>
        async void OpenTelBook_Tapped(object sender, System.EventArgs e)
        {
            var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.ContactsRead>();

            if (status != Xamarin.Essentials.PermissionStatus.Granted)
            {
                status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.ContactsRead>();

                if (status != Xamarin.Essentials.PermissionStatus.Granted)
                {
                    await DisplayAlert("권한요청", "연락처 접근 권한이 필요합니다.", "확인");
                    return;
                }
            }

            try
            {
                var contact = await Xamarin.Essentials.Contacts.PickContactAsync();

                if (contact != null)
                {
                    bool isYes = true;

                    // Asks before overwriting only when a name entry already has text. With both
                    // empty, the name is filled directly.
                    if (!string.IsNullOrWhiteSpace(etCustName.Text) || !string.IsNullOrWhiteSpace(etChargeName.Text))
                        isYes = await DisplayAlert("", "상호명 또는 담당자명이 불러오신 정보로 변경됩니다. 진행할까요?", "예", "아니요");

                    if (isYes)
                    {
                        // When company type is checked, the contact fills the person-in-charge
                        // entry instead of the name entry. Android uses DisplayName, and other
                        // platforms join FamilyName and GivenName with no space.
                        if (chkCompType.IsChecked)
                            etChargeName.Text = Xamarin.Essentials.DeviceInfo.Platform.Equals(Xamarin.Essentials.DevicePlatform.Android) ? contact.DisplayName : contact.FamilyName + contact.GivenName;
                        else
                            etCustName.Text = Xamarin.Essentials.DeviceInfo.Platform.Equals(Xamarin.Essentials.DevicePlatform.Android) ? contact.DisplayName : contact.FamilyName + contact.GivenName;
                    }

                    // The phone is replaced even if the name overwrite was declined. Only the
                    // first number is used, and a leading 82 or +82 becomes 0, e.g.
                    // "+821012345678" becomes "01012345678".
                    if (contact.Phones.Count > 0)
                    {
                        var tel = contact.Phones[0].PhoneNumber;

                        if (tel.StartsWith("82"))
                            etTelNum.Text = "0" + tel.Remove(0, 2);
                        else if (tel.StartsWith("+82"))
                            etTelNum.Text = "0" + tel.Remove(0, 3);
                        else
                            etTelNum.Text = tel;
                    }
                    else
                        etTelNum.Text = null;
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        async void ApplyButton_Clicked(object sender, System.EventArgs e)
        {
            if (isRunning)
                return;

            isRunning = true;

            // Writes the entry texts back to the side the constructor read, including the phone
            // text as it is displayed.
            if (IsStart)
            {
                VM.StartCustName = etCustName.Text;
                VM.StartDeptName = etDeptName.Text;
                VM.StartChargeName = etChargeName.Text;
                VM.StartTelNum = etTelNum.Text;
                VM.StartAddressExt = edLocation.Text;
            }
            else
            {
                VM.DestCustName = etCustName.Text;
                VM.DestDeptName = etDeptName.Text;
                VM.DestChargeName = etChargeName.Text;
                VM.DestTelNum = etTelNum.Text;
                VM.DestAddressExt = edLocation.Text;
            }

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            // Cleared only after the pop completes, so a second tap during the pop is ignored.
            isRunning = false;
        }
        #endregion

    }
}
