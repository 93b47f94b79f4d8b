/*
 * Android activity that shows a Google map of stored articles as coloured markers, filtered by a
 * category spinner. OnCreate sets up the action bar and layout, then adds or reuses the map
 * fragment. A timer polls SetupMapIfNeeded until the fragment yields a map, which is then centred
 * and zoomed once. Picking a spinner entry redraws the markers from the SQLite articles for the
 * app language. The button forgets the map so that it is centred again, and _map serves as the
 * "already set up" flag for both the timer and the button.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Locations;

using Android.Gms.Maps;
using Android.Gms.Maps.Model;

using JalbeNex;
using JalbeNex.Resources;
using JalbeNex.Helpers;
using JalbeNex.Models;

namespace FentaRo.Droid
{
	[Activity(Label = "FusedMapActivity")]
	public class FusedMapActivity : Activity
	{
		private Button ShowGreeceBtn;
		private SeekBar RadiusSlider;
		private Spinner spinner;

		string _locationProvider;
		/// <summary>
		/// Null until the fragment supplies a map; SetupMapIfNeeded treats null as meaning the map
		/// is not yet set up.
		/// </summary>
		GoogleMap _map;
		MapFragment _mapFragment;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			//Custom Action Bar
			ActionBar.Title = AppResources.ActionBarTitle;
			this.ActionBar.SetHomeButtonEnabled (true);
			this.ActionBar.SetDisplayHomeAsUpEnabled (true);
			ActionBar.SetBackgroundDrawable (new ColorDrawable (Color.ParseColor ("#2d7ccf")));

			// The layout must be set before InitMapFragment and the FindViewById calls, because
			// they look up views in it, including the map container.
			SetContentView (FentaRo.Droid.Resource.Layout.MapLayout);

			//Initialize the map component
			InitMapFragment();
			// Every 100 ms until SetupMapIfNeeded has the map and returns false.
			Xamarin.Forms.Device.StartTimer (TimeSpan.FromMilliseconds(100), SetupMapIfNeeded);

			PopulateSpinner();

			ShowGreeceBtn = FindViewById<Button> (FentaRo.Droid.Resource.Id.ShowGreece);
			ShowGreeceBtn.Click += ShowGreeceBtn_Click;

			RadiusSlider = FindViewById<SeekBar> (FentaRo.Droid.Resource.Id.RadiusSlider);
			RadiusSlider.ProgressChanged += RadiusSlider_ProgressChanged;

			InitializeLocationManager ();
		}

		#region LocationServices
		//Location Manager
		void InitializeLocationManager()
		{
		}

		public void OnConnected(Bundle bundle) 
		{
		}

		public void OnDisconnected(Bundle bundle)
		{
			System.Diagnostics.Debug.WriteLine ("Disconnected.");
		}

		public void OnConnectionFailed(Bundle bundle)
		{
			System.Diagnostics.Debug.WriteLine ("Connection failed.");
		}
	
		/// <summary>
		/// Only writes the position, as latitude then longitude, to the debug output.
		/// </summary>
		public void OnLocationChanged(Android.Locations.Location location)
		{
			System.Diagnostics.Debug.WriteLine (location.Latitude.ToString () + ", " + location.Longitude.ToString ());
		}

		#endregion

		//Slider Bar
		void RadiusSlider_ProgressChanged (object sender, SeekBar.ProgressChangedEventArgs e)
		{
			if (e.FromUser) {
			}
		}

		/// <summary>
		/// Turns slider steps into metres, 25 m per step from a 500 m base: 0 gives 500 and 4 gives
		/// 25 * 4 + 500 = 600.
		/// </summary>
		int ReturnRadiusFromSlider(int value)
		{
			if(value == 0)
			{
				return 500;
			}
			else
			{
				return 25 * value + 500;
			}				
		}

		void PopulateSpinner()
		{
			spinner = FindViewById<Spinner>(FentaRo.Droid.Resource.Id.spinner);
			spinner.ItemSelected += spinner_ItemSelected;

			// The entry "0" stands for all categories, and ShowMarkers checks for it; the other
			// entries are enum names that it parses back into type ids.
			string[] array = {"0",
				Constants.ReligiousTypes.Church.ToString (), 
				Constants.ReligiousTypes.Monastery.ToString (), 
				Constants.ReligiousTypes.Mosque.ToString ()};

			var spinnerArrayAdapter = new ArrayAdapter<String> (this, Android.Resource.Layout.SimpleSpinnerDropDownItem, array);
			spinnerArrayAdapter.SetDropDownViewResource (Android.Resource.Layout.SimpleSpinnerDropDownItem);
			spinner.Adapter = spinnerArrayAdapter;

		}


		void ShowGreeceBtn_Click(object sender, EventArgs e)
		{
			// Forgetting the map makes SetupMapIfNeeded centre it again.
			_map = null;
			// Each recentring adds another circle through SetRadius, drawn over the one from the
			// first setup unless ShowMarkers has cleared the map.
			SetupMapIfNeeded ();
		}

		void spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{

			var spinner = (Spinner)sender;
			// The selected item's text serves as both the category and the toast message.
			string toast = spinner.GetItemAtPosition(e.Position).ToString ();

			ShowMarkers (toast);

			Toast.MakeText(this, toast, ToastLength.Long).Show();
		}

		#region Markers
		//Draw markers for the articles of the selected category
		void ShowMarkers(string Category)
		{
			// Reads the map from the fragment itself rather than _map; while it is null nothing is
			// drawn, but the toast still shows.
			var map = _mapFragment.Map;

			float markercolour = 0;

			if (map != null) {

				// Clear removes earlier markers as well as the zoom circle added by SetRadius.
				map.Clear ();

				List<Articles> articles = new List<Articles>();

				if (Category != "0") 
				{
					// Enum.Parse turns the name back into the religious type, and its integer
					// value is the type id queried for the current language.
					articles = App.SQLiteDatabase.GetArticlesByType (AppResources.LanguageCode, 
						Convert.ToInt32 (Enum.Parse (typeof (Constants.ReligiousTypes), Category))).ToList<Articles>();
				}
				else
				{
					articles = App.SQLiteDatabase.GetArticles (AppResources.LanguageCode)
						.ToList<Articles>();
				}

				//Add markers
				foreach (Articles article in articles) {

					// An article of any other type keeps the hue of the article before it, or 0 if
					// it comes first.
					if (article.TypeId == (int)Constants.ReligiousTypes.Church) {
						markercolour = 180;
					} else if (article.TypeId == (int)Constants.ReligiousTypes.Monastery) {
						markercolour = 30;
					} else if (article.TypeId == (int)Constants.ReligiousTypes.Mosque) {
						markercolour = 000;
					}

					var markerOptions = new MarkerOptions ();
					// Parsed with the invariant culture, so the decimal separator does not depend
					// on the culture that Localize sets.
					markerOptions.SetPosition (new LatLng (Convert.ToDouble (article.Latitude, System.Globalization.CultureInfo.InvariantCulture), 
						Convert.ToDouble (article.Longtitude, System.Globalization.CultureInfo.InvariantCulture)));
					markerOptions.SetTitle (article.Title);
					// DefaultMarker takes a hue in degrees from 0 to 360.
					markerOptions.InvokeIcon (BitmapDescriptorFactory.DefaultMarker(markercolour));

					map.AddMarker (markerOptions);
				}
				
			}
		}
		#endregion

		#region Initialization

		// Initialize the Map Component
		bool SetupMapIfNeeded ()
		{
			// Sets the map up once it is obtained; true, which keeps the timer polling, until then.
			if (_map == null)
			{
				_map = _mapFragment.Map;
				if (_map != null)
				{
					_map.MyLocationEnabled = true;

					// Starts centred on Athens with about a 250 km radius in view.
					LatLng ll = new LatLng(Coordinates.AthensCenterLatitude, Coordinates.AthensCenterLongitude);
					CameraPosition.Builder builder = CameraPosition.InvokeBuilder();
					builder.Target(ll);
					// SetRadius draws a 250000 m circle and turns its radius into a zoom level,
					// which GetZoomLevel traces to 7.
					builder.Zoom(SetRadius (250000, ll));

					CameraPosition cameraPosition = builder.Build();

					CameraUpdate cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition);
					_map.MoveCamera(cameraUpdate);
				} 
			}

			return _map == null;
		}	

		//Set the radius of the map camera showing
		float SetRadius(int Meters, LatLng center)
		{
			// Needs _map to be set, so it is only reached after the null check in
			// SetupMapIfNeeded; the circle stays on the map until it is cleared.
			Circle  circle = _map.AddCircle(new CircleOptions().InvokeCenter(center).InvokeRadius(Meters).
				InvokeStrokeColor(1));

			circle.Visible = true;
			return GetZoomLevel (circle);
		}

		//Zoom level
		public float GetZoomLevel(Circle circle)
		{
			// A null circle gives zoom 0.
			float zoomLevel = 0;

			if (circle != null)
			{
				double radius = circle.Radius;

				double scale = radius / 500;
				// Each zoom step halves the scale, with 500 m at level 16: 250000 m gives a scale
				// of 500, log2 of about 8.97, 16 - 8.97 = 7.03, truncated to 7.
				zoomLevel =(int) (16 - System.Math.Log(scale) / System.Math.Log(2));
			}

			return zoomLevel ;
		}

		//Map fragment
		void InitMapFragment ()
		{
			// Looking the fragment up by tag first reuses one the FragmentManager already holds,
			// for example after the activity is recreated, instead of adding a second.
			_mapFragment = FragmentManager.FindFragmentByTag("map") as MapFragment;

			if (_mapFragment == null) 
			{
				var mapOptions = new GoogleMapOptions().
					InvokeMapType(GoogleMap.MapTypeNormal).
					InvokeZoomControlsEnabled(true).
					InvokeCompassEnabled (true);

				var fragTx = FragmentManager.BeginTransaction ();
				_mapFragment = MapFragment.NewInstance(mapOptions);
				// Added under the "map" tag that the lookup above searches for.
				fragTx.Add(FentaRo.Droid.Resource.Id.map, _mapFragment, "map");
				fragTx.Commit();
			}
		} 

		#endregion

		#region Overwritten Methods

		/// <summary>
		/// Both overrides just defer to the base Activity behaviour.
		/// </summary>
		public override bool OnNavigateUp()
		{		
			return base.OnNavigateUp();
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();
		}

		#endregion

	}

}
