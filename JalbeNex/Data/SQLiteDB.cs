/*
 * Wraps one SQLite connection, obtained from the platform's ISQLite service, with read and write
 * methods for application settings, articles, events, image uploads, tours and user saved points.
 * Every method takes the same instance-wide lock before touching the connection, so calls through
 * one instance run one at a time. Most methods catch any exception and turn it into false, an
 * empty list or a blank object, so callers cannot tell a failed query from an empty table; several
 * reads and one write let exceptions reach the caller. Articles, events and tours are filtered by
 * a language code, and many rows are tied to a user through a UserID column that other methods
 * set, clear or match.
 */
using System;
using System.Collections.Generic;
using SQLite.Net;
using System.Linq;
using JalbeNex.Models;
using JalbeNex.Data;
using JalbeNex.Interfaces;
using Xamarin.Forms;

namespace JalbeNex.Data
{
    /// <summary>
    /// One instance holds one connection for its lifetime; the constructor resolves ISQLite at
    /// once, so the platform implementation must already be registered when it runs.
    /// </summary>
    public class SQLiteDB
    {
        /// <summary>
        /// Opened once in the constructor and used by every method; it is never reassigned or
        /// closed here.
        /// </summary>
        SQLiteConnection database;
        /// <summary>
        /// Guards every use of database. It is per instance, so two SQLiteDB objects do not block
        /// each other.
        /// </summary>
        object locker = new object();

        public SQLiteDB()
        {
            // DependencyService.Get returns the implementation registered for ISQLite on the
            // running platform, and GetConnection supplies the connection all methods share.
            database = DependencyService.Get<ISQLite>().GetConnection();
        }

        /// <summary>
        /// Wipes and rebuilds five tables, first dropping all of them and then creating all of
        /// them, so every row in those tables is lost; CreateTable builds each schema from its
        /// model class.
        /// </summary>
        protected void InitializeDB()
        {
            database.DropTable<ApplicationSettings>();
            database.DropTable<Articles>();
            database.DropTable<Event>();
            database.DropTable<Tour>();
            database.DropTable<ImageUpload>();
            database.CreateTable<ApplicationSettings>();
            database.CreateTable<Articles>();
            database.CreateTable<Event>();
            database.CreateTable<Tour>();
            database.CreateTable<ImageUpload>();
        }

#region ApplicationSettings

        /// <summary>
        /// Returns every settings row as a materialized list, so the caller can enumerate it after
        /// the lock is released; any error gives an empty list.
        /// </summary>
        public IEnumerable<ApplicationSettings> GetApplicationSettings()
        {
            lock (locker)
            {
                try
                {
                    return (from i in database.Table<ApplicationSettings>() select i).ToList();
                }
                catch (Exception ex)
                {
                    return new List<Models.ApplicationSettings>();
                }
            }
        }

        /// <summary>
        /// Looks up a setting by its ID key, for example "LanguageCode". A missing key gives null,
        /// while a query error gives a new blank ApplicationSettings, so callers see two different
        /// kinds of empty result.
        /// </summary>
        public ApplicationSettings GetApplicationSetting(string ApplicationSettingsCode)
        {
            lock (locker)
            {
                try
                {
                    return database.Table<ApplicationSettings>().FirstOrDefault(x => x.ID == ApplicationSettingsCode);
                }
                catch (Exception ex)
                {
                    return new ApplicationSettings();
                }
            }
        }

        /// <summary>
        /// Seeds the defaults only when the table is empty and reports whether it inserted them; if
        /// the table holds even one row it returns false and leaves existing values alone, so it
        /// can be called on every start-up.
        /// </summary>
        public bool InitializeAllApplicationSettings()
        {
            lock (locker)
            {
                try
                {
                    if (database.Table<ApplicationSettings>().Count() < 1)
                    {
                        // GlobalCETimestamp starts as whole milliseconds since the Unix epoch in
                        // UTC, stored as a string; one second after the epoch would give "1000".
                        // The other keys start empty or with fixed values such as "true", "1" and
                        // "0".
                        var settings = new List<ApplicationSettings>()
                            {
                                new ApplicationSettings(){ID = "LanguageCode", Description = ""},
                                new ApplicationSettings(){ID = "HasRunBefore", Description = ""},
                                new ApplicationSettings(){ID = "LocationAccess", Description = "true"},
                                new ApplicationSettings(){ID = "UserName", Description = ""},
                                new ApplicationSettings(){ID = "Password", Description = ""},
                                new ApplicationSettings(){ID = "Credentials", Description = ""},
                                new ApplicationSettings(){ID = "UserEmail", Description = ""},
                                new ApplicationSettings(){ID = "CurrentUserID", Description = ""},
                                new ApplicationSettings(){ID = "RATimestamp", Description = ""},
                                new ApplicationSettings(){ID = "CETimestamp", Description = ""},
                                new ApplicationSettings(){ID = "GlobalCETimestamp", Description = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds).ToString()},
                                new ApplicationSettings(){ID = "URTimestamp", Description = ""},
                                new ApplicationSettings(){ID = "FilterCategory1", Description = "1"},
                                new ApplicationSettings(){ID = "FilterCategory2", Description = "1"},
                                new ApplicationSettings(){ID = "FilterCategory3", Description = "1"},
                                new ApplicationSettings(){ID = "FilterDistance", Description = "0"}
                            };
                        if (settings != null)
                        {
                            // The second argument runs all inserts in one transaction, so a
                            // failure part way rolls the batch back and the catch returns false.
                            database.InsertAll(settings, true);
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Changes only the Description of the row whose ID matches, through a parameterised
        /// statement. It returns true even when no row has that ID, because the affected-row count
        /// from Execute is not checked.
        /// </summary>
        public bool UpdateApplicationSetting(ApplicationSettings applicationSetting)
        {
            lock (locker)
            {
                try
                {
                    // A null ID skips the update and returns false.
                    if (applicationSetting.ID != null)
                    {
                        // A null Description makes ToString throw, and the catch turns that into
                        // false.
                        database.Execute("UPDATE ApplicationSettings SET Description=? " +
                            "WHERE ID=?", applicationSetting.Description.ToString(), applicationSetting.ID.ToString());
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Updates each setting by primary key in a separate call with no surrounding transaction;
        /// if one throws, the earlier ones stay written and the method returns false.
        /// </summary>
        public bool UpdateApplicationSettings(IEnumerable<ApplicationSettings> applicationSettingList)
        {
            lock (locker)
            {
                try
                {
                    foreach (ApplicationSettings applicationSetting in applicationSettingList)
                    {
                        database.Update(applicationSetting);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Empties the settings table; InitializeAllApplicationSettings will then seed the defaults
        /// again on its next call.
        /// </summary>
        public bool DeleteAllApplicationSettings()
        {
            lock (locker)
            {
                try
                {
                    database.DeleteAll<ApplicationSettings>();
                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

#endregion

#region Articles

        /// <summary>
        /// Inserts the whole list in one transaction; a duplicate key or other error rolls back the
        /// batch and returns false. A null list returns false without touching the database.
        /// </summary>
        public bool InsertArticles(IEnumerable<Articles> articleList)
        {
            lock (locker)
            {
                try
                {
                    if (articleList != null)
                    {
                        database.InsertAll(articleList, true);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Filters on the LaguageCode column as the model spells it; the list is built inside the
        /// lock and errors give an empty list.
        /// </summary>
        public IEnumerable<Articles> GetArticles(string LanguageCode)
        {
            lock (locker)
            {
                try
                {
                    List<Articles> articles = database.Table<Articles>().Where(x => x.LaguageCode == LanguageCode).ToList();
                    return articles;
                }
                catch (Exception ex)
                {
                    return new List<Articles>();
                }
            }
        }

        /// <summary>
        /// Narrows GetArticles further by TypeId, so a Category with no articles and a failed query
        /// both give an empty list.
        /// </summary>
        public IEnumerable<Articles> GetArticlesByType(string LanguageCode, int Category)
        {
            lock (locker)
            {
                try
                {
                    List<Articles> articles = database.Table<Articles>().Where(x => x.LaguageCode == LanguageCode).Where(x => x.TypeId == Category).ToList();
                    return articles;
                }
                catch (Exception ex)
                {
                    return new List<Articles>();
                }
            }
        }

        /// <summary>
        /// Finds every article owned by UserID, sets its UserID to null and writes them back in one
        /// transaction. The returned list holds the cleared objects; on error the transaction rolls
        /// back and an empty list comes back instead.
        /// </summary>
        public IEnumerable<Articles> ClearUserIDFromArticles(string UserID)
        {
            lock (locker)
            {
                try
                {
                    var articles = database.Table<Articles>().Where(x => x.UserID == UserID).ToList();

                    foreach (var article in articles)
                    {
                        article.UserID = null;
                    }

                    database.UpdateAll(articles, true);
                    
                    return articles;
                }
                catch(Exception ex)
                {
                    return new List<Articles>();
                }
            }
        }

        /// <summary>
        /// Assigns UserID to articles picked by a composite key built as article ID, hyphen,
        /// language: ID "12" with lang "en" matches ArticleIDLanguageCode "12-en". Each match is
        /// updated on its own with no try/catch, so an error reaches the caller and leaves earlier
        /// updates in place.
        /// </summary>
        public IEnumerable<Articles> UpdateUserIDFromArticles(string[] ArticleID, string UserID, string lang)
        {
            // Collects the updated rows across all IDs; an ID with no matching row adds nothing.
            var updatedArticles = new List<Articles>();
            lock (locker)
            {
                foreach (var ArticleId in ArticleID)
                {
                    var queryterm = ArticleId + "-" + lang;
                    var articles = database.Table<Models.Articles>().Where(x => x.ArticleIDLanguageCode == queryterm).ToList();
                    foreach (var article in articles){
                        if (article != null)
                        {
                            article.UserID = UserID;
                            database.Update(article);
                            updatedArticles.Add(article);
                        }
                    }
                }
                // The articles the user was set on, in the order of the given IDs.
                return updatedArticles;
            }
        }

        /// <summary>
        /// Gives null when no row matches both the ID and the language.
        /// </summary>
        public Articles GetArticlesByID(string ArticleID)
        {
            lock (locker)
            {
                // The article's row in the app's current language. Errors here are not caught.
                Articles article = database.Table<Articles>().Where(x => x.ArticleID == ArticleID).Where(x => x.LaguageCode == Resources.AppResources.LanguageCode).FirstOrDefault();
                return article;
            }
        }

        /// <summary>
        /// Returns every article owned by UserID in any language; errors are not caught.
        /// </summary>
        public IEnumerable<Articles> GetArticlesByUserID(string UserID)
        {
            lock (locker)
            {
                List<Articles> articles = database.Table<Articles>().Where(x => x.UserID == UserID).ToList();
                return articles;
            }
        }

        /// <summary>
        /// The language filter runs in the query; the grouping then runs in memory over the
        /// matching rows.
        /// </summary>
        public IEnumerable<Articles> GetArticleCategories(string LanguageCode)
        {
            lock (locker)
            {
                // The distinct Destination values for the language act as categories. One
                // representative article is returned per Destination, read inside the lock.
                return database.Table<Articles>().Where(x => x.LaguageCode == LanguageCode).GroupBy(x => x.Destination).Select(g => g.First()).ToList();
            }
        }

        /// <summary>
        /// Returns the articles with one Destination value, as listed by GetArticleCategories, in
        /// the given language; errors are not caught.
        /// </summary>
        public IEnumerable<Articles> GetArticlesByCategory(string CategoryName, string LanguageCode)
        {
            lock (locker)
            {
                return database.Table<Articles>().Where(x => x.Destination == CategoryName).Where(x => x.LaguageCode == LanguageCode).ToList();
            }
        }

        /// <summary>
        /// Updates by primary key; a null ArticleID returns false without writing.
        /// </summary>
        public bool UpdateArticle(Articles article)
        {
            lock (locker)
            {
                try
                {
                    if (article.ArticleID != null)
                    {
                        database.Update(article);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Updates the whole list in one transaction, so either all rows are written or, on error,
        /// none are and the result is false.
        /// </summary>
        public bool UpdateArticles(IEnumerable<Articles> articleList)
        {
            lock (locker)
            {
                try
                {
                    database.UpdateAll(articleList, true);
                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Removes every article in every language and for every user.
        /// </summary>
        public bool DeleteAllArticles()
        {
            lock (locker)
            {
                try
                {
                    database.DeleteAll<Articles>();
                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

#endregion

#region Events

        /// <summary>
        /// Uses insert-or-replace, so an event whose primary key already exists overwrites the
        /// stored row instead of failing; a null list returns false.
        /// </summary>
        public bool InsertEvents(IEnumerable<Event> eventList)
        {
            lock (locker)
            {
                try
                {
                    //beware of litestore unique constraints violations - must wrap a try/catch
                    if (eventList != null)
                    {
                        database.InsertOrReplaceAll(eventList);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Rows for the language are read into a list inside the lock; OrderBy is deferred, so
        /// sorting and date parsing run when the caller enumerates, after the lock is released,
        /// over that in-memory list.
        /// </summary>
        public IEnumerable<Event> GetEvents(string lang)
        {
            lock (locker)
            {
                var events = database.Table<Event>().Where(x => x.LanguageCode == lang).ToList();
                // DateStart must be day, month and four-digit year separated by slashes, so a
                // value starting "05/03/" is the fifth day of the third month; a value in any
                // other form throws FormatException while the caller enumerates.
                return events.OrderBy(x => DateTime.ParseExact(x.DateStart, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Same ordering and deferred parsing as GetEvents, limited to events whose UserID matches.
        /// </summary>
        public IEnumerable<Event> GetEventsByUserID(string UserID, string lang)
        {
            lock (locker)
            {
                var events = database.Table<Event>().Where(x => x.UserID == UserID).Where(x => x.LanguageCode == lang).ToList();
                return events.OrderBy(c => DateTime.ParseExact(c.DateStart, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Updates by primary key; a null EventID returns false without writing.
        /// </summary>
        public bool UpdateEvent(Event calendarEvent)
        {
            lock (locker)
            {
                try
                {
                    if (calendarEvent.EventID != null)
                    {
                        database.Update(calendarEvent);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Writes all events in one transaction; any error rolls them back and returns false.
        /// </summary>
        public bool UpdateEvents(IEnumerable<Event> eventList)
        {
            lock (locker)
            {
                try
                {
                    database.UpdateAll(eventList, true);
                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Deletes only the events of the given UserID, across all languages, one row at a time
        /// with no transaction; if a delete fails, the earlier ones stay deleted and false is
        /// returned.
        /// </summary>
        public bool DeleteAllEvents(string UserID)
        {
            lock (locker)
            {
                try
                {
                    var events = database.Table<Event>().Where(x => x.UserID == UserID).ToList();

                    foreach (var ev in events)
                    {
                        database.Delete(ev);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }

        }
#endregion

#region Image

        /// <summary>
        /// Inserts a single row; a null image returns false, and an insert error such as a key
        /// conflict also returns false.
        /// </summary>
        public bool InsertImage(ImageUpload ImageToUpload)
        {
            lock (locker)
            {
                try
                {
                    if (ImageToUpload != null)
                    {
                        database.Insert(ImageToUpload);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns every stored upload as a list; errors are not caught.
        /// </summary>
        public IEnumerable<ImageUpload> GetImages()
        {
            lock (locker)
            {
                return (from i in database.Table<ImageUpload>() select i).ToList();
            }
        }

#endregion

#region Tour


        /// <summary>
        /// Inserts the whole list in one transaction, so a key conflict on any tour rolls back all
        /// of them and returns false.
        /// </summary>
        public bool InsertTours(IEnumerable<Tour> tourList)
        {
            lock (locker)
            {
                try
                {
                    if (tourList != null)
                    {
                        database.InsertAll(tourList, true);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                    
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// SuggestedRoute is compared with 1, so only rows holding that value are returned for the
        /// language.
        /// </summary>
        public IEnumerable<Tour> GetSuggestedTours(string LangCode)
        {
            lock (locker)
            {
                try
                {
                    var Tours = database.Table<Tour>().Where(y => y.SuggestedRoute == 1).Where(x => x.LaguageCode == LangCode).ToList();
                    return Tours;
                }
                catch (Exception ex)
                {
                    return new List<Tour>();
                }
            }
        }

        /// <summary>
        /// After filtering, rows are reduced to one per Title, keeping the first read, then ordered
        /// by Title; grouping and sorting run when the caller enumerates the in-memory list. Two
        /// rows with the same title and different DayID values yield one entry.
        /// </summary>
        public IEnumerable<Tour> GetUserTours(string UserID, string LangCode)
        {
            lock (locker)
            {
                try
                {
                    var Tours = database.Table<Tour>().Where(y => y.UserID == UserID).Where(x => x.LaguageCode == LangCode).ToList();
                    return Tours.GroupBy(x => x.Title).Select(y => y.First()).OrderBy(x => x.Title);
                }
                catch (Exception ex)
                {
                    return new List<Tour>();
                }
            }
        }

        /// <summary>
        /// Returns the first tour row matching user, language and DayID, or null when none matches;
        /// a query error instead gives a blank Tour.
        /// </summary>
        public Tour GetUserToursDay(string UserID, string LangCode, string DayID)
        {
            lock (locker)
            {
                try
                {
                    var Tours = database.Table<Tour>().Where(y => y.UserID == UserID).Where(x => x.LaguageCode == LangCode).Where(y => y.DayID == DayID).FirstOrDefault();
                    return Tours;
                }
                catch (Exception ex)
                {
                    return new Tour();
                }
            }
        }

        /// <summary>
        /// Adds TourID to the filters of GetUserToursDay and returns all matching rows rather than
        /// the first.
        /// </summary>
        public List<Tour> GetUserToursDayByTourID(string UserID, string LangCode, string DayID, string TourID)
        {
            lock (locker)
            {
                try
                {
                    var Tours = database.Table<Tour>().Where(y => y.UserID == UserID).Where(y => y.TourID == TourID).Where(x => x.LaguageCode == LangCode).Where(y => y.DayID == DayID).ToList();
                    return Tours;
                }
                catch (Exception ex)
                {
                    return new List<Tour>();
                }
            }
        }

        /// <summary>
        /// Returns every row of one tour for the user and language, in the order the query yields
        /// them.
        /// </summary>
        public IEnumerable<Tour> GetUserToursByTourID(string UserID, string LangCode, string TourID)
        {
            lock (locker)
            {
                try
                {
                    var Tours = database.Table<Tour>().Where(y => y.UserID == UserID).Where(x => x.LaguageCode == LangCode).Where(y => y.TourID == TourID).ToList();
                    return Tours;
                }
                catch (Exception ex)
                {
                    return new List<Tour>();
                }
            }
        }

        /// <summary>
        /// Deletes the user's tours in one language only, one row at a time without a transaction;
        /// a failure part way keeps the earlier deletes and returns false.
        /// </summary>
        public bool DeleteUserTours(string UserID, string LangCode)
        {
            lock (locker)
            {
                try
                {
                    var Tours = database.Table<Tour>().Where(y => y.UserID == UserID).Where(x => x.LaguageCode == LangCode).ToList();
                    foreach (var tour in Tours)
                    {
                        database.Delete(tour);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }       
        }
#endregion

#region Usersavedpoint
        /// <summary>
        /// Each point is inserted on its own inside its own try, so a failing point is skipped and
        /// the rest still go in. The result is true for any non-null list, even if every insert
        /// failed, and false only for null.
        /// </summary>
        public bool InsertUserSavedPoints(IEnumerable<UserSavedPoints> Points)
        {
            lock (locker)
            {
                if (Points != null)
                {
                    foreach (var point in Points)
                    {
                        try
                        {
                            database.Insert(point);
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                        }
                        
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns every saved point; on error the catch falls through to the empty list below.
        /// </summary>
        public IEnumerable<UserSavedPoints> SelectUserSavedPoints()
        {
            lock (locker)
            {
                try
                {
                    var points = database.Table<UserSavedPoints>().ToList();
                    return points;
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
                return new List<UserSavedPoints>();
            }
        }

        /// <summary>
        /// Sets HasPassed to BeenHere on the point whose ID matches. A null PointID does nothing
        /// and still returns true; an ID with no row leaves point null, setting HasPassed then
        /// throws, and the catch returns false.
        /// </summary>
        public bool UpdateUserSavedPoints(string PointID, int BeenHere)
        {
            lock (locker)
            {
                if (PointID != null)
                {
                    try
                    {
                        UserSavedPoints point = database.Table<UserSavedPoints>().Where(x => x.ID == PointID).FirstOrDefault();
                        point.HasPassed = BeenHere;
                        database.Update(point);
                        point = null;
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Matches the argument against the ID column as one string; a missing row gives null, a
        /// query error a blank UserSavedPoints.
        /// </summary>
        public UserSavedPoints GetUserSavedPoint(string TourIDLaguageCodeDayIDPointID)
        {
            lock (locker)
            {
                try
                {
                    var points = database.Table<UserSavedPoints>().Where(x => x.ID == TourIDLaguageCodeDayIDPointID).FirstOrDefault();
                    return points;
                }
                catch (Exception ex)
                {
                    return new UserSavedPoints();
                }
            }         
        }

        /// <summary>
        /// Returns every saved point in the table with no filter, like SelectUserSavedPoints, but
        /// typed as a List.
        /// </summary>
        public List<UserSavedPoints> GetAllTourPoints()
        {
            lock (locker)
            {
                try
                {
                    var tourpoints = database.Table<UserSavedPoints>().ToList();
                    return tourpoints;
                }
                catch (Exception ex)
                {
                    return new List<UserSavedPoints>();
                }
            }
        }
#endregion
    }
}
