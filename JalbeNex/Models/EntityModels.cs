/*
 * Defines the row classes that SQLite.Net maps to four tables through its attributes: articles,
 * events, tour points and saved point visit states. Each table has a string primary key that the
 * caller builds by joining IDs, so one item can appear once per language, and a tour once per
 * language, day and point. Properties marked Ignore are not columns. They are worked out on each
 * read: image paths under Assets/SavedImages, a region number taken from an article's Destination,
 * and date parts taken from an event's DateStart with localised month names from AppResources.
 */
using JalbeNex.Models;
using JalbeNex.Resources;
using System;
using System.Linq;
using System.Globalization;
using SQLite.Net.Attributes;

namespace JalbeNex.Models
{
    #region Articles
    /// <summary>
    /// Each row is one article in one language. The primary key is a string with no AutoIncrement
    /// attribute, so the caller must fill ArticleIDLanguageCode before inserting.
    /// </summary>
    [TableAttribute("Articles")]
    public class Articles
    {
        /// <summary>
        /// Holds ArticleID combined with the language code, so one article can be stored once for
        /// each language.
        /// </summary>
        [PrimaryKeyAttribute]
        public string ArticleIDLanguageCode { get; set; }
        /// <summary>
        /// ArticleID holds only the article part of the key, so all language rows of one article
        /// share this value.
        /// </summary>
        public string ArticleID { get; set; }
        public string LaguageCode { get; set; }
        public string URL { get; set; }
        public string UserID { get; set; }
        public string MainImage { get; set; }
        /// <summary>
        /// Coordinates are kept as strings, so any code that does arithmetic with them must parse
        /// them first.
        /// </summary>
        public string Latitude { get; set; }
        public string Longtitude { get; set; }
        public string MoreInfoLink { get; set; }
        public string Parking { get; set; }
        public string Access { get; set; }
        public string OpeningHours { get; set; }
        public int UnescoMonument { get; set; }
        public string Description { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
        public int TypeId { get; set; }
        public string OtherNames { get; set; }
        public string XronologiaKataskeyhs { get; set; }
        public string ProtectedBy { get; set; }
        public string Address { get; set; }
        public string TK { get; set; }
        public string Street { get; set; }
        public string Number { get; set; }
        public string Metropolis { get; set; }
        public string City { get; set; }
        public string WebPage { get; set; }
        public string Destination { get; set; }
        public string CelebratedOn { get; set; }
        public int Proskynhma { get; set; }
        public string ImageID { get; set; }
        public string ThumbId { get; set; }
        /// <summary>
        /// Ignore keeps this out of the table. The path is built by prefixing the folder, so
        /// ImageID "a.jpg" gives "Assets/SavedImages/a.jpg". A null ImageID concatenates as empty
        /// and gives just the folder prefix.
        /// </summary>
        [IgnoreAttribute]
        public string ImageID_WP { get { return "Assets/SavedImages/" + ImageID; } }
        [IgnoreAttribute]
        public string ThumbId_WP { get { return "Assets/SavedImages/" + ThumbId; } }

        /// <summary>
        /// Kentriki Ellada == 3
        /// Πελοπόννησος == 9
        /// </summary>
        [IgnoreAttribute]
        public int MainCategoryID
        {
            // Maps a destination name to a region number from 1 to 9 by exact match. Spelling,
            // accents and dashes must match the stored text, for example "Πρέβεζα – Ζάλογγο" uses
            // an en dash. Names not in any list, and null, give 0.
            get
            {
                // The lists are split again on every read, so this property must not be used in
                // tight loops.
                string[] Anatoliki = "Αθήνα,Νησιά Σαρωνικού,Προάστια Αθήνας,Υπόλοιπη Αττική".Split(',');
                string[] Voreia = "Αλεξανδρούπολη,Δράμα,Καβάλα".Split(',');
                string[] KentrikiEllada = "Βέροια,Γρεβενά,Θεσσαλονίκη,Καστοριά,Κοζάνη,Πρέσπες,Σέρρες,Χαλκιδική".Split(',');
                string[] Anatoli = "Άρτα,Ιωάννινα,Καρδίτσα,Κόνιτσα,Μετέωρα & Καλαμπάκα,Όλυμπος - Ελασσόνα,Πάργα,Πρέβεζα – Ζάλογγο,Τρίκαλα".Split(',');
                string[] Dytiki = "Αγρίνιο,Βοιωτία,Εύβοια,Ιτέα - Άμφισσα,Καρπενήσι,Ναύπακτος".Split(',');
                string[] Aigaio = "Λέσβος,Σάμος,Χίος".Split(',');
                string[] Ionia = "Ζάκυνθος,Ιθάκη,Κέρκυρα,Κεφαλονιά,Λευκάδα".Split(',');
                string[] Kyklades = "Αμοργός,Νάξος,Πάρος,Σαντορίνη,Τήνος".Split(',');
                string[] Peloponisos = "Αίγιο,Ανδρίτσαινα,Άστρος - Λεωνίδιο,Καλάβρυτα,Καλαμάτα,Κόρινθος - Λουτράκι,Μάνη,Μονεμβασιά,Μυστράς & Σπάρτη,Ναύπλιο".Split(',');

                // The checks run in order from 1 to 9, and the first list that holds the name
                // wins, so a name added to two lists returns the lower number. Contains here is
                // LINQ on a string array and uses default string equality, which is ordinal and
                // case-sensitive. For example, "Νάξος" misses the first seven lists and returns 8.
                if (Anatoliki.Contains(Destination))
                {
                    return 1;
                }
                if (Voreia.Contains(Destination))
                {
                    return 2;
                }
                if (KentrikiEllada.Contains(Destination))
                {
                    return 3;
                }
                if (Anatoli.Contains(Destination))
                {
                    return 4;
                }
                if (Dytiki.Contains(Destination))
                {
                    return 5;
                }
                if (Aigaio.Contains(Destination))
                {
                    return 6;
                }
                if (Ionia.Contains(Destination))
                {
                    return 7;
                }
                if (Kyklades.Contains(Destination))
                {
                    return 8;
                }
                if (Peloponisos.Contains(Destination))
                {
                    return 9;
                }

                // 0 also results from near-misses such as a trailing space, for example "Αθήνα "
                // with a space at the end.
                return 0;
            }
        }
    }

    #endregion

    #region Event
    /// <summary>
    /// Each row is one event in one language, keyed by EventIDLanguageCode in the same way as
    /// Articles.
    /// </summary>
    [TableAttribute("Event")]
    public class Event
    {
        [PrimaryKeyAttribute]
        public string EventIDLanguageCode { get; set; }
        public string EventID { get; set; }
        public string UserID { get; set; }
        public string LanguageCode { get; set; }
        public string Latitude { get; set; }
        public string Longtitude { get; set; }
        public string Place { get; set; }
        public string DateStart { get; set; }
        public string DateEnd { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Destination { get; set; }
        public string Type { get; set; }
        public string MainImage { get; set; }
        public string Organiser { get; set; }
        public string OrganiserWebsite { get; set; }
        public string URL { get; set; }
        public string OtherNames { get; set; }
        public int Periodic { get; set; }
        public string ImageID { get; set; }
        public string ThumbId { get; set; }
        public int Downloaded { get; set; }

        /// <summary>
        /// Month, Day, Year and DayMonth are not stored and are recomputed from DateStart on every
        /// read. Because DateStart is a plain string column, these getters are the only place its
        /// format is checked, and they check it by throwing.
        /// </summary>
        [IgnoreAttribute]
        public string Month
        {
            // Gives the localised month name for DateStart. "MMM" is only returned if the month
            // falls outside 1 to 12, which the parse rules out.
            get
            {
                string result = "MMM";

                // DateStart must be exactly dd/MM/yyyy, for example "05/03/2024". Any other form,
                // or null, throws.
                DateTime date = DateTime.ParseExact(DateStart, "dd/MM/yyyy", CultureInfo.InvariantCulture);

                // The month is parsed with the invariant culture, but the name comes from
                // AppResources. The text shown therefore follows the resource culture in effect,
                // for example month 3 gives CalendarMarch.
                switch (date.Month)
                {
                    case 1:
                        result = AppResources.CalendarJanuary;
                        break;
                    case 2:
                        result = AppResources.CalendarFebruary;
                        break;
                    case 3:
                        result = AppResources.CalendarMarch;
                        break;
                    case 4:
                        result = AppResources.CalendarApril;
                        break;
                    case 5:
                        result = AppResources.CalendarMay;
                        break;
                    case 6:
                        result = AppResources.CalendarJune;
                        break;
                    case 7:
                        result = AppResources.CalendarJuly;
                        break;
                    case 8:
                        result = AppResources.CalendarAugust;
                        break;
                    case 9:
                        result = AppResources.CalendarSeptember;
                        break;
                    case 10:
                        result = AppResources.CalendarOctober;
                        break;
                    case 11:
                        result = AppResources.CalendarNovember;
                        break;
                    case 12:
                        result = AppResources.CalendarDecember;
                        break;
                }

                return result;
            }
        }

        [IgnoreAttribute]
        public string Day
        {
            get
            {
                // Gives the day with no leading zero, for example "05/03/2024" gives "5".
                DateTime date = DateTime.ParseExact(DateStart, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                return date.Day.ToString();
            }
        }

        [IgnoreAttribute]
        public string Year
        {
            get
            {
                // Same parse and the same exception rules as Month. For example, "05/03/2024"
                // gives "2024".
                DateTime date = DateTime.ParseExact(DateStart, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                return date.Year.ToString();
            }
        }

        [IgnoreAttribute]
        public string DayMonth
        {
            get
            {
                // For example "5" plus the March resource string; this parses DateStart twice.
                return Day + " " + Month;
            }
        }
    }
    #endregion

    #region Tours
    /// <summary>
    /// The class is named Tour but maps to the "Tours" table. Each row is one point on one day of
    /// one tour in one language, so the tour-level fields such as Title, Description and Duration
    /// repeat on every point row of that tour.
    /// </summary>
    [TableAttribute("Tours")]
    public class Tour
    {
        [PrimaryKeyAttribute]
        public string TourIDLaguageCodeDayIDPointID { get; set; }
        public string TourID { get; set; }
        public string LaguageCode { get; set; }
        public string UserID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public string MainImage { get; set; }
        public string Duration { get; set; }
        public string Type { get; set; }
        public string Destination { get; set; }
        public string Points { get; set; }

        public string ImageID { get; set; }
        public string ThumbId { get; set; }

        public int SuggestedRoute { get; set; }

        public int IsArticle { get; set; }
        public string DayID { get; set; }
        /// <summary>
        /// Position of the point within its day.
        /// </summary>
        public int PointOrder { get; set; }
        public string PointID { get; set; }
        public string PointTitle { get; set; }
        public string PointsLatitude { get; set; }
        public string PointsLongitude { get; set; }
        public string PointDestination { get; set; }
        public string PointURL { get; set; }
        public string PointType { get; set; }
        public int Downloaded { get; set; }
        public string PointImage { get; set; }
        public string PointImageID { get; set; }
        public string PointInstructions { get; set; }
        /// <summary>
        /// HavePassed on a Tour row and HasPassed in UserSavedPoints are separate columns in
        /// separate tables, and this code does not sync them.
        /// </summary>
        public int HavePassed { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Same folder prefix and null behaviour as Articles.ImageID_WP, for the tour-level image.
        /// </summary>
        [IgnoreAttribute]
        public string ImageID_WP { get { return "Assets/SavedImages/" + ImageID; } }
        [IgnoreAttribute]
        public string ThumbId_WP { get { return "Assets/SavedImages/" + ThumbId; } }
    }


    /// <summary>
    /// Holds the visit state of a point under its own ID, kept apart from the Tours rows.
    /// </summary>
    [TableAttribute("UserSavedPoints")]
    public class UserSavedPoints
    {
        /// <summary>
        /// At most one row may exist per ID. Inserting the same ID a second time breaks the primary
        /// key's uniqueness.
        /// </summary>
        [PrimaryKeyAttribute]
        public string ID { get; set; }
        public int HasPassed { get; set; }

        /// <summary>
        /// HasPassed values: the point is not yet visited, or visited.
        /// </summary>
        public const int Unknown = 0;
        /// <summary>
        /// These are constants, not properties, so SQLite.Net does not map them as columns. Compare
        /// HasPassed against Unknown (0) or Known (1) rather than against bare numbers.
        /// </summary>
        public const int Known = 1;
    }
    #endregion
}
