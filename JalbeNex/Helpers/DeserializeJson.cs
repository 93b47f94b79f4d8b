using JalbeNex.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace JalbeNex.Helpers
{
    /// <summary>
    /// Reads the portal's JSON answers into the stored models. Any other answer (an error text,
    /// an empty body or an {"exception": ...} object) gives false or an empty list.
    /// </summary>
    public static class DeserializeJson
    {
        /// <summary>
        /// check-new-content answers true or false.
        /// </summary>
        public static bool DeserializeCheckNewContent(string json)
        {
            var token = Parse(json);
            return token != null && token.Type == JTokenType.Boolean && (bool)token;
        }

        /// <summary>
        /// An array of events, one object per event and language. Keys are "EventID-LanguageCode";
        /// ImageID is the image's file name without extension, since the pages save and read it
        /// as ImageID + ".jpg". UserID is null for the global events.
        /// </summary>
        public static List<Event> DeserializeCalendarEvents(string json, string UserID)
        {
            var events = new List<Event>();
            var rows = Parse(json) as JArray;

            if (rows == null)
            {
                return events;
            }

            foreach (var row in rows)
            {
                var imageId = AppImages.GetImageNameFromUrl((string)row["image"] ?? "");

                events.Add(new Event
                {
                    EventIDLanguageCode = (string)row["eventId"] + "-" + (string)row["languageId"],
                    EventID = (string)row["eventId"],
                    UserID = UserID,
                    LanguageCode = (string)row["languageId"],
                    Latitude = (string)row["latitude"],
                    Longtitude = (string)row["longitude"],
                    Place = (string)row["place"],
                    DateStart = (string)row["dateStart"],
                    DateEnd = (string)row["dateEnd"],
                    Title = (string)row["title"],
                    Description = (string)row["description"],
                    Destination = (string)row["destination"],
                    Type = (string)row["type"],
                    MainImage = (string)row["image"],
                    Organiser = (string)row["organiser"],
                    OrganiserWebsite = (string)row["organiserWebsite"],
                    URL = (string)row["url"],
                    OtherNames = (string)row["otherNames"],
                    Periodic = (int?)row["periodic"] ?? 0,
                    ImageID = imageId,
                    ThumbId = imageId
                });
            }

            return events;
        }

        /// <summary>
        /// An array with one object per point of each day of the user's itineraries in one
        /// language. Keys are "TourID-LanguageCode-DayID-PointID"; ImageID, ThumbId and
        /// PointImageID are the images' file names with ".jpg", the names they are saved and read
        /// back by.
        /// </summary>
        public static List<Tour> DeserializeUserRoutes(string json, string UserID, string lang)
        {
            var tours = new List<Tour>();
            var rows = Parse(json) as JArray;

            if (rows == null)
            {
                return tours;
            }

            foreach (var row in rows)
            {
                var imageId = AppImages.GetImageNameFromUrl((string)row["image"] ?? "") + ".jpg";

                tours.Add(new Tour
                {
                    TourIDLaguageCodeDayIDPointID = (string)row["itineraryId"] + "-" + lang + "-" + (string)row["day"] + "-" + (string)row["pointId"],
                    TourID = (string)row["itineraryId"],
                    LaguageCode = lang,
                    UserID = UserID,
                    Title = (string)row["title"],
                    Description = (string)row["description"],
                    Url = (string)row["url"],
                    MainImage = (string)row["image"],
                    Duration = (string)row["duration"],
                    Type = (string)row["type"],
                    Destination = (string)row["destination"],
                    Points = (string)row["points"],
                    ImageID = imageId,
                    ThumbId = imageId,
                    IsArticle = (int?)row["isArticle"] ?? 0,
                    DayID = (string)row["day"],
                    PointOrder = (int?)row["pointOrder"] ?? 0,
                    PointID = (string)row["pointId"],
                    PointTitle = (string)row["pointTitle"],
                    PointsLatitude = (string)row["latitude"],
                    PointsLongitude = (string)row["longitude"],
                    PointDestination = (string)row["pointDestination"],
                    PointURL = (string)row["pointUrl"],
                    PointType = (string)row["pointType"],
                    PointImage = (string)row["pointImage"],
                    PointImageID = AppImages.GetImageNameFromUrl((string)row["pointImage"] ?? "") + ".jpg",
                    PointInstructions = (string)row["instructions"],
                    Comment = (string)row["note"]
                });
            }

            return tours;
        }

        /// <summary>
        /// Null when the text is not JSON.
        /// </summary>
        private static JToken Parse(string json)
        {
            try
            {
                return JToken.Parse(json);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
