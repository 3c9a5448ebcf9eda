/*
 * Serves an account menu page whose tap handlers open profile editing and account deletion, offer
 * a switch to other customer records tied to the current phone number, and log out after a yes/no
 * confirmation. The switch and logout handlers disable the tapped view until they finish, then
 * enable it again.
 */
using DraviTix.Util;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DraviTix.Util.Common;

namespace DraviTix {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyInfoPage : ContentPage {
        public MyInfoPage() {
            InitializeComponent();
        }

        async void MyInfoEdit_Tapped(object sender, EventArgs e) {
            // The push begins as soon as PushAsync is called here, before the helper receives the
            // resulting task.
            await PreventDoubleTapAsync(sender, Navigation.PushAsync(new MyInfoEdit()));
        }

        async void ProfileSetting_Tapped(object sender, EventArgs e) {
            (sender as View).IsEnabled = false;
            var lstCustomer = await App.RestService.GetMainNSubListByTelNum(AppShell.Instance.VM.TelNumber);
            // A null result counts as a load failure; an empty list instead reaches the toast
            // saying no other customer is available.
            if (lstCustomer != null) {
                // Drops the customer matching the stored cust_code preference; if none is stored,
                // nothing matches and all records remain.
                var lst = lstCustomer.Where(x => x.N고객코드.ToString() != Preferences.Get("cust_code", null));
                if (lst.Any()) {
                    await Navigation.PushAsync(new ExistCustomer(lst, true));
                }
                else {
                    Toast("추가로 변경이 가능한 고객정보가 없습니다.", EToastDuration.SHORT); ;
                }
            }
            else {
                Toast("일시적인 오류로 인해 데이터를 불러오지 못했습니다.", EToastDuration.SHORT);
            }
            (sender as View).IsEnabled = true;
        }

        async void Logout_Tapped(object sender, EventArgs e) {
            (sender as View).IsEnabled = false;
            if (await DisplayAlert("", "로그아웃 하시겠어요?", "예", "아니요")) {
                // Logout work is left to the UserLogout message subscribers; this page only pops
                // itself afterward.
                MessagingCenter.Send(sender, "UserLogout");
                await Navigation.PopAsync();
            }
            (sender as View).IsEnabled = true;
        }

        async void DeleteAccount_Tapped(object sender, EventArgs e) {
            await PreventDoubleTapAsync(sender, Navigation.PushAsync(new DeleteAccount()));
        }
    }
}
