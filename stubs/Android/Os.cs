// Stand-in for Android.OS, Android.Util and Android.Widget.Toast of Xamarin.Android: bundles, the build version,
// the power manager, the log (written to the device's logcat file) and toasts (shown on the text screen).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.StandIn;

namespace Android.OS
{
    /// <summary>A map of named values carried by an intent.</summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            foreach (var pair in other.values)
                values[pair.Key] = pair.Value;
        }

        internal void Put(string key, object value) => values[key] = value;

        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;

        public string[] GetStringArray(string key) => values.TryGetValue(key, out var v) ? v as string[] : null;

        public override string ToString()
        {
            return "{" + string.Join(", ", values.Select(p => p.Key + "=" + (p.Value is string[] a ? "[" + string.Join(", ", a) + "]" : p.Value ?? "null"))) + "}";
        }
    }

    public enum BuildVersionCodes
    {
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33,
        UpsideDownCake = 34,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The API level of the device's Android version (settings device.os_version).</summary>
            public static BuildVersionCodes SdkInt => AndroidDevice.Current.SdkInt;
        }
    }

    [Flags]
    public enum WakeLockFlags
    {
        ScreenDim = 6,
        AcquireCausesWakeup = 0x10000000,
    }

    /// <summary>The power manager: the screen stays on while the app runs here.</summary>
    public class PowerManager : Java.Lang.Object
    {
        public bool IsInteractive => true;

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock(tag);

        public class WakeLock : Java.Lang.Object
        {
            readonly string tag;

            internal WakeLock(string tag)
            {
                this.tag = tag;
            }

            public void Acquire(long timeout)
            {
                Util.Log.Debug("PowerManager", $"wake lock {tag} acquired for {timeout} ms");
            }
        }
    }
}

namespace Android.Util
{
    /// <summary>The log: lines go to logcat.txt in the device data folder.</summary>
    public static class Log
    {
        public static int Debug(string tag, string msg) => AndroidDevice.Current.WriteLog('D', tag, msg);

        public static int Info(string tag, string msg) => AndroidDevice.Current.WriteLog('I', tag, msg);

        public static int Warn(string tag, string msg) => AndroidDevice.Current.WriteLog('W', tag, msg);

        public static int Error(string tag, string msg) => AndroidDevice.Current.WriteLog('E', tag, msg);
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>A short message over the app: the text screen shows it once.</summary>
    public class Toast : Java.Lang.Object
    {
        readonly string text;
        readonly ToastLength duration;

        Toast(string text, ToastLength duration)
        {
            this.text = text;
            this.duration = duration;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

        public void Show() => AndroidDevice.Current.ShowToast(text, duration == ToastLength.Long);
    }

    /// <summary>A text view (the native control of the text renderers).</summary>
    public class TextView : Views.View
    {
        string text = "";

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get => text;
            set
            {
                if (text == (value ?? ""))
                    return;
                text = value ?? "";
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler TextChanged;

        public Views.GravityFlags Gravity { get; set; } = Views.GravityFlags.Left | Views.GravityFlags.Top;
    }

    /// <summary>An editable text view: the delete key removes the last character.</summary>
    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public override bool DispatchKeyEvent(Views.KeyEvent e)
        {
            if (e.Action == Views.KeyEventActions.Down && e.KeyCode == Views.Keycode.Del && Text.Length > 0)
                Text = Text.Substring(0, Text.Length - 1);
            return true;
        }
    }
}
