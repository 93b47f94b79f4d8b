/*
 * Drives the calendar screens through Handset and checks what they list and store against the
 * portal started by TestApp.Start. Each test opens the calendar tile and uses the sync button to
 * pull events. Shown reads the Listoula list back as cell texts, and PickDate narrows it through
 * the two date pickers. Sync results are checked in the app's SQLite database and documents
 * folder. UI reads and database calls go through Handset.OnMain so they run on the main thread,
 * and each test ends offline so the connectivity alert is seen.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Connectivity.Plugin;
using Handheld;
using JalbeNex.Models;
using JalbeNex.Pages;
using JalbeNex.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace Tests
{
    public class CalendarTests
    {
        /// <summary>
        /// Titles of the two English events the portal sends, in date order; the tests compare
        /// whole ordered arrays, so their order in each expected array matters.
        /// </summary>
        const string Demetrios = "Feast of Saint Demetrios", Waters = "Blessing of the Waters";

        /// <summary>
        /// Opens the calendar and syncs, then presses the button labelled NoConnectivityAlertOK on
        /// the alert that follows. The tests that call it rely on the two portal events being
        /// stored before they pick dates.
        /// </summary>
        static void OpenCalendarAndSync()
        {
            Handset.Tap("CalendarGrid");
            Handset.Tap("SyncButn");
            Handset.Press(AppResources.NoConnectivityAlertOK);
        }

        /// <summary>
        /// Returns the TextCell texts in display order. The cast means any other cell type in the
        /// list throws InvalidCastException instead of being skipped.
        /// </summary>
        static string[] Shown()
        {
            return Handset.OnMain(() => ((ITemplatedItemsView<Cell>)Handset.Page.FindByName("Listoula")).TemplatedItems.Select(c => ((TextCell)c).Text).ToArray());
        }

        /// <summary>
        /// The picker is found off the main thread, but Date is set on it, so the page reacts to
        /// the change as it would to a user's pick.
        /// </summary>
        static void PickDate(string picker, DateTime date)
        {
            var element = (DatePicker)Handset.Find(picker);
            Handset.OnMain(() => element.Date = date);
        }

        [Fact]
        public void TheCalendarListsStoredEventsOfTheLanguageBetweenTheDates()
        {
            TestApp.Start();
            Handset.Tap("CalendarGrid");
            // A fresh start has nothing stored, so the list is empty and its footer carries the
            // no-events message instead.
            Assert.Empty(Shown());
            Assert.Equal(AppResources.ListviewNoElementsMessageCalendar, Handset.OnMain(() => ((ListView)Handset.Page.FindByName("Listoula")).Footer));
            Handset.Tap("SyncButn");
            Handset.Press(AppResources.NoConnectivityAlertOK);
            // Going back and reopening makes the page load again from the database, with both
            // pickers reset.
            Handset.Back();

            Handset.Tap("CalendarGrid");
            // The default range runs from today to one year ahead.
            Assert.Equal(DateTime.Today, ((DatePicker)Handset.Find("DatePickerFrom")).Date);
            Assert.Equal(DateTime.Today.AddYears(1), ((DatePicker)Handset.Find("DatePickerTo")).Date);
            // Which events fall in the default range depends on the day the test runs. The
            // expected list is therefore filtered with the same inclusive bounds instead of being
            // fixed.
            var inAYear = new[] { (new DateTime(2027, 10, 26), Demetrios), (new DateTime(2028, 1, 6), Waters) }
                .Where(e => e.Item1 >= DateTime.Today && e.Item1 <= DateTime.Today.AddYears(1)).Select(e => e.Item2).ToArray();
            Assert.Equal(inAYear, Shown());
            PickDate("DatePickerFrom", new DateTime(2027, 1, 1));
            PickDate("DatePickerTo", new DateTime(2028, 12, 31));
            // A range wide enough for both events shows them in date order.
            Assert.Equal(new[] { Demetrios, Waters }, Shown());
            // Moving the start just past the Demetrios event drops it, while the later Waters
            // event stays.
            PickDate("DatePickerFrom", new DateTime(2027, 10, 27));
            Assert.Equal(new[] { Waters }, Shown());

            // Clearing restores both default dates and the list they give.
            Handset.Tap("ClearButton");
            Assert.Equal(DateTime.Today, ((DatePicker)Handset.Find("DatePickerFrom")).Date);
            Assert.Equal(DateTime.Today.AddYears(1), ((DatePicker)Handset.Find("DatePickerTo")).Date);
            Assert.Equal(inAYear, Shown());
        }

        [Fact]
        public void SyncStoresNewEventsAndTheirImagesEvenBeforeALanguageIsChosen()
        {
            TestApp.Start();
            // No language code is set yet when the sync runs.
            Assert.Equal("", TestApp.Setting("LanguageCode"));
            // The stored timestamp is kept to prove a successful sync moves it forward, and later
            // to wind it back.
            string before = TestApp.Setting("GlobalCETimestamp");
            Handset.Tap("CalendarGrid");
            Handset.Tap("SyncButn");

            // Expects 4 records overall and 2 in the current language.
            string counts = AppResources.ContentUpdatedAlertMessage + ": 4 " + AppResources.RecordsCount + ". " + AppResources.CurrentLangRecords + "2 " + AppResources.RecordsCount;
            Assert.Equal(counts, Handset.Dialog?.Message);
            // The sync is busy until its alert is answered.
            Assert.True(TestApp.Busy());
            TestApp.Answer(AppResources.ContentUpdated);
            Assert.False(TestApp.Busy());
            Assert.True(long.Parse(TestApp.Setting("GlobalCETimestamp")) > long.Parse(before));
            // Rows are stored for both languages although none is chosen: the en_US and el_GR
            // counts sum to 4.
            Assert.Equal(4, Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.GetEvents("en_US").Count() + JalbeNex.App.SQLiteDatabase.GetEvents("el_GR").Count()));
            // Each event image is saved in the documents folder byte for byte as the portal holds
            // it.
            foreach (var image in new[] { "event-20301.jpg", "event-20302.jpg" })
            {
                Assert.Equal(TestApp.PortalDocument(image), File.ReadAllBytes(Path.Combine(TestApp.Documents, image)));
            }

            // Sent again (as after a change on the portal), the events replace their rows.
            Handset.OnMain(() =>
            {
                // Editing a stored title and restoring the old timestamp makes the portal resend
                // the same events. The title check afterwards shows the resent events replace the
                // stored rows.
                var stored = JalbeNex.App.SQLiteDatabase.GetEvents("en_US").First();
                stored.Title = "Outdated";
                JalbeNex.App.SQLiteDatabase.UpdateEvent(stored);
                JalbeNex.App.SQLiteDatabase.UpdateApplicationSetting(new ApplicationSettings { ID = "GlobalCETimestamp", Description = before });
            });
            Handset.Tap("SyncButn");
            Assert.Equal(counts, Handset.Dialog?.Message);
            TestApp.Answer(AppResources.ContentUpdated);
            Assert.Equal(new[] { Demetrios, Waters }, Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.GetEvents("en_US").Select(e => e.Title).ToArray()));

            // A third sync, with the timestamp now moved on, gets the no-new-content alert.
            Handset.Tap("SyncButn");
            TestApp.Answer(AppResources.NoNewContent);
            // Offline, the sync shows the no-connectivity message.
            CrossConnectivity.Current.IsConnected = false;
            Handset.Tap("SyncButn");
            Assert.Equal(AppResources.NoConnectivityAlertSyncMessage, Handset.Dialog?.Message);
            TestApp.Answer(AppResources.NoConnectivityAlertTitle);
        }

        [Fact]
        public void AnEventShowsItsFieldsImageSitesAndMap()
        {
            TestApp.Start();
            OpenCalendarAndSync();
            PickDate("DatePickerFrom", new DateTime(2027, 1, 1));
            PickDate("DatePickerTo", new DateTime(2028, 12, 31));
            // Row 1 of the widened list is the later event, the Waters one.
            Handset.TapItem("Listoula", 1);

            Assert.IsType<MyCalendarInfoPage>(Handset.Page);
            Assert.Equal(Waters, Handset.Text("EventTitleLabel"));
            Assert.NotNull(Handset.Find("The cross is thrown into the harbour."));
            // The organizer line is one text: the label resource followed by the organizer's name.
            Assert.NotNull(Handset.Find(AppResources.DestinationsInfoPageOrganizer + "Metropolis of Piraeus"));
            // The website, site and map buttons each have a separator of their own.
            var info = Handset.OnMain(() => ((StackLayout)((StackLayout)Handset.Find("MoreInfoStack")).Children.Last()).Children.ToList());
            // A button counts only when the element right after it is a StackLayout.
            // ElementAtOrDefault gives null past the end, so a last button with no separator is
            // not counted.
            Assert.Equal(3, info.OfType<Button>().Count(b => info.ElementAtOrDefault(info.IndexOf(b) + 1) is StackLayout));
            var image = (StreamImageSource)((Image)Handset.Find("Eikona")).Source;
            var shown = new MemoryStream();
            image.Stream(CancellationToken.None).Result.CopyTo(shown);
            // The image the page shows is read from its stream and must equal the file the sync
            // saved.
            Assert.Equal(File.ReadAllBytes(Path.Combine(TestApp.Documents, "event-20302.jpg")), shown.ToArray());

            Handset.Tap(AppResources.DestinationsInfoPageOrganizerURL);
            // The organizer button opens the organizer's URL in a DestinationsPage web view.
            Assert.Equal("http://imp.example.gr", Handset.OnMain(() => ((UrlWebViewSource)((WebView)((DestinationsPage)Handset.Page).Content).Source).Url));
            Handset.Back();
            Handset.Tap(AppResources.DestinationsInfoPageShowSite);
            // The site address is the portal address followed by a path with the event id; the
            // page title is the event title.
            Assert.Equal(TestApp.PortalUri + "/web/guest/event/-/20302", Handset.OnMain(() => ((UrlWebViewSource)((WebView)((DestinationsPage)Handset.Page).Content).Source).Url));
            Assert.Equal(Waters, Handset.PageTitle);
            Handset.Back();
            Handset.Tap(AppResources.DestinationsInfoPageShowMap);
            var pin = Handset.OnMain(() => ((Map)((StackLayout)Handset.Page.FindByName("MyMapContainer")).Children[0]).Pins.Single());
            // The map holds exactly one pin, at the event's coordinates and labelled with its
            // title.
            Assert.Equal((37.9420, 23.6465, Waters), (pin.Position.Latitude, pin.Position.Longitude, pin.Label));

            Handset.Back();
            // Offline, the map button shows the connectivity alert and the event page stays on
            // top.
            CrossConnectivity.Current.IsConnected = false;
            Handset.Tap(AppResources.DestinationsInfoPageShowMap);
            TestApp.Answer(AppResources.NoConnectivityAlertTitle);
            Assert.IsType<MyCalendarInfoPage>(Handset.Page);
        }

        [Fact]
        public void AUsersSyncReplacesTheUsersStoredEvents()
        {
            TestApp.Start();
            TestApp.SignIn();
            // The stale row belongs to the signed-in user and starts today, written in the
            // dd/MM/yyyy form used for event dates, so the default range shows it.
            var stale = new Event { EventIDLanguageCode = "20399-en_US", EventID = "20399", UserID = "30201", LanguageCode = "en_US", DateStart = DateTime.Today.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), Title = "Removed on the portal" };
            Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.InsertEvents(new[] { stale }.ToList()));

            Handset.Tap("UserDataButton");
            Handset.Tap("MyCalendarButton");
            Assert.Equal(new[] { stale.Title }, Shown());
            Handset.Tap("SyncButn");
            // A user's sync shows no alert.
            Assert.Null(Handset.Dialog);
            // After the sync, even the widest range shows only the portal's event for this user:
            // the stale row is gone.
            PickDate("DatePickerFrom", new DateTime(2000, 1, 1));
            PickDate("DatePickerTo", new DateTime(2099, 12, 31));
            Assert.Equal(new[] { Demetrios }, Shown());
            // The user's event is stored in el_GR too.
            Assert.Equal(1, Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.GetEventsByUserID("30201", "el_GR").Count()));

            CrossConnectivity.Current.IsConnected = false;
            Handset.Tap("SyncButn");
            TestApp.Answer(AppResources.NoConnectivityAlertTitle);
        }
    }
}
