// Part of the stand-in device: Google Play services maps (Android.Gms.Maps, .Model). The map draws
// nothing: it records its markers (with ids), circles and camera, and raises InfoWindowClick when
// the device's user taps a marker's info window.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Locations;
using Handheld;

namespace Android.Gms.Maps
{
    using Android.Gms.Maps.Model;

    public class GoogleMapOptions
    {
        public int MapType { get; private set; } = GoogleMap.MapTypeNormal;

        /// <summary>
        /// Both default to false here, while in the Maps library the zoom controls and the compass
        /// are on unless turned off.
        /// </summary>
        public bool ZoomControlsEnabled { get; private set; }

        public bool CompassEnabled { get; private set; }

        public bool RotateGesturesEnabled { get; private set; } = true;

        public GoogleMapOptions InvokeMapType(int mapType)
        {
            MapType = mapType;
            return this;
        }

        public GoogleMapOptions InvokeZoomControlsEnabled(bool enabled)
        {
            ZoomControlsEnabled = enabled;
            return this;
        }

        public GoogleMapOptions InvokeCompassEnabled(bool enabled)
        {
            CompassEnabled = enabled;
            return this;
        }

        public GoogleMapOptions InvokeRotateGesturesEnabled(bool enabled)
        {
            RotateGesturesEnabled = enabled;
            return this;
        }
    }

    /// <summary>
    /// A fragment holding a map; the map exists once the fragment is in a shown activity.
    /// </summary>
    public class MapFragment : Fragment
    {
        GoogleMap map;
        bool shown;

        MapFragment(GoogleMapOptions options)
        {
            Options = options;
        }

        public GoogleMapOptions Options { get; }

        public static MapFragment NewInstance(GoogleMapOptions options)
        {
            return new MapFragment(options);
        }

        public GoogleMap Map
        {
            get
            {
                if (map == null && shown)
                {
                    map = new GoogleMap(Options);
                }
                return map;
            }
        }

        internal override void OnShown()
        {
            shown = true;
        }
    }

    public class GoogleMap
    {
        public const int MapTypeNormal = 1;

        readonly List<Marker> markers = new List<Marker>();
        readonly List<Circle> circles = new List<Circle>();
        int nextMarker;

        internal GoogleMap(GoogleMapOptions options)
        {
            MapType = options.MapType;
        }

        public int MapType { get; }

        public bool MyLocationEnabled { get; set; }

        /// <summary>
        /// Where the device is, when the my-location layer is on and the device knows.
        /// </summary>
        public Location MyLocation => MyLocationEnabled ? Phone.LocationManager.Current : null;

        /// <summary>
        /// The markers on the map now.
        /// </summary>
        public IReadOnlyList<Marker> Markers => markers;

        /// <summary>
        /// The circles on the map now.
        /// </summary>
        public IReadOnlyList<Circle> Circles => circles;

        /// <summary>
        /// Where the camera was last moved to (null before the first move).
        /// </summary>
        public CameraPosition CameraPosition { get; private set; }

        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

        public event EventHandler<MyLocationButtonClickEventArgs> MyLocationButtonClick;

        /// <summary>
        /// A marker set up with no position is kept here with a null one, while the Maps library
        /// rejects it.
        /// </summary>
        public Marker AddMarker(MarkerOptions options)
        {
            // Marker ids go on counting across Clear, as Google's do.
            var marker = new Marker("m" + nextMarker++, options);
            markers.Add(marker);
            return marker;
        }

        public Circle AddCircle(CircleOptions options)
        {
            var circle = new Circle(options);
            circles.Add(circle);
            return circle;
        }

        public void Clear()
        {
            markers.Clear();
            circles.Clear();
        }

        public void MoveCamera(CameraUpdate update)
        {
            CameraPosition = update.Position;
        }

        internal void TapInfoWindow(Marker marker)
        {
            InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(marker));
        }

        internal void TapMyLocationButton()
        {
            MyLocationButtonClick?.Invoke(this, new MyLocationButtonClickEventArgs());
        }

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker)
            {
                Marker = marker;
            }

            public Marker Marker { get; }
        }

        public class MyLocationButtonClickEventArgs : EventArgs
        {
        }
    }

    public class CameraUpdate
    {
        internal CameraUpdate(CameraPosition position)
        {
            Position = position;
        }

        internal CameraPosition Position { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition)
        {
            return new CameraUpdate(cameraPosition);
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng
    {
        public LatLng(double latitude, double longitude)
        {
            // Both values are kept as given. The Maps library clamps the latitude to -90..90,
            // wraps the longitude into -180..180 and compares two LatLng by value, while this
            // class keeps reference Equals.
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "lat/lng: ({0},{1})", Latitude, Longitude);
        }
    }

    public class CameraPosition
    {
        CameraPosition(LatLng target, float zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public LatLng Target { get; }

        public float Zoom { get; }

        public static Builder InvokeBuilder()
        {
            return new Builder();
        }

        public class Builder
        {
            LatLng target;
            float zoom;

            public Builder Target(LatLng location)
            {
                target = location;
                return this;
            }

            public Builder Zoom(float value)
            {
                zoom = value;
                return this;
            }

            public CameraPosition Build()
            {
                return new CameraPosition(target, zoom);
            }
        }
    }

    /// <summary>
    /// A marker icon: one of the app's drawables, or the default pin in a hue.
    /// </summary>
    public class BitmapDescriptor
    {
        internal BitmapDescriptor(int resourceId, float? hue)
        {
            ResourceId = resourceId;
            Hue = hue;
        }

        public int ResourceId { get; }

        public float? Hue { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId)
        {
            return new BitmapDescriptor(resourceId, null);
        }

        public static BitmapDescriptor DefaultMarker(float hue)
        {
            return new BitmapDescriptor(0, hue);
        }
    }

    public class MarkerOptions
    {
        internal LatLng Position;
        internal string Title;
        internal BitmapDescriptor Icon;

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }

        public MarkerOptions InvokeIcon(BitmapDescriptor icon)
        {
            return SetIcon(icon);
        }
    }

    public class Marker
    {
        internal Marker(string id, MarkerOptions options)
        {
            Id = id;
            Position = options.Position;
            Title = options.Title;
            Icon = options.Icon;
        }

        public string Id { get; }

        public LatLng Position { get; }

        public string Title { get; }

        public BitmapDescriptor Icon { get; }
    }

    public class CircleOptions
    {
        internal LatLng Center;
        internal double Radius;
        /// <summary>
        /// A stroke color that is never set stays 0, fully transparent, where the Maps library
        /// draws black by default.
        /// </summary>
        internal int StrokeColor;

        public CircleOptions InvokeCenter(LatLng center)
        {
            Center = center;
            return this;
        }

        public CircleOptions InvokeRadius(double radius)
        {
            Radius = radius;
            return this;
        }

        public CircleOptions InvokeStrokeColor(int color)
        {
            StrokeColor = color;
            return this;
        }
    }

    public class Circle
    {
        internal Circle(CircleOptions options)
        {
            Center = options.Center;
            Radius = options.Radius;
            StrokeColor = options.StrokeColor;
            Visible = true;
        }

        public LatLng Center { get; }

        public double Radius { get; }

        public int StrokeColor { get; }

        public bool Visible { get; set; }
    }
}
