// Part of the stand-in device: Android.Locations. The device has a GPS and a network provider,
// both off until a test gives the device a location (Handset.SetLocation).
using System.Collections.Generic;
using Android.OS;

namespace Android.Locations
{
    public class Location
    {
        internal Location(string provider, double latitude, double longitude)
        {
            Provider = provider;
            Latitude = latitude;
            Longitude = longitude;
        }

        public string Provider { get; }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public enum Accuracy
    {
        Fine = 1,
        Coarse = 2
    }

    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2
    }

    public class Criteria
    {
        public Accuracy Accuracy { get; set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);

        void OnProviderDisabled(string provider);

        void OnProviderEnabled(string provider);

        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class LocationManager
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        readonly List<KeyValuePair<string, ILocationListener>> listeners = new List<KeyValuePair<string, ILocationListener>>();
        double latitude, longitude;

        internal LocationManager()
        {
        }

        /// <summary>
        /// Whether the device has been given a location: then both providers are on.
        /// </summary>
        internal bool On { get; private set; }

        public bool IsProviderEnabled(string provider)
        {
            return On && (provider == GpsProvider || provider == NetworkProvider);
        }

        /// <summary>
        /// GPS for fine accuracy, the network for coarse; null when the wanted one is off and
        /// enabledOnly is set.
        /// </summary>
        public string GetBestProvider(Criteria criteria, bool enabledOnly)
        {
            string provider = criteria != null && criteria.Accuracy == Accuracy.Fine ? GpsProvider : NetworkProvider;
            return enabledOnly && !IsProviderEnabled(provider) ? null : provider;
        }

        public Location GetLastKnownLocation(string provider)
        {
            return IsProviderEnabled(provider) ? new Location(provider, latitude, longitude) : null;
        }

        /// <summary>
        /// As on Android, a provider the device does not have is refused.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            if (provider != GpsProvider && provider != NetworkProvider)
            {
                throw new System.ArgumentException("invalid provider: " + provider);
            }
            listeners.RemoveAll(l => l.Value == listener && l.Key == provider);
            listeners.Add(new KeyValuePair<string, ILocationListener>(provider, listener));
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            listeners.RemoveAll(l => l.Value == listener);
        }

        /// <summary>
        /// The device learns where it is: providers on, listeners of both providers told.
        /// </summary>
        internal void Set(double latitude, double longitude)
        {
            bool wasOn = On;
            this.latitude = latitude;
            this.longitude = longitude;
            On = true;
            foreach (var l in listeners.ToArray())
            {
                if (l.Key == GpsProvider || l.Key == NetworkProvider)
                {
                    if (!wasOn)
                    {
                        l.Value.OnProviderEnabled(l.Key);
                    }
                    l.Value.OnLocationChanged(new Location(l.Key, latitude, longitude));
                }
            }
        }

        internal void Clear()
        {
            bool wasOn = On;
            On = false;
            foreach (var l in listeners.ToArray())
            {
                if (wasOn && (l.Key == GpsProvider || l.Key == NetworkProvider))
                {
                    l.Value.OnProviderDisabled(l.Key);
                }
            }
        }

        internal void Reset()
        {
            On = false;
            listeners.Clear();
        }

        internal Location Current => On ? new Location(GpsProvider, latitude, longitude) : null;
    }
}
