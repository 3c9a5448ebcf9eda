// Stand-in for Microsoft.AppCenter (AppCenter, Crashes, Analytics): what the app would send to App Center is written
// to standard error (the screen uses standard output) and kept in memory instead.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    /// <summary>Start-up of the App Center services.</summary>
    public static class AppCenter
    {
        /// <summary>Services started by <see cref="Start"/>.</summary>
        public static IReadOnlyList<Type> StartedServices { get; private set; } = new Type[0];

        /// <summary>User id attached to later reports.</summary>
        public static string UserId { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            StartedServices = services ?? new Type[0];
            Log("start " + string.Join(", ", StartedServices.Select(t => t.Name)));
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
            Log("user " + userId);
        }

        internal static void Log(string text)
        {
            Console.Error.WriteLine("[AppCenter] " + text);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>Handled-error reports.</summary>
    public class Crashes
    {
        static readonly List<Exception> errors = new List<Exception>();

        /// <summary>Errors reported so far (a copy).</summary>
        public static IReadOnlyList<Exception> Errors
        {
            get
            {
                lock (errors)
                    return errors.ToList();
            }
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            lock (errors)
                errors.Add(exception);
            var props = properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
            AppCenter.Log("error " + exception?.GetType().Name + ": " + exception?.Message + props);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>Usage events.</summary>
    public class Analytics
    {
        static readonly List<string> events = new List<string>();

        /// <summary>Names of the events tracked so far (a copy).</summary>
        public static IReadOnlyList<string> Events
        {
            get
            {
                lock (events)
                    return events.ToList();
            }
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (events)
                events.Add(name);
            var props = properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
            AppCenter.Log("event " + name + props);
        }
    }
}
