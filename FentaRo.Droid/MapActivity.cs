/*
 * Shows a native Google map of religious sites, filtered by type and by distance from the user.
 * OnCreate adds the map fragment and polls until its map exists; it then centers on Athens and
 * draws the enabled pin types. Between resume and pause the location manager keeps
 * _currentLocation up to date. The filter button opens MapActivityFilters with the current
 * settings as a comma-separated string, and an Ok result is parsed back into the static fields and
 * the markers are redrawn. Tapping a marker's info window looks up its article in dict, opens the
 * Forms detail page and closes this activity.
 */
using Android.App;
using Android.OS;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using JalbeNex;
using JalbeNex.Helpers;
using Android.Widget;
using JalbeNex.Pages;
using Android.Content;
using Android.Runtime;
using Android.Graphics.Drawables;
using System;
using JalbeNex.Models;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using JalbeNex.Resources;

namespace FentaRo.Droid
{
    [Activity(Label = "MapActivity")]
    public class MapActivity : Android.App.Activity, ILocationListener
    {

        /// <summary>
        /// These are static, so the filter choices outlive this activity instance and are sent to
        /// the filter screen again the next time the map opens.
        /// </summary>
        public static bool ChurchPins = true;
        public static bool MonasteryPins = true;
        public static bool RestPins = true;
        /// <summary>
        /// Holds an index for ReturnKMFromIndex, not a distance; ShowMarkers applies no distance
        /// filter when this is 0 or less.
        /// </summary>
        public static int KM = Convert.ToInt32(JalbeNex.Helpers.Enums.MapKMIndex.None);

        /// <summary>
        /// Dictionary for every pin
        /// </summary>
        Dictionary<string, Articles> dict = new Dictionary<string, Articles>();

        ImageButton ShowGreeceBtn;
        SeekBar RadiusSlider;
        GoogleMap _map;
        MapFragment _mapFragment;
        Spinner spinner;
        /// <summary>
        /// Set from the last known fix in InitializeLocationManager and replaced on each update. It
        /// stays null when no fix exists, and then ShowMarkers draws pins without the distance
        /// check.
        /// </summary>
        Location _currentLocation;
        LocationManager _locationManager;
        string _locationProvider;


        #region ACTIVITY OVERRIDE

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            ActionBar.Title = AppResources.MainPageMapButtonText;
            ActionBar.SetHomeButtonEnabled(true);
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            ActionBar.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.ParseColor("#2d7ccf")));

            // Set our view from the "MapLayout" layout resource
            SetContentView(Resource.Layout.MapLayout);
            InitMapFragment();
            // Polled because the map fragment was just committed and its map may not exist yet;
            // SetupMapIfNeeded returns false once the map is set up, which stops the timer.
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(100), SetupMapIfNeeded);
            ShowGreeceBtn = FindViewById<ImageButton>(Resource.Id.ShowGreeceBtn);
            ShowGreeceBtn.Click += ShowGreeceBtn_Click;

            InitializeLocationManager();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                // The extra holds "churches,monasteries,rests,kmIndex", for example
                // "True,False,True,2", in the same order ShowGreeceBtn_Click sends as
                // InitialParameters. Any Ok result is parsed, since the filter screen is the only
                // activity started for a result here.
                string stringOfBooleans = data.GetStringExtra("parameter");
                string[] split = stringOfBooleans.Split(',');

                ChurchPins = Convert.ToBoolean(split[0]);
                MonasteryPins = Convert.ToBoolean(split[1]);
                RestPins = Convert.ToBoolean(split[2]);
                KM = Convert.ToInt32(split[3]);

                ShowMarkers(ChurchPins, MonasteryPins, RestPins, KM);
            }
        }

        /// <summary>
        /// Maps a distance index to meters: 0→5000, 1→10000, 2→50000, 3→100000. Any other index
        /// returns 0, and because ShowMarkers keeps only pins strictly closer than this value, no
        /// pin would pass.
        /// </summary>
        private int ReturnKMFromIndex(int x)
        {
            int val = 0;

            switch (x)
            {
                case 0: val = 5000; break;
                case 1: val = 10000; break;
                case 2: val = 50000; break;
                case 3: val = 100000; break;
            }

            return val;
        }


        #endregion




        #region GEOLOCATION


        /// <summary>
        /// First asks for a coarse-accuracy provider among the enabled ones. If network or GPS is
        /// enabled, that choice is overridden, preferring network, and _currentLocation is taken
        /// from that provider's last fix so distances work before any update arrives. If no
        /// provider is found, _locationProvider becomes empty, and OnResume checks for that before
        /// registering.
        /// </summary>
        void InitializeLocationManager()
        {
            _locationManager = (LocationManager)GetSystemService(LocationService);
            Criteria criteriaForLocationService = new Criteria
            {
                Accuracy = Accuracy.Coarse
            };

            string locationProvider = _locationManager.GetBestProvider(criteriaForLocationService, true);

            bool isGpsEnabled = _locationManager.IsProviderEnabled(LocationManager.GpsProvider);
            bool isNetworkEnabled = _locationManager.IsProviderEnabled(LocationManager.NetworkProvider);

            if (isGpsEnabled || isNetworkEnabled)
            {
                _currentLocation = _locationManager.GetLastKnownLocation(isNetworkEnabled ? LocationManager.NetworkProvider : LocationManager.GpsProvider);
                locationProvider = isNetworkEnabled ? LocationManager.NetworkProvider : LocationManager.GpsProvider;
            }

            if (locationProvider != null)
            {
                _locationProvider = locationProvider;
                _locationManager.RequestLocationUpdates(_locationProvider, 0, 0, this);
            }
            else
            {
                _locationProvider = string.Empty;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Re-registers every resume, when a provider was found.
            if (_locationProvider != string.Empty)
            {
                _locationManager.RequestLocationUpdates(_locationProvider, 0, 0, this);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Pairs with the registration in OnResume, so this listener gets no updates while
            // paused.
            _locationManager.RemoveUpdates(this);
        }

        /// <summary>
        /// Only stores the fix; markers are not redrawn here, so a new location affects the
        /// distance filter only on the next ShowMarkers call.
        /// </summary>
        public void OnLocationChanged(Location location)
        {
            _currentLocation = location;
        }

        public void OnProviderDisabled(string provider)
        {
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
        }

        void RadiusSlider_ProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            if (e.FromUser)
            {
                if (_currentLocation != null)
                {

                    LatLng position = new LatLng(_currentLocation.Latitude, _currentLocation.Longitude);

                    var builder = CameraPosition.InvokeBuilder();
                    builder.Target(position);

                    builder.Zoom(SetRadius(250000, position));


                    CameraPosition cameraPosition = builder.Build();
                    CameraUpdate cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition);

                    _map.MoveCamera(cameraUpdate);
                }
                else
                {
                    Toast.MakeText(this, AppResources.CantFindGPSAlert, ToastLength.Long).Show();
                }
            }
        }

        int ReturnRadiusFromSlider(int value)
        {
            if (value == 0) return 500;
            else return (25 * value) + 500;
        }

        #endregion

        #region MAP

        void ShowGreeceBtn_Click(object sender, EventArgs e)
        {
            // Sends the filters in the same "bool,bool,bool,int" order that OnActivityResult
            // splits; request code 0 is the only one used.
            var filIntent = new Intent(this, typeof(MapActivityFilters));
            filIntent.PutExtra("InitialParameters", ChurchPins.ToString() + "," +
                                                    MonasteryPins.ToString() + "," +
                                                    RestPins.ToString() + "," +
                                                    KM.ToString());
            StartActivityForResult(filIntent, 0);

        }

        private void ShowMarkers(bool churches, bool monasteries, bool rests, int km)
        {
            GoogleMap map = _mapFragment.Map;

            if (map != null)
            {
                // Clear removes every marker and also any circle drawn by SetRadius, so the circle
                // from map setup is gone once the markers are drawn.
                map.Clear();
                // Removing the handler before adding it keeps exactly one subscription, however
                // often the markers are redrawn.
                _map.InfoWindowClick -= _map_InfoWindowClick;
                _map.InfoWindowClick += _map_InfoWindowClick;

                List<Articles> LIST = new List<Articles>();

                if (churches)
                {
                    LIST.AddRange(App.SQLiteDatabase.GetArticlesByType(AppResources.LanguageCode, (int)Constants.ReligiousTypes.Church).ToList()); //add Churches
                }

                if (monasteries)
                {
                    LIST.AddRange(App.SQLiteDatabase.GetArticlesByType(AppResources.LanguageCode, (int)Constants.ReligiousTypes.Monastery).ToList()); //add Monasteries
                }

                if (rests)
                {
                    // The third flag loads articles of type Mosque.
                    LIST.AddRange(App.SQLiteDatabase.GetArticlesByType(AppResources.LanguageCode, (int)Constants.ReligiousTypes.Mosque).ToList()); //add Rests
                }


                foreach (var item in LIST) //for all
                {
                    var markerForChurch = new MarkerOptions();

                    // With a fix and an index above 0, a pin is kept only when it is closer than
                    // ReturnKMFromIndex(km) meters; for example km 2 keeps pins under 50000 m.
                    if (_currentLocation != null && km > 0) //if gps of user is on and km is greater than N(one)
                    {
                        // A blank coordinate counts as 0 in the distance calculation.
                        double latitude = 0;
                        double longitude = 0;

                        //find lat and long for destination and calculate the distance
                        if (!string.IsNullOrWhiteSpace(item.Longtitude))
                        {
                            longitude = double.Parse(item.Longtitude, CultureInfo.InvariantCulture);
                        }

                        if (!string.IsNullOrWhiteSpace(item.Latitude))
                        {
                            latitude = double.Parse(item.Latitude, CultureInfo.InvariantCulture);
                        }

                        var distance = HelperFunctions.GetDistance(_currentLocation.Longitude, _currentLocation.Latitude, longitude, latitude, 'K');

                        distance = distance * 1000; //because function returns kilometers, we multiply with 1000 to find meters

                        //----------------

                        if (distance < ReturnKMFromIndex(km))
                        {
                            markerForChurch.SetPosition(new LatLng(Convert.ToDouble(item.Latitude, CultureInfo.InvariantCulture),
                            Convert.ToDouble(item.Longtitude, CultureInfo.InvariantCulture)));
                            markerForChurch.SetTitle(item.Title);
                            markerForChurch.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.MarkerDrawable));
                            var marker = map.AddMarker(markerForChurch);
                            // Maps the new marker's id to its article, so the info-window handler
                            // can tell which site was tapped.
                            dict.Add(marker.Id, item);
                        }

                    }
                    else //if we can't find user's gps or km are N(one) visualize all the pins
                    {

                        markerForChurch.SetPosition(new LatLng(Convert.ToDouble(item.Latitude, CultureInfo.InvariantCulture),
                        Convert.ToDouble(item.Longtitude, CultureInfo.InvariantCulture)));
                        markerForChurch.SetTitle(item.Title);
                        markerForChurch.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.MarkerDrawable));
                        var marker = map.AddMarker(markerForChurch);
                        dict.Add(marker.Id, item);


                    }

                }


            }
        }

        /// <summary>
        /// Pushes the tapped article's detail page onto the navigation stack of the Forms main
        /// page, then finishes this activity so that page is what the user sees.
        /// </summary>
        async void _map_InfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            var current = Xamarin.Forms.Application.Current as JalbeNex.App;

            await current.MainPage.Navigation.PushAsync(new MySavedDestinationsInfoPage(dict[e.Marker.Id], true));

            this.Finish();
        }


        /// <summary>
        /// Setup map with view of greece
        /// </summary>
        /// <returns></returns>
        bool SetupMapIfNeeded()
        {
            if (_map == null)
            {
                _map = _mapFragment.Map;
                if (_map != null)
                {
                    _map.MyLocationEnabled = true;

                    LatLng position = new LatLng(Coordinates.AthensCenterLatitude, Coordinates.AthensCenterLongitude);

                    var builder = CameraPosition.InvokeBuilder();
                    builder.Target(position);

                    // A radius of 250000 m gives zoom 7 through GetZoomLevel: 16 − log2(500) ≈
                    // 7.03, which truncates to 7.
                    builder.Zoom(SetRadius(250000, position));


                    CameraPosition cameraPosition = builder.Build();
                    CameraUpdate cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition);

                    _map.MoveCamera(cameraUpdate);

                    _map.MyLocationButtonClick += _map_MyLocationButtonClick;


                    // Passing 0 as the distance index draws every enabled pin type with no
                    // distance filter, whatever KM holds.
                    ShowMarkers(ChurchPins, MonasteryPins, RestPins, 0);

                }

            }
            return _map == null;
        }

        private void _map_MyLocationButtonClick(object sender, GoogleMap.MyLocationButtonClickEventArgs e)
        {

            if (_map.MyLocation != null)
            {
                LatLng position = new LatLng(_map.MyLocation.Latitude, _map.MyLocation.Longitude);

                var builder = CameraPosition.InvokeBuilder();
                builder.Target(position);

                // Zooms to fit the selected distance; for example KM 1 gives 10000 m, 16 −
                // log2(20) ≈ 11.68, so zoom 11.
                builder.Zoom(SetRadius(ReturnKMFromIndex(KM), position));


                CameraPosition cameraPosition = builder.Build();
                CameraUpdate cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition);

                _map.MoveCamera(cameraUpdate);
            }
            else
            {
                Toast.MakeText(this, AppResources.CantFindGPSAlert, ToastLength.Long).Show();
            }
        }

        //metra
        float SetRadius(int Meters, LatLng center)
        {
            // Each call adds a visible circle to the map, with a radius in meters around center,
            // and derives the zoom from it. The circle stays until the map is cleared.
            Circle circle = _map.AddCircle(
                new CircleOptions()
                    .InvokeCenter(center)
                    .InvokeRadius(Meters)
                    .InvokeStrokeColor(1)
                );

            circle.Visible = true;

            return GetZoomLevel(circle);
        }

        /// <summary>
        /// Starts at zoom 16 for a 500 m radius and drops one level each time the radius doubles,
        /// then truncates toward zero. For example, 5000 m gives 16 − log2(10) ≈ 12.68, so 12. A
        /// null circle yields 0.
        /// </summary>
        public float GetZoomLevel(Circle circle)
        {
            float zoomLevel = 0;
            if (circle != null)
            {
                double radius = circle.Radius;
                double scale = radius / 500;
                zoomLevel = (int)(16 - Math.Log(scale) / Math.Log(2));
            }

            return zoomLevel;

        }

        void InitMapFragment()
        {
            // Reuses a fragment already registered under the tag "map", for example after the
            // activity is recreated, so a second map fragment is not added to the layout.
            _mapFragment = FragmentManager.FindFragmentByTag("map") as MapFragment;
            if (_mapFragment == null)
            {
                GoogleMapOptions mapOptions = new GoogleMapOptions()
                    .InvokeMapType(GoogleMap.MapTypeNormal)
                    .InvokeZoomControlsEnabled(true)
                    .InvokeCompassEnabled(true)
                    .InvokeCompassEnabled(true)
                    .InvokeRotateGesturesEnabled(true);

                FragmentTransaction fragTx = FragmentManager.BeginTransaction();
                _mapFragment = MapFragment.NewInstance(mapOptions);
                fragTx.Add(Resource.Id.map, _mapFragment, "map");
                fragTx.Commit();
            }
        }

        #endregion
        /// <summary>
        /// Closes this activity when the action bar's up button, enabled in OnCreate, is pressed.
        /// </summary>
        public override bool OnNavigateUp()
        {
            Finish();
            return base.OnNavigateUp();
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }
    }
}
