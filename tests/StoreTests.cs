/*
 * Exercises SQLiteDB as the started app holds it in JalbeNex.App.SQLiteDatabase, and each test
 * calls TestApp.Start before using it. Store routes every call through Handset.OnMain and returns
 * its result, so the bool results show whether inserts, updates and deletes succeeded. The tests
 * cover settings seeding, articles per language and user, event order and replacement, tours
 * listed per title and day, and saved points.
 */
using System.Collections.Generic;
using System.Linq;
using Handheld;
using JalbeNex.Data;
using JalbeNex.Models;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The app's store, as the started app opens it: the bundled database through the SQLite.Net
    /// replacement.
    /// </summary>
    public class StoreTests
    {
        static T Store<T>(System.Func<SQLiteDB, T> use)
        {
            // Wraps each call in Handset.OnMain, as the screen tests do for their store reads.
            return Handset.OnMain(() => use(JalbeNex.App.SQLiteDatabase));
        }

        [Fact]
        public void SettingsAreSeededOnceAndUpdatedByKey()
        {
            TestApp.Start();

            // The started app has already seeded the settings, so a second seeding returns false.
            Assert.False(Store(db => db.InitializeAllApplicationSettings()));
            Assert.Equal("true", TestApp.Setting("LocationAccess"));
            Assert.Null(Store(db => db.GetApplicationSetting("NoSuchKey")));

            Assert.True(Store(db => db.UpdateApplicationSetting(new ApplicationSettings { ID = "UserName", Description = "Eleni" })));
            // An update with no Description returns false, and the later read still gives the
            // earlier UserName value.
            Assert.False(Store(db => db.UpdateApplicationSetting(new ApplicationSettings { ID = "UserName" })));
            // A batch update returns true even though one key is unknown. The unknown key is not
            // created, as the null read below shows.
            Assert.True(Store(db => db.UpdateApplicationSettings(new[] { new ApplicationSettings { ID = "UserEmail", Description = "e@x.gr" }, new ApplicationSettings { ID = "NoSuchKey", Description = "x" } })));
            Assert.Equal("Eleni", TestApp.Setting("UserName"));
            Assert.Equal("e@x.gr", TestApp.Setting("UserEmail"));
            Assert.Null(Store(db => db.GetApplicationSetting("NoSuchKey")));

            Assert.True(Store(db => db.DeleteAllApplicationSettings()));
            Assert.True(Store(db => db.InitializeAllApplicationSettings()));
            // Reseeding after the delete returns true and restores 16 settings.
            Assert.Equal(16, Store(db => db.GetApplicationSettings().Count()));
        }

        static Articles Article(string id, string lang, int type, string destination)
        {
            // Keys are ArticleID-language, so one ArticleID may be stored once per language.
            return new Articles { ArticleIDLanguageCode = id + "-" + lang, ArticleID = id, LaguageCode = lang, TypeId = type, Destination = destination, Title = id };
        }

        [Fact]
        public void ArticlesAreKeptPerLanguageAndLinkedToTheirUser()
        {
            TestApp.Start();
            // The bundled articles go first, so only these are stored.
            Assert.True(Store(db => db.DeleteAllArticles()));
            var articles = new[] { Article("1", "el_GR", 11212, "Αθήνα"), Article("1", "en_US", 11212, "Athens"), Article("2", "el_GR", 11201, "Αθήνα"), Article("3", "el_GR", 11212, "Πάρος") };
            Assert.True(Store(db => db.InsertArticles(articles)));
            // A duplicate key rolls the whole batch back.
            Assert.False(Store(db => db.InsertArticles(new[] { Article("4", "el_GR", 11212, "Πάρος"), Article("1", "el_GR", 11212, "Αθήνα") })));
            // Article 4 came first in the failed batch and is absent, so no part of that batch was
            // kept.
            Assert.Null(Store(db => db.GetArticlesByID("4")));

            // Queries filter by language, so the en_US copy of article 1 is not counted.
            // GetArticleCategories gives one entry per distinct destination.
            Assert.Equal(new[] { "1", "3" }, Store(db => db.GetArticlesByType("el_GR", 11212).Select(a => a.ArticleID).OrderBy(a => a).ToList()));
            Assert.Equal(new[] { "1", "2" }, Store(db => db.GetArticlesByCategory("Αθήνα", "el_GR").Select(a => a.ArticleID).OrderBy(a => a).ToList()));
            Assert.Equal(new[] { "Αθήνα", "Πάρος" }, Store(db => db.GetArticleCategories("el_GR").Select(a => a.Destination).OrderBy(d => d).ToList()));

            // UpdateUserIDFromArticles returns the el_GR rows it linked. ClearUserIDFromArticles
            // returns the rows it unlinked, two here.
            Assert.Equal(new[] { "1-el_GR", "3-el_GR" }, Store(db => db.UpdateUserIDFromArticles(new[] { "1", "3" }, "7", "el_GR").Select(a => a.ArticleIDLanguageCode).ToList()));
            Assert.Equal(new[] { "1-el_GR", "3-el_GR" }, Store(db => db.GetArticlesByUserID("7").Select(a => a.ArticleIDLanguageCode).OrderBy(a => a).ToList()));
            Assert.Equal(2, Store(db => db.ClearUserIDFromArticles("7").Count()));
            Assert.Empty(Store(db => db.GetArticlesByUserID("7")));
        }

        [Fact]
        public void EventsComeInDateOrderAndAreReplacedByKey()
        {
            TestApp.Start();
            var events = new List<Event>
            {
                new Event { EventIDLanguageCode = "1-en_US", EventID = "1", LanguageCode = "en_US", DateStart = "02/01/2024", Title = "Epiphany" },
                new Event { EventIDLanguageCode = "2-en_US", EventID = "2", LanguageCode = "en_US", DateStart = "15/12/2023", Title = "Saint Spyridon", UserID = "7" },
                new Event { EventIDLanguageCode = "2-el_GR", EventID = "2", LanguageCode = "el_GR", DateStart = "15/12/2023", Title = "Άγιος Σπυρίδων", UserID = "7" }
            };
            Assert.True(Store(db => db.InsertEvents(events)));
            // Inserting an existing key replaces that row instead of failing, so event 1 becomes
            // Theophany with its new date.
            Assert.True(Store(db => db.InsertEvents(new[] { new Event { EventIDLanguageCode = "1-en_US", EventID = "1", LanguageCode = "en_US", DateStart = "06/01/2024", Title = "Theophany" } })));

            // GetEvents orders by the parsed date: the December event comes before the January
            // one, although "15/..." sorts after "06/..." as text.
            Assert.Equal(new[] { "Saint Spyridon", "Theophany" }, Store(db => db.GetEvents("en_US").Select(e => e.Title).ToList()));
            Assert.Equal(new[] { "Άγιος Σπυρίδων" }, Store(db => db.GetEventsByUserID("7", "el_GR").Select(e => e.Title).ToList()));

            // Deleting by user id removes that user's events in every language and keeps events
            // that have no user.
            Assert.True(Store(db => db.DeleteAllEvents("7")));
            Assert.Equal(new[] { "Theophany" }, Store(db => db.GetEvents("en_US").Select(e => e.Title).ToList()));
        }

        static Tour Point(string tour, string title, string day, string point)
        {
            // Builds the key tour-el_GR-day-point, one row per point.
            return new Tour { TourIDLaguageCodeDayIDPointID = tour + "-el_GR-" + day + "-" + point, TourID = tour, LaguageCode = "el_GR", UserID = "7", Title = title, DayID = day, PointID = point };
        }

        [Fact]
        public void UserToursAreListedOncePerTitleAndReadPerDay()
        {
            TestApp.Start();
            var points = new[] { Point("5", "Paros", "1", "a"), Point("5", "Paros", "1", "b"), Point("5", "Paros", "2", "c"), Point("6", "Meteora", "1", "d") };
            Assert.True(Store(db => db.InsertTours(points)));

            // Four points give one row per title: two tours, with Meteora listed before Paros
            // although Paros was inserted first.
            Assert.Equal(new[] { "Meteora", "Paros" }, Store(db => db.GetUserTours("7", "el_GR").Select(t => t.Title).ToList()));
            // The day argument comes before the tour id here, while GetUserToursByTourID takes
            // only the tour id.
            Assert.Equal(new[] { "a", "b" }, Store(db => db.GetUserToursDayByTourID("7", "el_GR", "1", "5").Select(t => t.PointID).OrderBy(p => p).ToList()));
            Assert.Equal(3, Store(db => db.GetUserToursByTourID("7", "el_GR", "5").Count()));
            // A language with no tours returns null rather than an empty result.
            Assert.Null(Store(db => db.GetUserToursDay("7", "en_US", "1")));

            Assert.True(Store(db => db.DeleteUserTours("7", "el_GR")));
            Assert.Empty(Store(db => db.GetUserTours("7", "el_GR")));
        }

        [Fact]
        public void SavedPointsSkipDuplicatesAndRecordTheVisit()
        {
            TestApp.Start();
            // The repeated ID is skipped rather than treated as an error: the insert still returns
            // true and two rows remain.
            var saved = new[] { new UserSavedPoints { ID = "5-el_GR-1-a" }, new UserSavedPoints { ID = "5-el_GR-1-a" }, new UserSavedPoints { ID = "5-el_GR-1-b" } };
            Assert.True(Store(db => db.InsertUserSavedPoints(saved)));
            Assert.Equal(2, Store(db => db.SelectUserSavedPoints().Count()));

            Assert.True(Store(db => db.UpdateUserSavedPoints("5-el_GR-1-a", UserSavedPoints.Known)));
            // Updating an unknown ID returns false.
            Assert.False(Store(db => db.UpdateUserSavedPoints("no-such-point", UserSavedPoints.Known)));
            Assert.Equal(UserSavedPoints.Known, Store(db => db.GetUserSavedPoint("5-el_GR-1-a").HasPassed));
            // A point that was never updated keeps Unknown.
            Assert.Equal(UserSavedPoints.Unknown, Store(db => db.GetUserSavedPoint("5-el_GR-1-b").HasPassed));
        }
    }
}
