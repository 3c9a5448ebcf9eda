// Stand-in for Xamarin.Essentials (Launcher, Share, PhoneDialer, Clipboard, Vibration, HapticFeedback, Geolocation,
// Permissions, Contacts): what the device would do is recorded and written to the console; the location is
// settable and the address book is contacts.json in the device data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>A device feature this device lacks.</summary>
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException()
        {
        }

        public FeatureNotSupportedException(string message)
            : base(message)
        {
        }
    }

    /// <summary>Opens URIs in other apps (recorded and printed).</summary>
    public static class Launcher
    {
        /// <summary>The last URI opened.</summary>
        public static Uri LastOpened { get; private set; }

        public static Task OpenAsync(Uri uri)
        {
            LastOpened = uri;
            Console.WriteLine("[Launcher] 열기: " + uri);
            return Task.CompletedTask;
        }
    }

    /// <summary>A file to share.</summary>
    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    /// <summary>A request to share a file.</summary>
    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    /// <summary>The system share sheet (recorded and printed).</summary>
    public static class Share
    {
        /// <summary>The last share request.</summary>
        public static ShareFileRequest LastRequest { get; private set; }

        public static Task RequestAsync(ShareFileRequest request)
        {
            LastRequest = request;
            Console.WriteLine("[Share] " + request.Title + ": " + request.File?.FullPath);
            return Task.CompletedTask;
        }
    }

    /// <summary>The phone app (the number dialled is recorded and printed).</summary>
    public static class PhoneDialer
    {
        public static string LastNumber { get; private set; }

        public static void Open(string number)
        {
            LastNumber = number;
            Console.WriteLine("[PhoneDialer] 전화: " + number);
        }
    }

    /// <summary>The system clipboard (text only).</summary>
    public static class Clipboard
    {
        static string text;

        public static bool HasText => !string.IsNullOrEmpty(text);

        public static Task SetTextAsync(string value)
        {
            text = value;
            return Task.CompletedTask;
        }

        public static Task<string> GetTextAsync()
        {
            return Task.FromResult(text);
        }
    }

    /// <summary>The vibrator (how often it ran is counted).</summary>
    public static class Vibration
    {
        public static int Count { get; private set; }

        public static void Vibrate(double duration)
        {
            Count++;
        }
    }

    /// <summary>Kinds of haptic feedback.</summary>
    public enum HapticFeedbackType
    {
        Click,
        LongPress
    }

    /// <summary>Haptic feedback (how often it ran is counted).</summary>
    public static class HapticFeedback
    {
        public static int Count { get; private set; }

        public static void Perform(HapticFeedbackType type = HapticFeedbackType.Click)
        {
            Count++;
        }
    }

    /// <summary>Wanted accuracy of a location fix.</summary>
    public enum GeolocationAccuracy
    {
        Default,
        Lowest,
        Low,
        Medium,
        High,
        Best
    }

    /// <summary>A request for a location fix.</summary>
    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    /// <summary>A location fix.</summary>
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    /// <summary>The device's position: Seoul City Hall unless set (null plays "no fix").</summary>
    public static class Geolocation
    {
        public static Location Current { get; set; } = new Location(37.566675, 126.978422);

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            var current = Current;
            return Task.FromResult(current == null ? null : new Location(current.Latitude, current.Longitude));
        }
    }

    /// <summary>State of a permission.</summary>
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    /// <summary>Runtime permissions; every one answers <see cref="Status"/> (Granted unless set).</summary>
    public static class Permissions
    {
        public static PermissionStatus Status { get; set; } = PermissionStatus.Granted;

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().CheckStatusAsync();
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().RequestAsync();
        }

        /// <summary>A permission.</summary>
        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync()
            {
                return Task.FromResult(Status);
            }

            public virtual Task<PermissionStatus> RequestAsync()
            {
                return Task.FromResult(Status);
            }
        }

        /// <summary>Reading the address book.</summary>
        public class ContactsRead : BasePermission
        {
        }
    }

    /// <summary>A phone number of a contact.</summary>
    public class ContactPhone
    {
        public ContactPhone(string phoneNumber)
        {
            PhoneNumber = phoneNumber;
        }

        public string PhoneNumber { get; }
    }

    /// <summary>An address book entry.</summary>
    public class Contact
    {
        public string DisplayName { get; set; }

        public string GivenName { get; set; }

        public string FamilyName { get; set; }

        public List<ContactPhone> Phones { get; set; } = new List<ContactPhone>();
    }

    /// <summary>
    /// The address book: contacts.json in the device data folder, a list of
    /// { "DisplayName", "GivenName", "FamilyName", "Phones": [ "010-…" ] }. Picking asks
    /// <see cref="PickHandler"/> (the screen), by default the first contact; none picked is null.
    /// </summary>
    public static class Contacts
    {
        class Entry
        {
            public string DisplayName { get; set; }

            public string GivenName { get; set; }

            public string FamilyName { get; set; }

            public List<string> Phones { get; set; } = new List<string>();
        }

        /// <summary>Lets the user choose from the address book; returns null when nothing is chosen.</summary>
        public static Func<IReadOnlyList<Contact>, Task<Contact>> PickHandler { get; set; } = list => Task.FromResult(list.FirstOrDefault());

        public static Task<Contact> PickContactAsync()
        {
            var path = Path.Combine(FileSystem.AppDataDirectory, "contacts.json");
            var entries = File.Exists(path) ? JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(path)) : new List<Entry>();
            var contacts = entries.Select(e => new Contact
            {
                DisplayName = e.DisplayName,
                GivenName = e.GivenName,
                FamilyName = e.FamilyName,
                Phones = (e.Phones ?? new List<string>()).Select(p => new ContactPhone(p)).ToList()
            }).ToList();
            return PickHandler(contacts);
        }
    }
}
