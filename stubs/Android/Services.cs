// Stand-in for AndroidX (AppCompat, Core), Google Play services (Gms.Common, Gms.Tasks) and Firebase (Messaging,
// Remote Config) of Xamarin.Android: tokens, data messages and config values from the stand-in device and settings.json.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.StandIn;

namespace AndroidX.AppCompat.App
{
    /// <summary>An activity with the AppCompat theme support.</summary>
    public class AppCompatActivity : Activity
    {
    }

    /// <summary>App-wide AppCompat settings.</summary>
    public static class AppCompatDelegate
    {
        public const int ModeNightFollowSystem = -1;
        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;

        /// <summary>The night mode; Forms reads it as the requested theme.</summary>
        public static int DefaultNightMode { get; set; } = ModeNightFollowSystem;
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
    }
}

namespace AndroidX.Core.App
{
    /// <summary>Notification building.</summary>
    public static class NotificationCompat
    {
        public abstract class Style : Java.Lang.Object
        {
            internal abstract void Apply(Notification notification);
        }

        public class BigTextStyle : Style
        {
            string text;

            public BigTextStyle BigText(string cs)
            {
                text = cs;
                return this;
            }

            internal override void Apply(Notification notification) => notification.BigText = text;
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();
            Style style;

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetStyle(Style value) { style = value; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Builder SetDefaults(int defaults) { notification.Defaults = defaults; return this; }
            public Builder SetPriority(int priority) { notification.Priority = priority; return this; }

            /// <summary>
            /// Build returns the same Notification object every time, so a setter called after
            /// Build also changes a notification that was already built; the AndroidX builder
            /// creates a new Notification on each build() call.
            /// </summary>
            public Notification Build()
            {
                style?.Apply(notification);
                return notification;
            }
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
    }

    /// <summary>Google Play services on the device: present and current.</summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>
        /// Always reports Success, whatever the context, so the code paths for missing, outdated or
        /// disabled Play services never run here; the real GoogleApiAvailability checks what is
        /// installed on the device.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        public bool IsUserResolvableError(int errorCode) => errorCode >= ConnectionResult.ServiceMissing && errorCode <= ConnectionResult.ServiceDisabled;

        public string GetErrorString(int errorCode)
        {
            switch (errorCode)
            {
                case ConnectionResult.Success: return "SUCCESS";
                case ConnectionResult.ServiceMissing: return "SERVICE_MISSING";
                case ConnectionResult.ServiceVersionUpdateRequired: return "SERVICE_VERSION_UPDATE_REQUIRED";
                case ConnectionResult.ServiceDisabled: return "SERVICE_DISABLED";
                default: return "UNKNOWN_ERROR_CODE(" + errorCode + ")";
            }
        }
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    /// <summary>A Play services task: listeners run on the main thread once it completes.</summary>
    public class Task : Java.Lang.Object
    {
        readonly List<Action> listeners = new List<Action>();

        public bool IsComplete { get; private set; }

        public bool IsSuccessful { get; private set; }

        /// <summary>
        /// Stays null when the work threw or has not finished; the real Play services Task throws
        /// from getResult in those cases instead.
        /// </summary>
        public Java.Lang.Object Result { get; private set; }

        public Exception Exception { get; private set; }

        public Task AddOnSuccessListener(IOnSuccessListener listener) => When(() =>
        {
            if (IsSuccessful)
                listener.OnSuccess(Result);
        });

        public Task AddOnCompleteListener(IOnCompleteListener listener) => When(() => listener.OnComplete(this));

        Task When(Action listener)
        {
            lock (listeners)
            {
                if (!IsComplete)
                {
                    listeners.Add(listener);
                    return this;
                }
            }
            AndroidDevice.Current.Ui.Post(listener);
            return this;
        }

        /// <summary>Runs <paramref name="work"/> off the main thread and completes with its result or exception.</summary>
        internal static Task Run(Func<Java.Lang.Object> work)
        {
            var task = new Task();
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    task.Complete(work(), null);
                }
                catch (Exception e)
                {
                    task.Complete(null, e);
                }
            });
            return task;
        }

        void Complete(Java.Lang.Object result, Exception exception)
        {
            Action[] pending;
            lock (listeners)
            {
                (Result, Exception, IsSuccessful, IsComplete) = (result, exception, exception == null, true);
                pending = listeners.ToArray();
                listeners.Clear();
            }
            foreach (var listener in pending)
                AndroidDevice.Current.Ui.Post(listener);
        }
    }
}

namespace Firebase.Messaging
{
    /// <summary>The FCM client: the device's registration token.</summary>
    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public Android.Gms.Tasks.Task GetToken() => Android.Gms.Tasks.Task.Run(() => new Java.Lang.String(AndroidDevice.Current.Fcm.Token));
    }

    /// <summary>Receives FCM messages and new tokens.</summary>
    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }
    }

    /// <summary>An FCM message: data fields and, from the console, a notification part.</summary>
    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notification;

        internal RemoteMessage(string from, IDictionary<string, string> data, Notification notification)
        {
            From = from;
            Data = data;
            this.notification = notification;
        }

        public string From { get; }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => notification;

        public class Notification : Java.Lang.Object
        {
            internal Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }
}

namespace Firebase.RemoteConfig
{
    /// <summary>Fetch settings of Remote Config.</summary>
    public class FirebaseRemoteConfigSettings : Java.Lang.Object
    {
        public long FetchTimeoutInSeconds { get; private set; } = 60;

        public long MinimumFetchIntervalInSeconds { get; private set; } = 43200;

        public class Builder : Java.Lang.Object
        {
            readonly FirebaseRemoteConfigSettings settings = new FirebaseRemoteConfigSettings();

            public Builder SetFetchTimeoutInSeconds(long seconds) { settings.FetchTimeoutInSeconds = seconds; return this; }

            public Builder SetMinimumFetchIntervalInSeconds(long seconds) { settings.MinimumFetchIntervalInSeconds = seconds; return this; }

            public FirebaseRemoteConfigSettings Build() => settings;
        }
    }

    /// <summary>
    /// Remote Config: a fetch reads the "remote_config" section of settings.json (each key's JSON text) and activates
    /// it; before activation every key reads as the empty string.
    /// </summary>
    public class FirebaseRemoteConfig : Java.Lang.Object
    {
        Dictionary<string, string> active = new Dictionary<string, string>();

        public static FirebaseRemoteConfig Instance => AndroidDevice.Current.RemoteConfig;

        public FirebaseRemoteConfigSettings Settings { get; private set; } = new FirebaseRemoteConfigSettings();

        public Android.Gms.Tasks.Task SetConfigSettingsAsync(FirebaseRemoteConfigSettings settings) => Android.Gms.Tasks.Task.Run(() =>
        {
            Settings = settings;
            return null;
        });

        /// <summary>
        /// Fetches on every call, ignoring MinimumFetchIntervalInSeconds and FetchTimeoutInSeconds,
        /// and completes with a null result; the real fetchAndActivate applies the throttle and
        /// completes with a Boolean saying whether new values were activated.
        /// </summary>
        public Android.Gms.Tasks.Task FetchAndActivate() => Android.Gms.Tasks.Task.Run(() =>
        {
            var fetched = new Dictionary<string, string>();
            if (!AndroidDevice.Current.Settings.RootElement.TryGetProperty("remote_config", out var values))
                throw new Java.Lang.Exception("FirebaseRemoteConfigFetchException: no remote_config in settings");
            foreach (var value in values.EnumerateObject())
                fetched[value.Name] = value.Value.ValueKind == System.Text.Json.JsonValueKind.String ? value.Value.GetString() : value.Value.GetRawText();
            lock (this)
                active = fetched;
            return null;
        });

        public string GetString(string key)
        {
            lock (this)
                return active.TryGetValue(key, out var value) ? value : "";
        }
    }
}
