// Part of the stand-in device: runtime permissions (asked in a system dialog on the text screen, kept in the data
// folder), the notification shade (a tapped notification sends its pending intent) and the FCM client (a token per
// device kept in the data folder; data messages go to the app's FirebaseMessagingService).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Android.App;
using Android.Content.PM;
using Firebase.Messaging;

namespace Android.StandIn
{
    /// <summary>The app's runtime permissions. Two refusals make a refusal final, as on Android 11+.</summary>
    public sealed class PermissionStore
    {
        readonly AndroidDevice device;
        readonly string file;

        internal PermissionStore(AndroidDevice device)
        {
            this.device = device;
            file = Path.Combine(device.DataFolder, "permissions.txt");
        }

        /// <summary>permission -> "granted" or the number of refusals.</summary>
        Dictionary<string, string> Load()
        {
            return File.Exists(file)
                ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
                : new Dictionary<string, string>();
        }

        void Save(string permission, string state)
        {
            var all = Load();
            all[permission] = state;
            File.WriteAllLines(file, all.Select(p => p.Key + "=" + p.Value));
        }

        int Refusals(string permission) => Load().TryGetValue(permission, out var s) && int.TryParse(s, out var n) ? n : 0;

        public Permission Check(string permission) => Load().TryGetValue(permission, out var s) && s == "granted" ? Permission.Granted : Permission.Denied;

        public bool ShouldShowRationale(string permission) => Check(permission) == Permission.Denied && Refusals(permission) == 1;

        /// <summary>Asks for each permission not yet granted (unless refused for good) and posts the results.</summary>
        internal void Request(string[] permissions, Action<Permission[]> onResult)
        {
            var results = permissions.Select(Check).ToArray();
            var ask = Enumerable.Range(0, permissions.Length).Where(i => results[i] == Permission.Denied && Refusals(permissions[i]) < 2).ToList();
            void Next()
            {
                if (ask.Count == 0)
                {
                    device.Ui.Post(() => onResult(results));
                    return;
                }
                var i = ask[0];
                ask.RemoveAt(0);
                device.Screen.ShowSystemDialog(Question(permissions[i]), new[] { "허용", "허용 안 함" }, answer =>
                {
                    results[i] = answer == 0 ? Permission.Granted : Permission.Denied;
                    Save(permissions[i], answer == 0 ? "granted" : (Refusals(permissions[i]) + 1).ToString());
                    Next();
                });
            }
            Next();
        }

        static string Question(string permission)
        {
            return permission == Android.Manifest.Permission.PostNotifications
                ? "DraviTix에서 알림을 보내도록 허용하시겠습니까?"
                : "DraviTix에서 다음 권한을 허용하시겠습니까? " + permission;
        }
    }

    /// <summary>Notification channels and the notifications shown, newest first.</summary>
    public sealed class NotificationShade
    {
        readonly AndroidDevice device;
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
        readonly List<(int id, Notification notification)> shown = new List<(int, Notification)>();

        internal NotificationShade(AndroidDevice device)
        {
            this.device = device;
        }

        internal void CreateChannel(NotificationChannel channel)
        {
            lock (shown)
                channels[channel.Id] = channel;
        }

        internal void Notify(int id, Notification notification)
        {
            lock (shown)
            {
                if (notification.ChannelId == null || !channels.ContainsKey(notification.ChannelId))
                {
                    device.WriteLog('E', "NotificationService", $"No Channel found for id={id} channel={notification.ChannelId}");
                    return;
                }
                shown.RemoveAll(n => n.id == id);
                shown.Insert(0, (id, notification));
            }
        }

        internal void Cancel(int id)
        {
            lock (shown)
                shown.RemoveAll(n => n.id == id);
        }

        /// <summary>The notifications shown, newest first.</summary>
        public IReadOnlyList<Notification> Shown
        {
            get
            {
                lock (shown)
                    return shown.Select(n => n.notification).ToList();
            }
        }

        /// <summary>Taps the <paramref name="index"/>-th (1-based) notification: its intent is sent; auto-cancel removes it.</summary>
        public bool Tap(int index)
        {
            (int id, Notification notification) entry;
            lock (shown)
            {
                if (index < 1 || index > shown.Count)
                    return false;
                entry = shown[index - 1];
                if (entry.notification.AutoCancel)
                    shown.RemoveAt(index - 1);
            }
            entry.notification.ContentIntent?.Send();
            return true;
        }
    }

    /// <summary>FCM on the device: the registration token and message delivery.</summary>
    public sealed class FcmClient
    {
        readonly AndroidDevice device;
        readonly object gate = new object();
        string token;

        internal FcmClient(AndroidDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// The device's token, read from the data folder; the first time it is made, stored and handed to the
        /// messaging service's OnNewToken.
        /// </summary>
        public string Token
        {
            get
            {
                bool created = false;
                lock (gate)
                {
                    var file = Path.Combine(device.DataFolder, "fcm_token.txt");
                    if (token == null && File.Exists(file))
                        token = File.ReadAllText(file).Trim();
                    if (string.IsNullOrEmpty(token))
                    {
                        token = Base64Url(16) + ":APA91b" + Base64Url(100);
                        File.WriteAllText(file, token);
                        created = true;
                    }
                }
                if (created)
                    RunService(service => service.OnNewToken(token));
                return token;
            }
        }

        static string Base64Url(int bytes) => Convert.ToBase64String(RandomNumberGenerator.GetBytes(bytes)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        /// <summary>Hands a data message to OnMessageReceived on a worker thread and waits until it returns.</summary>
        internal void Deliver(IDictionary<string, string> data)
        {
            var message = new RemoteMessage(device.Setting("device", "fcm_sender") ?? "fcm-stand-in", new Dictionary<string, string>(data), null);
            RunService(service => service.OnMessageReceived(message));
        }

        /// <summary>Creates the app's messaging service (a new instance each start, as Android does) and runs <paramref name="call"/> on it.</summary>
        void RunService(Action<FirebaseMessagingService> call)
        {
            var type = device.AppAssembly.GetTypes().FirstOrDefault(t => typeof(FirebaseMessagingService).IsAssignableFrom(t)
                && t.GetCustomAttributes(typeof(IntentFilterAttribute), false).Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT")));
            if (type == null)
            {
                device.WriteLog('W', "FirebaseMessaging", "No service handles com.google.firebase.MESSAGING_EVENT");
                return;
            }
            var task = System.Threading.Tasks.Task.Run(() =>
            {
                var service = (FirebaseMessagingService)Activator.CreateInstance(type);
                service.Attach(device.ApplicationContext);
                call(service);
            });
            try
            {
                task.Wait();
            }
            catch (AggregateException e)
            {
                lock (device.Crashes)
                    device.Crashes.Add(e.InnerException.ToString());
                device.WriteLog('E', "AndroidRuntime", "FATAL EXCEPTION: FirebaseMessaging " + e.InnerException);
            }
        }
    }
}
