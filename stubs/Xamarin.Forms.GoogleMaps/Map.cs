// Stand-in for Xamarin.Forms.GoogleMaps (Map, Pin, Position, Bounds, CameraUpdateFactory, BitmapDescriptorFactory,
// UiSettings) and Xamarin.FormsGoogleMaps.Init: a plain view that keeps its pins and camera and raises the camera
// events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin
{
    /// <summary>Platform start-up of the map library.</summary>
    public static class FormsGoogleMaps
    {
        /// <summary>True once the platform head called <see cref="Init"/>.</summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>Called by the Android head with its activity and saved state (any objects here).</summary>
        public static void Init(object activity, object bundle)
        {
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>A point on the earth in degrees.</summary>
    public struct Position : IEquatable<Position>
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public bool Equals(Position other)
        {
            return Latitude == other.Latitude && Longitude == other.Longitude;
        }

        public override bool Equals(object obj)
        {
            return obj is Position other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Latitude, Longitude);
        }

        public static bool operator ==(Position left, Position right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Position left, Position right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return $"{Latitude}, {Longitude}";
        }
    }

    /// <summary>The rectangle spanned by south-west and north-east corners.</summary>
    public sealed class Bounds
    {
        public Bounds(Position southWest, Position northEast)
        {
            SouthWest = southWest;
            NorthEast = northEast;
        }

        public Position SouthWest { get; }

        public Position NorthEast { get; }

        public Position Center => new Position((SouthWest.Latitude + NorthEast.Latitude) / 2, (SouthWest.Longitude + NorthEast.Longitude) / 2);

        /// <summary>The smallest bounds holding every position.</summary>
        public static Bounds FromPositions(IEnumerable<Position> positions)
        {
            var list = positions.ToList();
            return new Bounds(new Position(list.Min(p => p.Latitude), list.Min(p => p.Longitude)), new Position(list.Max(p => p.Latitude), list.Max(p => p.Longitude)));
        }
    }

    /// <summary>A pin icon, kept as the bytes it was made from.</summary>
    public sealed class BitmapDescriptor
    {
        internal BitmapDescriptor(string id, byte[] data)
        {
            Id = id;
            Data = data;
        }

        public string Id { get; }

        public byte[] Data { get; }
    }

    /// <summary>Makes pin icons.</summary>
    public static class BitmapDescriptorFactory
    {
        /// <summary>Reads the image out of the stream (a null stream gives an empty icon).</summary>
        public static BitmapDescriptor FromStream(Stream stream, string id = null)
        {
            var data = new MemoryStream();
            stream?.CopyTo(data);
            return new BitmapDescriptor(id ?? Guid.NewGuid().ToString(), data.ToArray());
        }
    }

    /// <summary>A marker on the map.</summary>
    public class Pin
    {
        public string Label { get; set; }

        public Position Position { get; set; }

        public BitmapDescriptor Icon { get; set; }
    }

    /// <summary>A camera move: to a point (zoom kept when null) or to frame bounds.</summary>
    public sealed class CameraUpdate
    {
        internal CameraUpdate(Position position, double? zoom, Bounds bounds, int padding)
        {
            Position = position;
            Zoom = zoom;
            Bounds = bounds;
            Padding = padding;
        }

        public Position Position { get; }

        public double? Zoom { get; }

        public Bounds Bounds { get; }

        public int Padding { get; }
    }

    /// <summary>Makes camera moves.</summary>
    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewPosition(Position position)
        {
            return new CameraUpdate(position, null, null, 0);
        }

        public static CameraUpdate NewPositionZoom(Position position, double zoom)
        {
            return new CameraUpdate(position, zoom, null, 0);
        }

        public static CameraUpdate NewBounds(Bounds bounds, int padding)
        {
            return new CameraUpdate(bounds.Center, null, bounds, padding);
        }
    }

    /// <summary>Where the camera looks.</summary>
    public sealed class CameraPosition
    {
        public CameraPosition(Position target, double zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public Position Target { get; }

        public double Zoom { get; }
    }

    /// <summary>Camera came to rest.</summary>
    public sealed class CameraIdledEventArgs : EventArgs
    {
        internal CameraIdledEventArgs(CameraPosition position)
        {
            Position = position;
        }

        public CameraPosition Position { get; }
    }

    /// <summary>Camera started to move; IsGesture when the user dragged the map.</summary>
    public sealed class CameraMoveStartedEventArgs : EventArgs
    {
        internal CameraMoveStartedEventArgs(bool isGesture)
        {
            IsGesture = isGesture;
        }

        public bool IsGesture { get; }
    }

    /// <summary>The map was tapped at <see cref="Point"/>.</summary>
    public sealed class MapClickedEventArgs : EventArgs
    {
        internal MapClickedEventArgs(Position point)
        {
            Point = point;
        }

        public Position Point { get; }
    }

    /// <summary>Result of a camera move.</summary>
    public enum AnimationStatus
    {
        Canceled,
        Finished
    }

    /// <summary>User interface switches of the map.</summary>
    public sealed class UiSettings
    {
        public bool ZoomControlsEnabled { get; set; } = true;
    }

    /// <summary>
    /// The map: pins, the camera and its events. A camera move raises CameraMoveStarted, then
    /// places the camera and raises CameraIdled; <see cref="SendCameraMove"/> is a user's drag and
    /// <see cref="SendMapClicked"/> a user's tap.
    /// </summary>
    public class Map : View
    {
        public static readonly BindableProperty InitialCameraUpdateProperty = BindableProperty.Create(nameof(InitialCameraUpdate), typeof(CameraUpdate), typeof(Map), propertyChanged: (b, o, n) => ((Map)b).Place((CameraUpdate)n));

        public Map()
        {
            CameraPosition = new CameraPosition(default(Position), 2);
        }

        public event EventHandler<CameraMoveStartedEventArgs> CameraMoveStarted;

        public event EventHandler<CameraIdledEventArgs> CameraIdled;

        public event EventHandler<MapClickedEventArgs> MapClicked;

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public UiSettings UiSettings { get; } = new UiSettings();

        /// <summary>Camera before the map is first shown.</summary>
        public CameraUpdate InitialCameraUpdate
        {
            get => (CameraUpdate)GetValue(InitialCameraUpdateProperty);
            set => SetValue(InitialCameraUpdateProperty, value);
        }

        /// <summary>Where the camera looks now.</summary>
        public CameraPosition CameraPosition { get; private set; }

        /// <summary>The last camera move asked for.</summary>
        public CameraUpdate LastCameraUpdate { get; private set; }

        public Task<AnimationStatus> MoveCamera(CameraUpdate cameraUpdate)
        {
            Move(cameraUpdate, false);
            return Task.FromResult(AnimationStatus.Finished);
        }

        /// <summary>A drag by the user that leaves the camera on <paramref name="target"/>.</summary>
        public void SendCameraMove(Position target)
        {
            Move(CameraUpdateFactory.NewPosition(target), true);
        }

        /// <summary>A tap by the user on <paramref name="point"/>.</summary>
        public void SendMapClicked(Position point)
        {
            MapClicked?.Invoke(this, new MapClickedEventArgs(point));
        }

        void Move(CameraUpdate update, bool isGesture)
        {
            CameraMoveStarted?.Invoke(this, new CameraMoveStartedEventArgs(isGesture));
            Place(update);
            CameraIdled?.Invoke(this, new CameraIdledEventArgs(CameraPosition));
        }

        void Place(CameraUpdate update)
        {
            if (update == null)
                return;
            LastCameraUpdate = update;
            CameraPosition = new CameraPosition(update.Position, update.Zoom ?? CameraPosition.Zoom);
        }
    }
}
