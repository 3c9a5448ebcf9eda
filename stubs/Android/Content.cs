// Stand-in for Android.Content, Android.Content.Res, Android.Content.PM and Android.Net of Xamarin.Android:
// contexts, intents, bundles, resources and configuration, served by the stand-in device (Android.StandIn).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.StandIn;

namespace Android.Content
{
    /// <summary>Access to the device and the app's resources.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string PowerService = "power";

        public abstract Res.Resources Resources { get; }

        public virtual string PackageName => AndroidDevice.Current.PackageName;

        public virtual Java.Lang.Object GetSystemService(string name) => AndroidDevice.Current.GetSystemService(name);

        /// <summary>A context whose resources use <paramref name="overrideConfiguration"/>.</summary>
        public virtual Context CreateConfigurationContext(Res.Configuration overrideConfiguration)
        {
            // Android applies only the fields set in the override on top of this context's
            // configuration and keeps the rest of the context; this stub returns a context built
            // from a copy of the override alone, which here carries only FontScale.
            return new ResourcesContext(new Res.Resources(new Res.Configuration(overrideConfiguration)));
        }

        sealed class ResourcesContext : Context
        {
            readonly Res.Resources resources;

            public ResourcesContext(Res.Resources resources)
            {
                this.resources = resources;
            }

            public override Res.Resources Resources => resources;
        }
    }

    /// <summary>A context that hands every call to its base context.</summary>
    public class ContextWrapper : Context
    {
        Context baseContext;

        public Context BaseContext => baseContext;

        public override Res.Resources Resources => baseContext.Resources;

        protected virtual void AttachBaseContext(Context @base)
        {
            if (baseContext != null)
                throw new InvalidOperationException("Base context already set");
            baseContext = @base;
        }

        internal void Attach(Context @base) => AttachBaseContext(@base);
    }

    /// <summary>Activity launch flags.</summary>
    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
    }

    /// <summary>A message to start an activity: action, data, target class and extras.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        /// <summary>
        /// packageContext is ignored in this stub; Android takes the package of the component from
        /// it.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent(string action, Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        internal Intent(Intent other)
        {
            Action = other.Action;
            Data = other.Data;
            Component = other.Component;
            Flags = other.Flags;
            Categories.AddRange(other.Categories);
            Extras = other.Extras == null ? null : new OS.Bundle(other.Extras);
        }

        public string Action { get; set; }

        public Net.Uri Data { get; set; }

        /// <summary>The activity class this intent names, or null for an implicit intent.</summary>
        public Type Component { get; set; }

        public ActivityFlags Flags { get; set; }

        public List<string> Categories { get; } = new List<string>();

        /// <summary>The extras, null until one is put.</summary>
        public OS.Bundle Extras { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, string[] value) => Put(name, value);

        Intent Put(string name, object value)
        {
            Extras ??= new OS.Bundle();
            Extras.Put(name, value);
            return this;
        }

        public override string ToString()
        {
            var extras = Extras == null ? "" : " " + Extras;
            return $"Intent {{ act={Action} dat={Data} cmp={Component?.Name}{extras} }}";
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>The device configuration (font scale).</summary>
    public class Configuration : Java.Lang.Object
    {
        public Configuration()
        {
        }

        public Configuration(Configuration other)
        {
            FontScale = other.FontScale;
        }

        public float FontScale { get; set; } = 1f;
    }

    /// <summary>The app's resources: ids from its generated Resource class, files from its Resources folder.</summary>
    public class Resources : Java.Lang.Object
    {
        public Resources(Configuration configuration)
        {
            Configuration = configuration;
        }

        public Configuration Configuration { get; }

        /// <summary>Thrown for an id the app has no resource for.</summary>
        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        /// <summary>The id of resource <paramref name="name"/> of <paramref name="defType"/> ("drawable"), or 0.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // defPackage is ignored in this stub, and name must be a bare field name of the nested
            // class; Android also accepts a fully qualified "package:type/entry" name and looks in
            // the named package.
            var field = ResourceClass(defType)?.GetField(name, BindingFlags.Public | BindingFlags.Static);
            return field == null ? 0 : (int)field.GetValue(null);
        }

        /// <summary>The drawable with <paramref name="id"/>: a bitmap of its file's pixel size.</summary>
        public Graphics.Drawables.Drawable GetDrawable(int id)
        {
            var field = ResourceClass("drawable")?.GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id);
            if (field == null)
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            var file = Directory.Exists(AndroidDevice.Current.ResourcesFolder)
                ? Directory.GetFiles(AndroidDevice.Current.ResourcesFolder, field.Name + ".*", SearchOption.AllDirectories).FirstOrDefault()
                : null;
            if (file == null)
                throw new NotFoundException("Resource file of drawable/" + field.Name);
            return new Graphics.Drawables.BitmapDrawable(this, Graphics.Bitmap.FromPng(file));
        }

        static Type ResourceClass(string type)
        {
            var resource = AndroidDevice.Current.AppAssembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.DeclaringType == null);
            return resource?.GetNestedTypes().FirstOrDefault(t => string.Equals(t.Name, type, StringComparison.OrdinalIgnoreCase));
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    /// <summary>A permission's state for the app.</summary>
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }
}

namespace Android.Net
{
    /// <summary>A URI as Android parses it.</summary>
    public class Uri : Java.Lang.Object
    {
        readonly System.Uri uri;

        Uri(System.Uri uri)
        {
            this.uri = uri;
        }

        /// <summary>
        /// In this stub System.Uri with UriKind.Absolute throws UriFormatException for a relative
        /// or malformed string; Android's Uri.parse does not validate and does not throw.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri(new System.Uri(uriString, UriKind.Absolute));

        public string Scheme => uri.Scheme;

        public string Host => uri.Host;

        /// <summary>The first decoded value of query parameter <paramref name="key"/>, or null.</summary>
        public string GetQueryParameter(string key)
        {
            foreach (var part in uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = part.Split('=', 2);
                if (System.Uri.UnescapeDataString(pair[0]) == key)
                    return pair.Length > 1 ? System.Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : "";
            }
            return null;
        }

        public override string ToString() => uri.OriginalString;
    }
}
