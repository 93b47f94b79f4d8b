/*
 * Drives the app through Handset and TestApp to check the routes screens from end to end. It
 * covers the suggested route shown from the home grid, syncing a signed-in user's routes into the
 * SQLite store, moving from a route to its days, directions and points, and marking a point
 * visited or sending a note about it. Every test calls TestApp.Start, either directly or through
 * OpenMyRoutes. The user-route tests tap SyncButn first, because the list is empty until a sync.
 * Connectivity is switched through CrossConnectivity.Current so that one test reaches both the
 * offline alert and the online path.
 */
using System.IO;
using System.Linq;
using Connectivity.Plugin;
using Handheld;
using JalbeNex.Helpers;
using JalbeNex.Models;
using JalbeNex.Pages;
using JalbeNex.Resources;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    public class RoutesTests
    {
        /// <summary>
        /// Eleni signs in and opens her routes from her data page.
        /// </summary>
        static void OpenMyRoutes()
        {
            TestApp.Start();
            TestApp.SignIn();
            Handset.Tap("UserDataButton");
            Handset.Tap("SavedRoutesButton");
            // Failing here, rather than inside the calling test, means callers can assume they
            // start on the saved routes list.
            Assert.IsType<MySavedRoutesPage>(Handset.Page);
        }

        /// <summary>
        /// Without a sign-in, the routes grid lists only the suggested route, with its image and a
        /// hidden sync button. Opening it shows MySavedRoutesInfoPage, not the per-day page that a
        /// synced route opens.
        /// </summary>
        [Fact]
        public void SuggestedRoutesOpenReadOnlyWithTheirPointsAndSite()
        {
            TestApp.Start();
            Handset.Tap("RoutesGrid");
            // TestApp.Rows gives one "title|place" string per list item, so one comparison checks
            // both the route title and its place.
            Assert.Equal(new[] { "Athens in a day|Athens" }, TestApp.Rows("Listoula"));
            // Reaches into the first ImageCell built by the list's template to read the file name
            // of its image.
            Assert.Equal("tour-10201.jpg", Handset.OnMain(() => ((FileImageSource)((ImageCell)((ITemplatedItemsView<Cell>)Handset.Find("Listoula")).TemplatedItems[0]).ImageSource).File));
            // The sync button exists on this page but is not visible when no one has signed in.
            Assert.False(((VisualElement)Handset.Find("SyncButn")).IsVisible);

            Handset.TapItem("Listoula", 0);
            Assert.IsType<MySavedRoutesInfoPage>(Handset.Page);
            Assert.Equal("Athens in a day", Handset.Text("TitleLabel"));
            Assert.Equal("tour-10201.jpg", ((FileImageSource)((Image)Handset.Find("MainImage")).Source).File);
            Assert.StartsWith("From Kapnikarea", Handset.Text("MainDescription"));
            // The info page reuses the name Listoula for its list, which now holds the route's
            // points in order, each with its place.
            Assert.Equal(new[] { "Panagia Kapnikarea|Athens", "Fethiye Mosque|Athens", "Daphni Monastery|Suburbs of Athens" }, TestApp.Rows("Listoula"));

            // Offline, ShowSiteButton raises the no-connectivity alert and leaves the page
            // unchanged. The dialog is answered before the retry.
            CrossConnectivity.Current.IsConnected = false;
            Handset.Tap("ShowSiteButton");
            Assert.Equal(AppResources.NoConnectivityAlertSyncMessage, Handset.Dialog?.Message);
            TestApp.Answer(AppResources.NoConnectivityAlertTitle);
            CrossConnectivity.Current.IsConnected = true;
            Handset.Tap("ShowSiteButton");
            // Online, the same tap opens DestinationsPage titled with the route, and its WebView
            // URL is the portal base followed by the route's web path.
            var site = Assert.IsType<DestinationsPage>(Handset.Page);
            Assert.Equal("Athens in a day", site.Title);
            Assert.Equal(TestApp.PortalUri + "/web/guest/-/athina-se-mia-mera", Handset.OnMain(() => ((UrlWebViewSource)((WebView)site.Content).Source).Url));
        }

        /// <summary>
        /// Sync replaces the user's stored routes for the current language with the portal's and
        /// keeps routes in other languages. It also gives each point a saved-point row and saves
        /// each image into Documents.
        /// </summary>
        [Fact]
        public void SyncStoresTheUsersRoutesOfTheLanguageAndTheirImages()
        {
            OpenMyRoutes();
            Assert.Empty(TestApp.Rows("Listoula"));
            Assert.Equal(AppResources.ListviewNoElementsMessageTour, Handset.OnMain(() => ((ListView)Handset.Find("Listoula")).Footer));
            // Seeds one stale en_US route and one el_GR route for the same user directly into the
            // store, so the sync below can be seen to drop the first and keep the second.
            Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.InsertTours(new[]
            {
                new Tour { TourIDLaguageCodeDayIDPointID = "10300-en_US-1-10105", TourID = "10300", LaguageCode = "en_US", UserID = "30201", Title = "Old route", DayID = "1" },
                new Tour { TourIDLaguageCodeDayIDPointID = "10301-el_GR-1-10101", TourID = "10301", LaguageCode = "el_GR", UserID = "30201", Title = "Αθήνα και Μετέωρα", DayID = "1" }
            }));

            // An offline sync must leave the list empty once its alert is answered.
            CrossConnectivity.Current.IsConnected = false;
            Handset.Tap("SyncButn");
            Assert.Equal(AppResources.NoConnectivityAlertSyncMessage, Handset.Dialog?.Message);
            TestApp.Answer(AppResources.NoConnectivityAlertTitle);
            Assert.Empty(TestApp.Rows("Listoula"));

            CrossConnectivity.Current.IsConnected = true;
            Handset.Tap("SyncButn");
            Assert.Equal(new[] { "Athens and Meteora|Athens", "Island day|Paros" }, TestApp.Rows("Listoula"));
            // Each stored row key is TourID-language-DayID-PointID, one row per point, as in
            // 10301-en_US-1-10101. The rows come back day by day but are not sorted by PointID:
            // 501 sits between 10101 and 10102.
            var rows = Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.GetUserToursByTourID("30201", "en_US", "10301").Select(t => t.TourIDLaguageCodeDayIDPointID).ToList());
            Assert.Equal(new[] { "10301-en_US-1-10101", "10301-en_US-1-501", "10301-en_US-1-10102", "10301-en_US-2-10104", "10301-en_US-2-502" }, rows);
            Assert.Equal(new[] { "Athens and Meteora", "Island day" }, Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.GetUserTours("30201", "en_US").Select(t => t.Title).ToList()));
            // The el_GR route seeded before the sync survives it, while the en_US "Old route" is
            // gone.
            Assert.Equal(new[] { "Αθήνα και Μετέωρα" }, Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.GetUserTours("30201", "el_GR").Select(t => t.Title).ToList()));
            // Every synced point starts with HasPassed equal to UserSavedPoints.Unknown.
            Assert.All(rows, id => Assert.Equal(UserSavedPoints.Unknown, Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.GetUserSavedPoint(id).HasPassed)));

            foreach (var image in new[] { "itinerary-10301", "kapnikarea", "psyrri", "daphni", "meteoron" })
            {
                // Each image is compared byte for byte with the portal's .png document, but it is
                // read from Documents under a .jpg name. The bytes are therefore kept unchanged
                // under another extension.
                Assert.Equal(TestApp.PortalDocument(image + ".png"), File.ReadAllBytes(Path.Combine(TestApp.Documents, image + ".jpg")));
            }
        }

        /// <summary>
        /// A synced route opens MySavedRoutesUserPage with one row per day. Each day's button shows
        /// numbered directions ending in the estimated time, and tapping the day row lists that
        /// day's points.
        /// </summary>
        [Fact]
        public void ARoutesDaysShowTheirInstructionsAndPointsInOrder()
        {
            OpenMyRoutes();
            Handset.Tap("SyncButn");
            Handset.TapItem("Listoula", 0);
            Assert.IsType<MySavedRoutesUserPage>(Handset.Page);
            Assert.Equal("Athens and Meteora", Handset.Text("TitleLabel"));
            Assert.Equal(new[] { AppResources.SavedRoutesDay + " 1", AppResources.SavedRoutesDay + " 2" }, TestApp.Rows("Listoula"));

            // Row 1 is Day 2. Its time line ends with hours and then minutes, here 3 and 0.
            string text = Directions(1);
            Assert.Contains("1.Drive north to Kalambaka", text);
            Assert.Contains("2.Climb the steps to the monastery", text);
            Assert.EndsWith(": 3 " + AppResources.SavedRoutesEstimatedTimeHours + " 0 " + AppResources.SavedRoutesEstimatedTimeMinutes, text);
            // The native Android TextView behind the directions label allows up to 1000 lines.
            Assert.Equal(1000, ((Android.Widget.TextView)Handset.NativeView(text)).MaxLines);
            Handset.Back();
            // Back returns to the day list, so Directions can be called again, this time for Day
            // 1.
            Assert.Contains("1.Start at Monastiraki station", Directions(0));

            Handset.Back();
            // Tapping the day row itself, rather than its button, opens the day's points, titled
            // "Day 1".
            Handset.TapItem("Listoula", 0);
            Assert.Equal(AppResources.SavedRoutesDay + " 1", Handset.Text("TitleLabel"));
            Assert.Equal(new[] { "Panagia Kapnikarea|Athens", "Lunch in Psyrri|Athens", "Daphni Monastery|Suburbs of Athens" }, TestApp.Rows("Listoula"));

            // The other route has a Day 1 too, and its directions are its own.
            Handset.Back();
            // Two Backs go from the point list, through the day list, to the route list.
            Handset.Back();
            Handset.TapItem("Listoula", 1);
            Assert.Equal("Island day", Handset.Text("TitleLabel"));
            text = Directions(0);
            // Steps are numbered "1.", "2." with no space after the dot and are joined by
            // Environment.NewLine. Forty-five minutes shows as 0 hours and 45 minutes.
            Assert.Contains("1.Walk from the port to Parikia" + System.Environment.NewLine + "2.Climb to the church", text);
            Assert.EndsWith(": 0 " + AppResources.SavedRoutesEstimatedTimeHours + " 45 " + AppResources.SavedRoutesEstimatedTimeMinutes, text);
        }

        /// <summary>
        /// Taps the Instructions button of the day at that row and reads the directions page's text.
        /// </summary>
        static string Directions(int row)
        {
            // Clicks child 1 of the row's Grid through IButtonController.SendClicked. This depends
            // on the day cell keeping its directions button in that position.
            Handset.OnMain(() => ((IButtonController)((Grid)((ViewCell)((ITemplatedItemsView<Cell>)Handset.Find("Listoula")).TemplatedItems[row]).View).Children[1]).SendClicked());
            Assert.IsType<MySavedRoutesMapInstructionsPage>(Handset.Page);
            // FrameLabel reads "Day n", where n is the row plus one, so row 0 shows Day 1.
            Assert.Equal(AppResources.SavedRoutesDay + " " + (row + 1), Handset.Text("FrameLabel"));
            // The directions are the first child of the first StackLayout inside MoreInfoStack.
            // They are a LongLabel whose FormattedText holds the whole text.
            var instructions = Handset.OnMain(() => ((StackLayout)((StackLayout)Handset.Find("MoreInfoStack")).Children[0]).Children[0]);
            return Assert.IsType<LongLabel>(instructions).FormattedText.ToString();
        }

        /// <summary>
        /// Goes from the route to Day 1 to its first point, toggles visited twice, sends a note
        /// through the comment view, and then checks that the note reached the portal's itinerary
        /// service.
        /// </summary>
        [Fact]
        public void APointIsMarkedVisitedAndTakesANoteOnThePortal()
        {
            OpenMyRoutes();
            Handset.Tap("SyncButn");
            Handset.TapItem("Listoula", 0);
            Handset.TapItem("Listoula", 0);
            Handset.TapItem("Listoula", 0);
            Assert.IsType<MySavedRoutesUserPageDayPointsInfo>(Handset.Page);
            Assert.Equal("Panagia Kapnikarea", Handset.Text("FrameLabel"));
            Assert.NotNull(Handset.Find("An 11th-century Byzantine church in the middle of Ermou Street."));

            // Starting from the sync's Unknown, the first BeenHere tap stores Known and shows
            // beenhere.png. The second tap returns to Unknown and notbeenhere.png, so each tap
            // flips both the stored state and the image.
            foreach (var (passed, image) in new[] { (UserSavedPoints.Known, "beenhere.png"), (UserSavedPoints.Unknown, "notbeenhere.png") })
            {
                Handset.Tap("BeenHereButton");
                Assert.Equal(passed, Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.GetUserSavedPoint("10301-en_US-1-10101").HasPassed));
                Assert.Equal(image, ((FileImageSource)((Button)Handset.Find("BeenHereButton")).ImageSource).File);
            }

            // Cancel keeps the point page open. Send with no text raises the no-comment alert, and
            // Send while offline raises the connectivity alert. Only Send with text while online
            // shows the success message.
            Handset.Tap("AddComment");
            Handset.Tap("CancelButton");
            Assert.IsType<MySavedRoutesUserPageDayPointsInfo>(Handset.Page);
            Handset.Tap("AddComment");
            Handset.Tap("SendButton");
            TestApp.Answer(AppResources.NoCommentAlertTitle);
            Handset.Type("EditorEntry", "Go early, before the shops open");
            CrossConnectivity.Current.IsConnected = false;
            Handset.Tap("SendButton");
            TestApp.Answer(AppResources.NoConnectivityAlertTitle);
            CrossConnectivity.Current.IsConnected = true;
            Handset.Tap("SendButton");
            Assert.Equal(AppResources.CommentsSendAlertSuccess, Handset.Dialog?.Message);
            TestApp.Answer(AppResources.CommentsTitle);
            Assert.IsType<MySavedRoutesUserPageDayPointsInfo>(Handset.Page);
            // Reads the user's itineraries back from the portal service and keeps only the entries
            // that have a note, formatted as day/pointId: note, so the note is seen tied to Day 1
            // and point 10101.
            string itineraries = TestApp.PortalService(ServiceUris.UserItinerariesServiceUri(new[] { "30201", "en_US" }));
            var notes = System.Text.Json.Nodes.JsonNode.Parse(itineraries).AsArray().Where(r => r["note"] != null).Select(r => r["day"] + "/" + r["pointId"] + ": " + r["note"]);
            Assert.Equal(new[] { "1/10101: Go early, before the shops open" }, notes);

            Handset.Back();
            // After Back, the second row opens MySavedRoutesInfoPage for the route. Its list shows
            // Kapnikarea, Daphni and Meteoron, without the Psyrri stop.
            Handset.TapItem("Listoula", 1);
            Assert.IsType<MySavedRoutesInfoPage>(Handset.Page);
            Assert.Equal("Athens and Meteora", Handset.Text("TitleLabel"));
            Assert.Equal(new[] { "Panagia Kapnikarea|Athens", "Daphni Monastery|Suburbs of Athens", "Monastery of Great Meteoron|Kalambaka & Meteora" }, TestApp.Rows("Listoula"));
        }
    }
}
