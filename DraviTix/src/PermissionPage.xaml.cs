using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    /// <summary>
    /// First page of a new install (no tel_number stored): explains the permissions the app uses,
    /// asks for them, then leads to the SMS phone verification.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PermissionPage : ContentPage
    {
        public PermissionPage()
        {
            InitializeComponent();
        }

        async private void ConfirmButton_Clicked(object sender, EventArgs e)
        {
            // The optional permissions don't block verification; each page asks again where it needs one.
            if (await Permissions.CheckStatusAsync<Permissions.ContactsRead>() != PermissionStatus.Granted)
                await Permissions.RequestAsync<Permissions.ContactsRead>();

            Application.Current.MainPage = new SmsAuthPage();
        }
    }
}
