/*
 * Feeds hand-written portal answers straight to the DeserializeJson helpers, without the app
 * running, and checks the keys, user ids and image names of the rows they build. It also checks
 * that error objects and plain text come back as nothing rather than failing.
 */
using JalbeNex.Helpers;
using Xunit;

namespace Tests
{
    /// <summary>
    /// How the portal's answers become stored rows: their keys and the names of their images.
    /// </summary>
    public class DeserializeJsonTests
    {
        [Fact]
        public void EventsAreKeyedPerLanguageAndNameTheirImage()
        {
            // The event key joins event id and language with a dash, and the user id comes from
            // the second argument. ImageID is the image path's file name without its extension.
            var events = DeserializeJson.DeserializeCalendarEvents("[{\"eventId\":\"30101\",\"languageId\":\"el_GR\",\"title\":\"Θεοφάνια\",\"dateStart\":\"06/01/2027\",\"longitude\":\"25.1\",\"periodic\":1,\"image\":\"/documents/10181/0/event-30101.png\"}]", "7");

            var calendarEvent = Assert.Single(events);
            Assert.Equal("30101-el_GR", calendarEvent.EventIDLanguageCode);
            Assert.Equal("7", calendarEvent.UserID);
            Assert.Equal("25.1", calendarEvent.Longtitude);
            Assert.Equal(1, calendarEvent.Periodic);
            Assert.Equal("/documents/10181/0/event-30101.png", calendarEvent.MainImage);
            Assert.Equal("event-30101", calendarEvent.ImageID);
        }

        [Fact]
        public void RoutePointsAreKeyedByTourLanguageDayAndPoint()
        {
            // The route key joins itinerary id, the language passed in, day and point id with
            // dashes. Unlike events, both image ids keep the file name but with the extension
            // changed to .jpg.
            var tours = DeserializeJson.DeserializeUserRoutes("[{\"itineraryId\":\"40101\",\"day\":2,\"pointId\":\"11601\",\"isArticle\":1,\"pointOrder\":1,\"title\":\"Paros\",\"points\":\"11601\",\"image\":\"/documents/10181/0/itinerary-40101.png\",\"pointImage\":\"/documents/10181/0/point-11601.png\",\"note\":\"Worth it\"}]", "7", "en_US");

            var tour = Assert.Single(tours);
            Assert.Equal("40101-en_US-2-11601", tour.TourIDLaguageCodeDayIDPointID);
            Assert.Equal("7", tour.UserID);
            Assert.Equal("en_US", tour.LaguageCode);
            Assert.Equal("2", tour.DayID);
            Assert.Equal(1, tour.IsArticle);
            Assert.Equal("itinerary-40101.jpg", tour.ThumbId);
            Assert.Equal("point-11601.jpg", tour.PointImageID);
            Assert.Equal("Worth it", tour.Comment);
        }

        [Fact]
        public void AnythingButTheExpectedAnswerReadsAsNothing()
        {
            // Only the literal true counts as new content; an error object reads as false.
            Assert.True(DeserializeJson.DeserializeCheckNewContent("true"));
            Assert.False(DeserializeJson.DeserializeCheckNewContent("false"));
            Assert.False(DeserializeJson.DeserializeCheckNewContent("{\"exception\":\"Authenticated access required\"}"));
            // An error object or plain text gives an empty list, not an exception, even with a
            // null user id.
            Assert.Empty(DeserializeJson.DeserializeCalendarEvents("{\"exception\":\"Authenticated access required\"}", null));
            Assert.Empty(DeserializeJson.DeserializeUserRoutes("Connection refused", "7", "en_US"));
        }
    }
}
