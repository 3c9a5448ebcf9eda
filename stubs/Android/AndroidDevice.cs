// Part of the stand-in device: plays Android for one app run. It starts the MainLauncher activity, keeps the UI
// thread, the notification shade, permissions, FCM and Remote Config, and takes the user's commands for the text
// screen. The launcher exe and the tests start it the same way (AndroidDevice.Start).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.StandIn
{
    /// <summary>The stand-in Android device running one app.</summary>
    public sealed class AndroidDevice
    {
        static readonly Dictionary<string, BuildVersionCodes> apiLevels = new Dictionary<string, BuildVersionCodes>
        {
            ["8"] = BuildVersionCodes.O, ["9"] = BuildVersionCodes.P, ["10"] = BuildVersionCodes.Q, ["11"] = BuildVersionCodes.R,
            ["12"] = BuildVersionCodes.S, ["13"] = BuildVersionCodes.Tiramisu, ["14"] = BuildVersionCodes.UpsideDownCake,
        };

        readonly ManualResetEventSlim finished = new ManualResetEventSlim();
        readonly object logLock = new object();
        readonly NotificationManager notificationManager = new NotificationManager();
        readonly PowerManager powerManager = new PowerManager();
        readonly Type activityType;

        /// <summary>The device the app sees: the one started last (it stays after it stopped, so late calls of the app fall on it).</summary>
        public static AndroidDevice Current { get; private set; }

        public JsonDocument Settings { get; }

        public string DataFolder { get; }

        public Assembly AppAssembly { get; }

        public string PackageName { get; }

        /// <summary>Folder of the app's Android resources (drawables), copied beside the program.</summary>
        public string ResourcesFolder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public BuildVersionCodes SdkInt { get; }

        public UiThread Ui { get; }

        public Screen Screen { get; }

        public Context ApplicationContext { get; }

        /// <summary>The running activity, null before it is created and after it finished.</summary>
        public Activity Activity { get; private set; }

        public PermissionStore Permissions { get; }

        public NotificationShade Notifications { get; }

        public FcmClient Fcm { get; }

        public Firebase.RemoteConfig.FirebaseRemoteConfig RemoteConfig { get; } = new Firebase.RemoteConfig.FirebaseRemoteConfig();

        /// <summary>Unhandled exceptions of the app (each would have stopped it on a device).</summary>
        public List<string> Crashes { get; } = new List<string>();

        /// <summary>Every toast shown, in order.</summary>
        public List<string> ToastLog { get; } = new List<string>();

        /// <summary>True once the app finished its activity (FinishAffinity, back at the root) or was stopped.</summary>
        public bool IsFinished => finished.IsSet;

        public WaitHandle Finished => finished.WaitHandle;

        AndroidDevice(Assembly appAssembly, string settingsPath, string dataFolder)
        {
            AppAssembly = appAssembly;
            activityType = appAssembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("No [Activity(MainLauncher = true)] in " + appAssembly.GetName().Name);
            Settings = JsonDocument.Parse(File.ReadAllText(settingsPath));
            DataFolder = dataFolder;
            Directory.CreateDirectory(DataFolder);
            var manifest = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            PackageName = File.Exists(manifest)
                ? System.Xml.Linq.XDocument.Load(manifest).Root?.Attribute("package")?.Value
                : appAssembly.GetName().Name.ToLowerInvariant();
            var os = Setting("device", "os_version") ?? "13";
            SdkInt = apiLevels.TryGetValue(os.Split('.')[0], out var level) ? level : BuildVersionCodes.Tiramisu;
            Current = this;
            Screen = new Screen(this);
            Ui = new UiThread(OnCrash, Screen.Sync);
            var application = new Android.App.Application();
            application.Attach(new DeviceContext());
            ApplicationContext = application;
            Permissions = new PermissionStore(this);
            Notifications = new NotificationShade(this);
            Fcm = new FcmClient(this);
        }

        /// <summary>
        /// Starts the app of <paramref name="appAssembly"/> as Android launches it: the MainLauncher activity gets
        /// AttachBaseContext, OnCreate(null), OnStart and OnResume on the UI thread. <paramref name="settingsPath"/>
        /// (else DRAVITIX_SETTINGS, else settings.json beside the program) and <paramref name="dataFolder"/> (else
        /// DRAVITIX_DATA, else settings device.data_folder, else device-data beside the program) are put in the
        /// environment for every stand-in; LocalApplicationData lands in the data folder.
        /// </summary>
        public static AndroidDevice Start(Assembly appAssembly, string settingsPath = null, string dataFolder = null)
        {
            settingsPath ??= Environment.GetEnvironmentVariable("DRAVITIX_SETTINGS");
            if (string.IsNullOrEmpty(settingsPath))
                settingsPath = Path.Combine(AppContext.BaseDirectory, "settings.json");
            settingsPath = Path.GetFullPath(settingsPath);
            dataFolder ??= Environment.GetEnvironmentVariable("DRAVITIX_DATA");
            if (string.IsNullOrEmpty(dataFolder))
            {
                using var settings = JsonDocument.Parse(File.ReadAllText(settingsPath));
                dataFolder = settings.RootElement.TryGetProperty("device", out var section) && section.TryGetProperty("data_folder", out var folder) ? folder.GetString() : null;
            }
            if (string.IsNullOrEmpty(dataFolder))
                dataFolder = Path.Combine(AppContext.BaseDirectory, "device-data");
            dataFolder = Path.GetFullPath(dataFolder);
            Environment.SetEnvironmentVariable("DRAVITIX_SETTINGS", settingsPath);
            Environment.SetEnvironmentVariable("DRAVITIX_DATA", dataFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder);

            var device = new AndroidDevice(appAssembly, settingsPath, dataFolder);
            device.Ui.Post(device.Launch);
            return device;
        }

        void Launch()
        {
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.Intent = new Intent(Intent.ActionMain) { Component = activityType };
            activity.Intent.Categories.Add(Intent.CategoryLauncher);
            Activity = activity;
            activity.Attach(ApplicationContext);
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
        }

        /// <summary>The value of settings <paramref name="section"/>.<paramref name="key"/> as text, or null.</summary>
        public string Setting(string section, string key)
        {
            if (!Settings.RootElement.TryGetProperty(section, out var s) || !s.TryGetProperty(key, out var v))
                return null;
            return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
        }

        internal Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case Context.NotificationService: return notificationManager;
                case Context.PowerService: return powerManager;
                default: return null;
            }
        }

        internal int WriteLog(char level, string tag, string message)
        {
            var line = $"{DateTime.Now:MM-dd HH:mm:ss.fff} {level} {tag}: {message}";
            lock (logLock)
                File.AppendAllText(Path.Combine(DataFolder, "logcat.txt"), line + Environment.NewLine);
            return line.Length;
        }

        internal void ShowToast(string text, bool longDuration)
        {
            lock (ToastLog)
                ToastLog.Add(text);
            Screen.AddToast(text);
        }

        internal void OnCrash(Exception e)
        {
            lock (Crashes)
                Crashes.Add(e.ToString());
            WriteLog('E', "AndroidRuntime", "FATAL EXCEPTION: main " + e);
        }

        /// <summary>Opens <paramref name="uri"/> as a VIEW intent: an activity of the app whose filter takes it, else outside the app.</summary>
        public void OpenUri(string uri)
        {
            var intent = new Intent(Intent.ActionView, Net.Uri.Parse(uri));
            intent.Categories.Add(Intent.CategoryBrowsable);
            StartActivity(intent);
        }

        /// <summary>Delivers <paramref name="intent"/> to the running activity (single top), or leaves the app with it.</summary>
        internal void StartActivity(Intent intent)
        {
            var target = intent.Component ?? AppAssembly.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Matches(intent)));
            var activity = Activity;
            if (target == null)
            {
                WriteLog('I', "ActivityTaskManager", "START outside the app: " + intent);
                Screen.AddExternal(intent.Data?.ToString() ?? intent.ToString());
            }
            else if (activity != null && target == activity.GetType())
                Ui.Post(() => activity.PerformNewIntent(intent));
        }

        internal void OnActivityFinished(Activity activity)
        {
            if (Activity != activity)
                return;
            Activity = null;
            Ui.Post(() =>
            {
                activity.PerformPause();
                activity.PerformStop();
                finished.Set();
            });
        }

        /// <summary>Hands an FCM data message to the app's messaging service, as FCM does, and waits for it.</summary>
        public void Push(IDictionary<string, string> data) => Fcm.Deliver(data);

        /// <summary>Waits until the app has settled (see <see cref="UiThread.WaitIdle"/>).</summary>
        public bool WaitIdle(double timeoutSeconds = 15) => Ui.WaitIdle(TimeSpan.FromMilliseconds(250), TimeSpan.FromSeconds(timeoutSeconds));

        /// <summary>The current screen as text.</summary>
        public string ReadScreen() => Ui.Invoke(() => Screen.Render(false));

        /// <summary>Waits until the screen shows <paramref name="text"/>; returns the screen, or null on timeout.</summary>
        public string WaitFor(string text, double timeoutSeconds = 15)
        {
            var until = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            do
            {
                var screen = ReadScreen();
                if (screen.Contains(text))
                    return screen;
                Thread.Sleep(100);
            }
            while (DateTime.UtcNow < until && !IsFinished);
            return null;
        }

        /// <summary>
        /// Runs one command of the text screen (tap, type, pick, check, select, answer, back, flyout, enter,
        /// push, open, notification, wait, quit), waits until the app settles and returns the screen.
        /// Elements are given by number (from the last printed screen) or by text.
        /// </summary>
        public string Run(string command)
        {
            var words = Screen.Split(command);
            if (words.Count == 0)
                return Ui.Invoke(() => Screen.Render(true));
            string message = null;
            try
            {
                message = Perform(words);
            }
            catch (InvalidOperationException e) when (e.InnerException != null)
            {
                OnCrash(e.InnerException);
            }
            WaitIdle();
            var text = IsFinished ? "(앱이 종료되었습니다)" + Environment.NewLine : Ui.Invoke(() => Screen.Render(true));
            return message == null ? text : "!! " + message + Environment.NewLine + text;
        }

        string Perform(List<string> words)
        {
            switch (words[0].ToLowerInvariant())
            {
                case "quit":
                    Stop();
                    return null;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(words.Count > 1 && double.TryParse(words[1], out var s) ? s : 1));
                    return null;
                case "push":
                    Push(words.Skip(1).Select(w => w.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : ""));
                    return null;
                case "open":
                    if (words.Count < 2 || !System.Uri.IsWellFormedUriString(words[1], UriKind.Absolute))
                        return "사용법: open URI";
                    OpenUri(words[1]);
                    return null;
                case "back":
                    return Ui.Invoke(() => Screen.Back());
                default:
                    return Ui.Invoke(() => Screen.Execute(words));
            }
        }

        /// <summary>Taps the element showing <paramref name="element"/> (a button, a tappable area, an item…).</summary>
        public string Tap(string element) => Run("tap " + Quote(element));

        /// <summary>Types <paramref name="text"/> into the entry showing <paramref name="element"/> (its text or placeholder).</summary>
        public string Type(string element, string text) => Run("type " + Quote(element) + " " + Quote(text));

        /// <summary>Picks item <paramref name="index"/> of the picker showing <paramref name="element"/>.</summary>
        public string Pick(string element, int index) => Run("pick " + Quote(element) + " " + index);

        /// <summary>Selects the collection item that shows <paramref name="element"/>.</summary>
        public string Select(string element) => Run("select " + Quote(element));

        /// <summary>Answers the open dialog with the button <paramref name="button"/>.</summary>
        public string Answer(string button) => Run("answer " + Quote(button));

        /// <summary>Presses the back key.</summary>
        public string Back() => Run("back");

        static string Quote(string text) => "\"" + text + "\"";

        /// <summary>Stops the app (OnPause, OnStop) and the UI thread.</summary>
        public void Stop()
        {
            Activity?.Finish();
            finished.Wait(TimeSpan.FromSeconds(10));
            Ui.Invoke(Screen.Detach);
            Ui.Stop();
        }

        /// <summary>The device itself as a context: resources with the system configuration.</summary>
        sealed class DeviceContext : Context
        {
            readonly Content.Res.Resources resources = new Content.Res.Resources(new Content.Res.Configuration());

            public override Content.Res.Resources Resources => resources;
        }
    }
}
