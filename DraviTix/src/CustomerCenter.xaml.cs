/*
 * On each appearance, fetches notice documents from a Firestore collection, sorts them by title
 * descending, turns their registration dates into text, binds them to the list and hides the
 * loading indicator; a call button opens a contact popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;



using Microsoft.AspNetCore.SignalR.Client;

using Newtonsoft.Json;

using Plugin.CloudFirestore;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix {
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class CustomerCenter : ContentPage {
        public CustomerCenter() {
            InitializeComponent();

            Appearing += CustomerCenter_Appearing;
        }

        private async void CustomerCenter_Appearing(object sender, EventArgs e) {
            var list = 
                (await ETCDef.coll_notice.GetAsync()).Documents.OrderByDescending(doc => doc["title"]).Select(doc => doc as IDictionary<string,Object>).ToArray();

            foreach(var item in list) {
                // Replaces the DateTime in place with its ToStringYMD text, so the list binds to
                // the converted value.
                item["regdate"] = (item["regdate"] as DateTime?)!.Value.ToStringYMD();
            }

            cvNoticeList.ItemsSource = list;

            indicator.IsVisible = false;
        }

        private async void CallButton_Clicked(object sender, EventArgs e) {
            (sender as View)!.IsEnabled = false;
            // The button stays disabled while the popup is awaited, so repeated taps cannot open a
            // second one.
            await new PopupContactCenter().Show();
            (sender as View)!.IsEnabled = true;
        }
    }
}
