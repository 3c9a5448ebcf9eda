// Stand-in for Android.App of Xamarin.Android (Activity, Application, Service, notifications, pending intents and
// the manifest attributes): the lifecycle calls come from the stand-in device (Android.StandIn.AndroidDevice).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;

namespace Android.App
{
    /// <summary>Declares an activity in the manifest.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    /// <summary>Declares a service in the manifest.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    /// <summary>Declares which intents an activity or service takes.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }

        /// <summary>True when <paramref name="intent"/> passes this filter (action, scheme, host).</summary>
        internal bool Matches(Intent intent)
        {
            if (!Actions.Contains(intent.Action))
                return false;
            if (DataScheme != null && !string.Equals(intent.Data?.Scheme, DataScheme, StringComparison.OrdinalIgnoreCase))
                return false;
            return DataHost == null || string.Equals(intent.Data?.Host, DataHost, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>The application: its context is the one every component starts from.</summary>
    public class Application : ContextWrapper
    {
        /// <summary>The application context of the running app.</summary>
        public static Context Context => AndroidDevice.Current.ApplicationContext;
    }

    /// <summary>A background component (the messaging service).</summary>
    public abstract class Service : ContextWrapper
    {
    }

    /// <summary>One screen of the app; the device drives its lifecycle.</summary>
    public class Activity : ContextWrapper
    {
        /// <summary>The intent that started the activity.</summary>
        public Intent Intent { get; set; }

        /// <summary>The theme set by <see cref="SetTheme"/>.</summary>
        public int ThemeResId { get; private set; }

        public bool IsFinishing { get; private set; }

        public virtual void SetTheme(int resid)
        {
            ThemeResId = resid;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        /// <summary>At the root of the task the back key finishes the activity.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public Permission CheckSelfPermission(string permission) => AndroidDevice.Current.Permissions.Check(permission);

        public bool ShouldShowRequestPermissionRationale(string permission) => AndroidDevice.Current.Permissions.ShouldShowRationale(permission);

        /// <summary>Asks the user; the answer comes back through <see cref="OnRequestPermissionsResult"/>.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            AndroidDevice.Current.Permissions.Request(permissions, results => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        public void Finish()
        {
            IsFinishing = true;
            AndroidDevice.Current.OnActivityFinished(this);
        }

        /// <summary>Finishes this activity and those below it in the task: the app closes.</summary>
        public void FinishAffinity() => Finish();

        internal void PerformCreate(Bundle state) => OnCreate(state);

        internal void PerformStart() => OnStart();

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();

        internal void PerformStop() => OnStop();

        internal void PerformNewIntent(Intent intent)
        {
            Intent = intent;
            OnNewIntent(intent);
        }
    }

    public enum NotificationImportance
    {
        Default = 3,
        High = 4,
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
        Lights = 4,
    }

    public enum NotificationPriority
    {
        Default = 0,
        High = 1,
    }

    /// <summary>A notification channel: notifications on unknown channels are not shown.</summary>
    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    /// <summary>A built notification.</summary>
    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public string BigText { get; internal set; }
        public int SmallIcon { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public int Defaults { get; internal set; }
        public int Priority { get; internal set; }
    }

    /// <summary>The device's notification shade.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        public static NotificationManager FromContext(Context context) => (NotificationManager)context.GetSystemService(Context.NotificationService);

        public void CreateNotificationChannel(NotificationChannel channel) => AndroidDevice.Current.Notifications.CreateChannel(channel);

        /// <summary>Shows <paramref name="notification"/>, replacing one with the same id.</summary>
        public void Notify(int id, Notification notification) => AndroidDevice.Current.Notifications.Notify(id, notification);

        public void Cancel(int id) => AndroidDevice.Current.Notifications.Cancel(id);
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        CancelCurrent = 0x10000000,
        UpdateCurrent = 0x8000000,
        Immutable = 0x4000000,
    }

    /// <summary>
    /// An intent to send later (when a notification is tapped). Pending intents for the same activity
    /// and request code are one: UpdateCurrent replaces its extras with the latest ones.
    /// </summary>
    public class PendingIntent : Java.Lang.Object
    {
        static readonly Dictionary<(Type, int), PendingIntent> pending = new Dictionary<(Type, int), PendingIntent>();

        Intent intent;

        PendingIntent(Intent intent)
        {
            this.intent = intent;
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (pending)
            {
                var key = (intent.Component, requestCode);
                if (pending.TryGetValue(key, out var existing) && !flags.HasFlag(PendingIntentFlags.CancelCurrent))
                {
                    if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                        existing.intent = new Intent(intent);
                    return existing;
                }
                return pending[key] = new PendingIntent(new Intent(intent));
            }
        }

        /// <summary>Starts the activity with the intent.</summary>
        public void Send()
        {
            Intent current;
            lock (pending)
                current = new Intent(intent);
            AndroidDevice.Current.StartActivity(current);
        }
    }
}

namespace Android
{
    /// <summary>The manifest's permission names.</summary>
    public static class Manifest
    {
        public static class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}
