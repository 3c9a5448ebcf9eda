/*
 * Success callback for a Firebase token request that saves the returned token under the
 * "fcm_token" preference key.
 */
using System;

using Android.Gms.Tasks;
using Android.Util;

namespace DraviTix.Droid
{
    class GetTokenSuccessListener : Java.Lang.Object, IOnSuccessListener
    {
        public void OnSuccess(Java.Lang.Object result)
        {
            Log.Debug("MainActivity", "FCM token received");
            Xamarin.Essentials.Preferences.Set("fcm_token", result.ToString());
        }
    }
}
