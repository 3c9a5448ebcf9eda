/*
 * Dashboard tile tap handlers each open a new page on the navigation stack, passing the tapped
 * sender and the push task to Common.PreventDoubleTapAsync and awaiting it.
 */
using Microsoft.AspNetCore.SignalR.Client;
using DraviTix.Util;
using System;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace DraviTix
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    public partial class DashBoard : ContentPage
    {
        private async void OpenOrderUsed_Tapped(object sender, EventArgs e)
        {
            // The push starts as its argument is evaluated, before PreventDoubleTapAsync is
            // entered.
            await Common
                .PreventDoubleTapAsync(sender, Navigation.PushAsync(new OrderUsed()));
        }
        private async void MyCustomerManager_Tapped(object sender, EventArgs e)
        {
            // Same pattern as above, opening MyCustomerManager.
            await Common
                .PreventDoubleTapAsync(sender, Navigation.PushAsync(new MyCustomerManager()));
        }
    }
}
