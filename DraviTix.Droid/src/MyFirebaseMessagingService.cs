/*
 * Receives Firebase Cloud Messaging pushes and turns them into local Android notifications that
 * reopen MainActivity. Keys in the data payload can set the notification id, carry an order group
 * list, and subtract mileage from the shell view model. When there is no notification payload, the
 * title and body also come from the data map. OnNewToken stores refreshed tokens under the same
 * preference key that GetTokenSuccessListener uses.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Util;
using AndroidX.Core.App;
using Firebase.Messaging;


namespace DraviTix.Droid
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT"})]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";

        // Counter for notification ids when no sInsertKey is given. It starts at 0 and is
        // pre-incremented, so the first such notification gets id 1.
        int curMessageId;

        public override void OnMessageReceived(RemoteMessage message)
        {
            // Received message from data payload (Web Server Responsible)
            string sInsertKey = null;
            string[] sOrderGroup = null;
            if(message.Data.Count > 0)
            {
                if(message.Data.ContainsKey("sInsertKey"))
                {
                    Log.Debug(TAG, "Data Message InsertKey: " + message.Data["sInsertKey"]);
                    if (!string.IsNullOrEmpty(message.Data["sInsertKey"]))
                        sInsertKey = message.Data["sInsertKey"];
                }

                if (message.Data.ContainsKey("sOrderGroup"))
                {
                    Log.Debug(TAG, "Data Message OrderGroup: " + message.Data["sOrderGroup"]);
                    if (!string.IsNullOrEmpty(message.Data["sOrderGroup"]))
                        sOrderGroup = message.Data["sOrderGroup"].Split("/@/");
                }
                
                if(message.Data.ContainsKey("sMileage"))
                {
                    Log.Debug(TAG, "Data Message Mileage: " + message.Data["sMileage"]);
                    if (!string.IsNullOrEmpty(message.Data["sMileage"]) && DashBoard.Instance != null)
                    {
                        // TryParse leaves 0 when parsing fails, so an unparsable value still sets
                        // the status to USED but leaves Mileage unchanged. For example, Mileage
                        // 1000 and "250" give 750.
                        double.TryParse(message.Data["sMileage"], out double sMileage);
                        AppShell.Instance.VM.MileageStatus = EMileageStatus.USED;
                        AppShell.Instance.VM.Mileage -= sMileage;
                    }
                    
                }
            }

            // A data-only message produces a notification only when its data map carries sBody.
            if(message.GetNotification() == null)
            {
                string sTitle = message.Data.ContainsKey("sTitle") ? message.Data["sTitle"] : null;
                string sBody = message.Data.ContainsKey("sBody") ? message.Data["sBody"] : null;

                Log.Debug(TAG, "From: " + message.From);
                Log.Debug(TAG, "Data Message Title: " + sTitle);
                Log.Debug(TAG, "Data Message Body: " + sBody);

                if (sBody != null)
                {
                    // A supplied sInsertKey becomes the notification id, so a later message with
                    // the same key replaces the earlier notification instead of adding a new one.
                    if(sInsertKey == null)
                        SendNotification(++curMessageId, sTitle, sBody, sOrderGroup);
                    else
                        SendNotification(int.Parse(sInsertKey), sTitle, sBody, sOrderGroup);
                }
            }
            else
            {
                // Received Message from notification payload (Firebase Console Responsible)
                string sTitle = message.GetNotification().Title;
                string sBody = message.GetNotification().Body;

                Log.Debug(TAG, "From: " + message.From);
                Log.Debug(TAG, "Notification Message Title: " + sTitle);
                Log.Debug(TAG, "Notification Message Body: " + sBody);

                // Console notifications always take the next counter id and pass on any order
                // group parsed from the data map above.
                SendNotification(++curMessageId, sTitle, sBody, sOrderGroup);
            }
        }

        void SendNotification(int id, string title, string body, string[] orderGroup)
        {
            var intent = new Intent(Android.App.Application.Context, typeof(MainActivity));
            // ClearTop closes any activities above an existing MainActivity in the task instead of
            // stacking a new copy on top.
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.PutExtra("title", title);
            intent.PutExtra("body", body);
            // The order group array, which may be null, reaches MainActivity as the "data" extra
            // alongside the title and body.
            intent.PutExtra("data", orderGroup);

            // Each notification uses its own id as the request code, so UpdateCurrent only
            // refreshes the extras of a notification shown again with the same id.
            var pendingIntent = PendingIntent.GetActivity(Android.App.Application.Context, id, intent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);
            // MainActivity.CHANNEL_ID must name a channel that already exists, because on Android
            // 8.0 and later a notification posted to an unknown channel is not shown.
            var notificationBuilder = new NotificationCompat.Builder(Android.App.Application.Context, MainActivity.CHANNEL_ID)
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(body))
                .SetContentIntent(pendingIntent)
                .SetContentTitle(title)
                .SetContentText(body)
                .SetAutoCancel(true)
                .SetSmallIcon(Resource.Drawable.notification)
                .SetDefaults(((int)NotificationDefaults.Sound | (int)NotificationDefaults.Vibrate))
                .SetPriority((int)NotificationPriority.High);

            var notifiManager = NotificationManager.FromContext(Android.App.Application.Context);
            // Notifying with an id that is already on screen replaces that notification.
            notifiManager.Notify(id, notificationBuilder.Build());
        }

        public override void OnNewToken(string token)
        {
            Log.Debug(TAG, "FCM new token received");
            // Empty tokens are ignored, so the stored token is never overwritten with an empty
            // value.
            if(!string.IsNullOrEmpty(token))
            {
                Xamarin.Essentials.Preferences.Set("fcm_token", token);
            }
        }
    }
}
