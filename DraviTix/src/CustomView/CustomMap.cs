/*
 * Extends a Google Maps view so that two bindable positions, a start and a destination, each drive
 * one labeled pin with its own embedded image and move the camera there at zoom 17. Setting either
 * property runs a static handler that removes the old pin with that label before adding the new
 * one. The pin images come from embedded resource streams in static fields that the constructor
 * loads, so a map must be constructed before any handler uses them. The camera helpers report
 * failures to App Center instead of throwing.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace DraviTix.CustomView
{
    public class CustomMap : Map
    {
        public static readonly BindableProperty StartPositionProperty = BindableProperty.Create(nameof(StartPosition),
            typeof(Position), typeof(CustomMap), null,
            BindingMode.TwoWay, propertyChanged: OnStartPositionChanged);

        public static readonly BindableProperty DestPositionProperty = BindableProperty.Create(nameof(DestPosition),
            typeof(Position), typeof(CustomMap), null,
            BindingMode.TwoWay, propertyChanged: OnDestPositionChanged);

        readonly Assembly assembly;
        /// <summary>
        /// These streams are static, so every instance shares them, and each new map reassigns
        /// both.
        /// </summary>
        static Stream startStream;
        static Stream destStream;

        public CustomMap()
        {
            assembly = typeof(CustomMap).GetTypeInfo().Assembly;
            startStream = assembly.GetManifestResourceStream("DraviTix.Resources.start_pin.png");
            destStream = assembly.GetManifestResourceStream("DraviTix.Resources.dest_pin.png");

            // Starts the camera at a fixed point at zoom 17, the same zoom the handlers and
            // MoveMapPosition use.
            InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(new Position(37.566675, 126.978422), 17);
        }

        static void OnStartPositionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var customMap = (CustomMap)bindable;
            if (customMap != null)
            {
                Position position = (Position)newValue;
                // Removing by label before adding keeps at most one start pin. The label is also
                // the lookup key, so the remove and the add must use the same text.
                customMap.Pins.Remove(customMap.Pins.FirstOrDefault(p => p.Label.Equals("출발지")));

                // A default position, with zero latitude and longitude, clears the pin without
                // adding a new one or moving the camera.
                if (position != default(Position))
                {
                    customMap.MoveCamera(CameraUpdateFactory.NewPositionZoom(position, 17));
                    customMap.Pins.Add(new Pin
                    {
                        Label = "출발지",
                        Position = position,
                        Icon = BitmapDescriptorFactory.FromStream(startStream)
                    });
                }
            }
        }

        static void OnDestPositionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var customMap = (CustomMap)bindable;
            if (customMap != null)
            {
                Position position = (Position)newValue;
                // Same remove-then-add step as the start handler, keyed on the destination label.
                customMap.Pins.Remove(customMap.Pins.FirstOrDefault(p => p.Label.Equals("도착지")));

                if (position != default(Position))
                {
                    customMap.MoveCamera(CameraUpdateFactory.NewPositionZoom(position, 17));
                    customMap.Pins.Add(new Pin
                    {
                        Label = "도착지",
                        Position = position,
                        Icon = BitmapDescriptorFactory.FromStream(destStream)
                    });
                }
            }
        }

        public Position StartPosition
        {
            get
            {
                return (Position)GetValue(StartPositionProperty);
            }
            set
            {
                SetValue(StartPositionProperty, value);
            }
        }

        public Position DestPosition
        {
            get
            {
                return (Position)GetValue(DestPositionProperty);
            }
            set
            {
                SetValue(DestPositionProperty, value);
            }
        }

        /// <summary>
        /// Fits the camera to the box spanning both positions with 50 units of padding. On Android
        /// it returns at once and leaves the camera as it is.
        /// </summary>
        public void StartDestCompleted()
        {
            if (Device.RuntimePlatform == Device.Android) return;

            try
            {
                Position[] positions = { StartPosition, DestPosition };
                this.MoveCamera(CameraUpdateFactory.NewBounds(Xamarin.Forms.GoogleMaps.Bounds.FromPositions(positions), 50));
            }
            catch (Exception ex)
            {
                // The error is logged to App Center and swallowed, so callers never see a failed
                // camera move.
                Crashes.TrackError(ex);
            }
        }

        public void MoveMapPosition(Position position)
        {
            try
            {
                this.MoveCamera(CameraUpdateFactory.NewPositionZoom(position, 17));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
