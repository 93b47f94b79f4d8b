/*
 * Walks the saved-destinations screens: the region grouping opened from the home tile, a
 * destination's article list and search bar, an article's detail page with its site and map, and
 * the signed-in user's notebook filled by sync. Rows copies the ListaProorismoi ItemsSource on the
 * main thread, and Titles casts those rows to Articles. Expected titles come from the bundled
 * English articles; one test stores an extra row first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
    /// <summary>
    /// The bundled articles in English (the language of a fresh start): Athens and Suburbs of
    /// Athens (region 1), Thessaloniki (3), Kalambaka &amp; Meteora (4), Paros (8).
    /// </summary>
    public class DestinationsTests
    {
        static IEnumerable Rows()
        {
            var list = (ListView)Handset.Find("ListaProorismoi");
            // A null ItemsSource reads as an empty list rather than throwing, and ToList takes a
            // copy while still on the main thread.
            return Handset.OnMain(() => (list.ItemsSource ?? new object[0]).Cast<object>().ToList());
        }

        static List<string> Titles()
        {
            // Valid only where every row is an Articles; on the grouped page the rows are
            // ArticleCategories.
            return Rows().Cast<Articles>().Select(a => a.Title).ToList();
        }

        static object Footer()
        {
            var list = (ListView)Handset.Find("ListaProorismoi");
            return Handset.OnMain(() => list.Footer);
        }

        /// <summary>
        /// Row numbers in the grouped list count the group headers, so row 1 is Athens and row 2
        /// Suburbs of Athens.
        /// </summary>
        static void OpenDestination(int row)
        {
            TestApp.Start();
            Handset.Tap("DestinationGrid");
            Handset.TapItem("ListaProorismoi", row);
        }

        [Fact]
        public void TheDestinationsTileGroupsTheStoredDestinationsByRegion()
        {
            TestApp.Start();
            // The added Aegina article joins region 1 and is listed first, with destinations in
            // name order within a region.
            Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.InsertArticles(new[] { new Articles { ArticleIDLanguageCode = "10199-en_US", ArticleID = "10199", LaguageCode = "en_US", Destination = "Aegina", Title = "Saint Nektarios" } }));
            Handset.Tap("DestinationGrid");

            Assert.IsType<MySavedDestinationsCategoriesPage>(Handset.Page);
            // Each group reads as its region description followed by its own items joined with
            // commas.
            var groups = Rows().Cast<ArticleCategories>().Select(g => g.Description + ": " + string.Join(", ", g)).ToList();
            Assert.Equal(new[]
            {
                AppResources.PortalDestination1 + ": Aegina, Athens, Suburbs of Athens",
                AppResources.PortalDestination3 + ": Thessaloniki",
                AppResources.PortalDestination4 + ": Kalambaka & Meteora",
                AppResources.PortalDestination8 + ": Paros",
            }, groups);

            // Row 0 is the first region's header; row 3 its third destination.
            Handset.TapItem("ListaProorismoi", 3);
            Assert.IsType<MySavedDestinationsPage>(Handset.Page);
            Assert.Equal("Suburbs of Athens", Handset.Text("FrameLabel"));
            // The Suburbs destination holds a single article.
            Assert.Equal(new[] { "Daphni Monastery" }, Titles());
        }

        [Fact]
        public void ADestinationsArticlesAreSearchedByTitleAndOpen()
        {
            OpenDestination(1);
            Assert.Equal("Athens", Handset.Text("FrameLabel"));
            Assert.Equal(new[] { "Panagia Kapnikarea", "Fethiye Mosque" }, Titles());
            // With articles shown, the footer is empty text.
            Assert.Equal("", Footer());

            var search = (SearchBar)Handset.Find("DestinationSearchBar");
            // Typing alone filters nothing; only the search button applies the text, and the match
            // ignores case.
            Handset.Type("DestinationSearchBar", "MOSQUE");
            Assert.Equal(2, Titles().Count);
            Handset.OnMain(() => ((ISearchBarController)search).OnSearchButtonPressed());
            Assert.Equal(new[] { "Fethiye Mosque" }, Titles());
            // Clearing the text restores the full list without a press.
            Handset.Type("DestinationSearchBar", "");
            Assert.Equal(new[] { "Panagia Kapnikarea", "Fethiye Mosque" }, Titles());

            Handset.TapItem("ListaProorismoi", 1);
            Assert.IsType<MySavedDestinationsInfoPage>(Handset.Page);
            Assert.Equal("Fethiye Mosque", Handset.Text("FrameLabel"));
        }

        [Fact]
        public void AnArticleShowsItsFieldsItsSiteAndItsPlace()
        {
            OpenDestination(2);
            // Row 0 is the destination's only article.
            Handset.TapItem("ListaProorismoi", 0);

            Assert.IsType<MySavedDestinationsInfoPage>(Handset.Page);
            Assert.Equal("Daphni Monastery", Handset.Text("FrameLabel"));
            // Each field is shown as one label of name and value.
            foreach (var label in new[] { "Parking: Yes", "City: Chaidari", "Type: Monastery", "Feast day: 15 August", "UNESCO World Heritage Site: Yes" })
            {
                Assert.NotNull(Handset.Find(label));
            }

            // Offline, both links stop at the connectivity alert and the article page stays.
            CrossConnectivity.Current.IsConnected = false;
            Handset.Tap(AppResources.DestinationsInfoPageShowSite);
            TestApp.Answer(AppResources.NoConnectivityAlertTitle);
            Handset.Tap(AppResources.DestinationsInfoPageShowMap);
            TestApp.Answer(AppResources.NoConnectivityAlertTitle);
            Assert.IsType<MySavedDestinationsInfoPage>(Handset.Page);

            CrossConnectivity.Current.IsConnected = true;
            Handset.Tap(AppResources.DestinationsInfoPageShowSite);
            var site = Assert.IsType<DestinationsPage>(Handset.Page);
            Assert.Equal("Daphni Monastery", site.Title);
            // The site address is the portal address followed by the article's web path.
            Assert.Equal(TestApp.PortalUri + "/web/guest/-/moni-dafniou", ((UrlWebViewSource)((WebView)site.Content).Source).Url);

            Handset.Back();
            Handset.Tap(AppResources.DestinationsInfoPageShowMap);
            Assert.IsType<PlaceMap>(Handset.Page);
            Assert.Equal("Daphni Monastery", Handset.Text("TitleLabel"));
            var container = (StackLayout)Handset.Find("MyMapContainer");
            var map = (Map)Handset.OnMain(() => container.Children.Single());
            Assert.Equal((38.013056, 23.635833), (map.VisibleRegion.Center.Latitude, map.VisibleRegion.Center.Longitude));
            var pin = Assert.Single(map.Pins);
            Assert.Equal("Daphni Monastery", pin.Label);
            // The map centres on the article's coordinates and places one pin, labelled with the
            // title, exactly at the centre.
            Assert.Equal(map.VisibleRegion.Center, pin.Position);
        }

        [Fact]
        public void SyncMarksTheUsersAttractionsFromThePortal()
        {
            TestApp.Start();
            TestApp.SignIn();
            Handset.Tap("UserDataButton");
            Handset.Tap("SavedDestinationsButton");

            Assert.IsType<MySavedDestinationsPage>(Handset.Page);
            Assert.Equal(AppResources.DestinationPageTitleNotebook, Handset.Text("FrameLabel"));
            Assert.Empty(Rows());
            // An empty notebook shows the no-articles footer.
            Assert.Equal(AppResources.ListviewNoElementsMessageArticles, Footer());

            // An old mark, which the portal's list no longer holds.
            Handset.OnMain(() =>
            {
                // Gives an article this user's id before the sync.
                var old = JalbeNex.App.SQLiteDatabase.GetArticlesByID("10106");
                old.UserID = "30201";
                JalbeNex.App.SQLiteDatabase.UpdateArticle(old);
            });
            CrossConnectivity.Current.IsConnected = false;
            Handset.Tap("SyncButn");
            Assert.Equal(AppResources.NoConnectivityAlertSyncMessage, Handset.Dialog?.Message);
            // The sync is busy until its alert is answered.
            Assert.True(TestApp.Busy());
            TestApp.Answer(AppResources.NoConnectivityAlertTitle);
            Assert.False(TestApp.Busy());

            CrossConnectivity.Current.IsConnected = true;
            Handset.Tap("SyncButn");
            // Online, the notebook shows the portal's two attractions.
            Assert.Equal(new[] { "Daphni Monastery", "Church of Saint Demetrius" }, Titles());
            Assert.Equal("", Footer());
            // The old mark is gone: the user's rows are exactly the two portal articles.
            Assert.Equal(new[] { "10102-en_US", "10105-en_US" }, Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.GetArticlesByUserID("30201").Select(a => a.ArticleIDLanguageCode).OrderBy(a => a).ToList()));
        }
    }
}
