/*
 * Checks the Android map screens opened from the home tile: when they open, the pins they place,
 * where the camera sits, the filter dialog, and the link from a pin to its article. Start resets
 * the MapActivity static fields before each app start, since they outlive the activity. Pins reads
 * marker titles sorted, so the order markers were added does not matter. The device location is
 * set and cleared through Handset, using the two constant pairs as places.
 */
using System.Linq;
using Connectivity.Plugin;
using FentaRo.Droid;
using Handheld;
using JalbeNex.Models;
using JalbeNex.Pages;
using JalbeNex.Resources;
using Xunit;

namespace Tests
{
    public class MapTests
    {
        /// <summary>
        /// Device positions: the first is within 10 km of the Daphni and Fethiye pins, the second
        /// is the Saint Demetrius pin's own position.
        /// </summary>
        const double AthensLat = 37.976667, AthensLng = 23.728056;
        const double ThessalonikiLat = 40.639444, ThessalonikiLng = 22.948056;

        /// <summary>
        /// The map's filter lives in static fields; a new process starts with them as declared.
        /// </summary>
        static void Start()
        {
            // Turns all three pin kinds on and sets KM to 0 before the start, so no earlier test's
            // values change which pins are drawn.
            MapActivity.ChurchPins = MapActivity.MonasteryPins = MapActivity.RestPins = true;
            MapActivity.KM = 0;
            TestApp.Start();
        }

        static void OpenMap()
        {
            Handset.Tap("MapDestinationGrid");
            Assert.IsType<MapActivity>(Handset.TopActivity);
        }

        static string[] Pins()
        {
            // Titles sorted, so comparisons don't depend on the order markers were added.
            return Handset.Map.Markers.Select(m => m.Title).OrderBy(t => t).ToArray();
        }

        static void Filter(bool churches, string km)
        {
            // Opens the filter dialog, sets the church box and the distance spinner, then applies;
            // Category2 is left as it is.
            Handset.Click("ShowGreeceBtn");
            Handset.Check("Category1", churches);
            Handset.Pick("Kilometer", km);
            Handset.Click("Apply");
        }

        [Fact]
        public void TheHomeMapTileOpensTheMapOnlyOnline()
        {
            Start();
            CrossConnectivity.Current.IsConnected = false;
            Handset.Tap("MapDestinationGrid");
            // Offline, the tile shows the connectivity alert and the main activity stays on top.
            Assert.Equal(AppResources.NoConnectivityAlertTitle, Handset.Dialog?.Title);
            Handset.Press(AppResources.NoConnectivityAlertOK);
            Assert.IsType<MainActivity>(Handset.TopActivity);

            CrossConnectivity.Current.IsConnected = true;
            OpenMap();
            Assert.Equal(AppResources.MainPageMapButtonText, Handset.TopActivity.ActionBar.Title);
        }

        [Fact]
        public void TheMapShowsAPinForEachArticleInTheLanguageCentredOnAthens()
        {
            Start();
            // Storing el as the language and restarting makes the map load the Greek titles.
            Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.UpdateApplicationSetting(new ApplicationSettings { ID = "LanguageCode", Description = "el" }));
            TestApp.Restart();
            OpenMap();

            var map = Handset.Map;
            // The camera starts on a fixed point near Athens at zoom 7, not on the device.
            Assert.Equal(37.9837, map.CameraPosition.Target.Latitude);
            Assert.Equal(23.7293, map.CameraPosition.Target.Longitude);
            Assert.Equal(7, map.CameraPosition.Zoom);
            Assert.Equal(new[] { "Άγιος Δημήτριος", "Μονή Δαφνίου", "Μονή Μεγάλου Μετεώρου", "Παναγία Εκατονταπυλιανή", "Παναγία Καπνικαρέα", "Φετιχιέ Τζαμί" }, Pins());
            var dimitrios = map.Markers.Single(m => m.Title == "Άγιος Δημήτριος");
            Assert.Equal(ThessalonikiLat, dimitrios.Position.Latitude);
            Assert.Equal(ThessalonikiLng, dimitrios.Position.Longitude);
            // Every marker uses the same drawable.
            Assert.All(map.Markers, m => Assert.Equal(Resource.Drawable.MarkerDrawable, m.Icon.ResourceId));
        }

        [Fact]
        public void TheFiltersRedrawTheChosenTypesWithinTheChosenDistance()
        {
            Start();
            Handset.SetLocation(AthensLat, AthensLng);
            OpenMap();
            Assert.Equal(6, Pins().Length);

            // Daphni is 9 km from Athens, Meteora far off.
            Filter(false, "10");
            Assert.IsType<MapActivity>(Handset.TopActivity);
            // With churches off and a 10 km limit, only the two non-church places near the device
            // remain.
            Assert.Equal(new[] { "Daphni Monastery", "Fethiye Mosque" }, Pins());

            Handset.Click("ShowGreeceBtn");
            Assert.False(Handset.View<Android.Widget.CheckBox>("Category1").Checked);
            Assert.True(Handset.View<Android.Widget.CheckBox>("Category2").Checked);
            // The dialog reopens with the applied choices.
            Assert.Equal("10", Handset.View<Android.Widget.Spinner>("Kilometer").SelectedItem);
            Handset.Check("Category2", false);
            Handset.Click("Cancel");
            // Cancel discards the unchecked box and leaves the pins as they were.
            Assert.Equal(new[] { "Daphni Monastery", "Fethiye Mosque" }, Pins());

            // Reopened, the map keeps the types; its first draw ignores the distance.
            Handset.Up();
            OpenMap();
            // Meteora returns while churches stay hidden.
            Assert.Equal(new[] { "Daphni Monastery", "Fethiye Mosque", "Monastery of Great Meteoron" }, Pins());
        }

        [Fact]
        public void MyLocationZoomsToTheDeviceAndTheMapFollowsItWhileShown()
        {
            Start();
            Handset.SetLocation(AthensLat, AthensLng);
            OpenMap();
            Handset.ClearLocation();
            Handset.TapMyLocationButton();
            // With no known location, My Location shows a toast and leaves the camera on its start
            // point.
            Assert.Equal(AppResources.CantFindGPSAlert, Handset.Toasts.Last());
            Assert.Equal(37.9837, Handset.Map.CameraPosition.Target.Latitude);

            Handset.SetLocation(ThessalonikiLat, ThessalonikiLng);
            Handset.TapMyLocationButton();
            var camera = Handset.Map.CameraPosition;
            Assert.Equal(ThessalonikiLat, camera.Target.Latitude);
            Assert.Equal(ThessalonikiLng, camera.Target.Longitude);
            // A known location moves the camera there at zoom 12.
            Assert.Equal(12, camera.Zoom);

            // The filters pause the map: a move then is not heard.
            Handset.Click("ShowGreeceBtn");
            Handset.SetLocation(AthensLat, AthensLng);
            Handset.Pick("Kilometer", "10");
            Handset.Click("Apply");
            // Applying the 10 km filter keeps only the Saint Demetrius pin near the earlier
            // position, so the move made while the dialog was open went unheard.
            Assert.Equal(new[] { "Church of Saint Demetrius" }, Pins());
        }

        [Fact]
        public void TheFusedMapOpensCentredOnAthensWithTheStoredArticles()
        {
            Start();
            // Starts the fused map straight from the top activity, then runs until idle so it has
            // drawn before the checks.
            Handset.OnMain(() => Handset.TopActivity.StartActivity(new Android.Content.Intent(Handset.TopActivity, typeof(FusedMapActivity))));
            Handset.RunUntilIdle();

            Assert.IsType<FusedMapActivity>(Handset.TopActivity);
            Assert.Equal(37.9837, Handset.Map.CameraPosition.Target.Latitude);
            Assert.Equal(6, Pins().Length);
        }

        [Fact]
        public void APinsInfoWindowOpensItsArticleAndBackReturnsToTheMap()
        {
            Start();
            OpenMap();
            Handset.TapInfoWindow("Daphni Monastery");

            // The info window leads back to the main activity on the article's page.
            Assert.IsType<MainActivity>(Handset.TopActivity);
            Assert.IsType<MySavedDestinationsInfoPage>(Handset.Page);
            Assert.Equal("Daphni Monastery", Handset.Text("FrameLabel"));

            Handset.Back();
            // Back returns to the map with all pins, and the Forms page underneath is the main
            // page again.
            Assert.IsType<MapActivity>(Handset.TopActivity);
            Assert.Equal(6, Pins().Length);
            Assert.IsType<MainPage>(Handset.Page);
        }
    }
}
