/*
 * Checks the shared helpers without starting the app. ServiceUris fills path placeholders in array
 * order, and Articles maps a destination to a region id by exact match. Event reads DateStart as
 * day/month/year, Validation checks the form of a mail address, and HelperFunctions.GetDistance
 * returns kilometres.
 */
using System;
using JalbeNex.Helpers;
using JalbeNex.Models;
using JalbeNex.Resources;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The shared part's rules that the jobs rest on: service paths, regions, event dates, mail
    /// and distance.
    /// </summary>
    public class SharedRulesTests
    {
        [Fact]
        public void ServiceUrisFillTheirPlaceholdersInTheServicesOrder()
        {
            // Values fill placeholders by position: the first array item goes after company-id,
            // the second after email-address.
            Assert.Equal("user/get-user-by-email-address/company-id/10154/email-address/a@b.gr", ServiceUris.UserUri(new[] { "10154", "a@b.gr" }));
            // The group id in this path comes from ServiceUris itself, not from the arguments.
            Assert.Equal("mobile-services-portlet.mobiles/check-new-content/group-id/10181/str-name/Event/timestamp/42", ServiceUris.CheckNewContentServiceUri("Event", "42"));
            Assert.Equal("mobile-services-portlet.mobiles/get-user-itineraries/group-id/10181/user-id/7/lang_id/el_GR", ServiceUris.UserItinerariesServiceUri(new[] { "7", "el_GR" }));
            // Unlike the other paths, this one begins with a slash.
            Assert.Equal("/mobile-services-portlet.mobiles/add-itinerary-note/itinerary-id/3/day/2/point-id/9/note/hi", ServiceUris.AddItineraryNoteuri(new[] { "3", "2", "9", "hi" }));

            // The account array is ordered as email, Facebook id, first name, last name and male
            // flag.
            var account = new[] { "a%40b.gr", "55", "Maria", "Pappa", "False" };
            string normal = ServiceUris.CreateUserAccountServiceUri(account, Enums.CreateAccountType.Normal);
            Assert.Contains("/email-address/a%40b.gr/facebook-id/55/", normal);
            Assert.Contains("/first-name/Maria/-middle-name/last-name/Pappa/", normal);
            Assert.Contains("/male/False/", normal);
            // Google accounts take the Facebook template, and Google_WP has no Facebook id.
            Assert.Equal(ServiceUris.CreateUserAccountServiceUri(account, Enums.CreateAccountType.Facebook), ServiceUris.CreateUserAccountServiceUri(account, Enums.CreateAccountType.Google));
            // Google_WP puts 0 as the Facebook id, so the second array value lands after
            // first-name.
            Assert.Contains("/email-address/a%40b.gr/facebook-id/0/-open-id/-locale/first-name/55/", ServiceUris.CreateUserAccountServiceUri(account, Enums.CreateAccountType.Google_WP));
            // Too few values for the placeholders throws FormatException rather than leaving a
            // placeholder in the path.
            Assert.Throws<FormatException>(() => ServiceUris.UserUri(new[] { "10154" }));
        }

        [Fact]
        public void ArticlesFallInTheirRegionByExactDestination()
        {
            // Region ids are keyed on the Greek destination names.
            Assert.Equal(1, new Articles { Destination = "Αθήνα" }.MainCategoryID);
            Assert.Equal(3, new Articles { Destination = "Θεσσαλονίκη" }.MainCategoryID);
            Assert.Equal(4, new Articles { Destination = "Πρέβεζα – Ζάλογγο" }.MainCategoryID);
            Assert.Equal(9, new Articles { Destination = "Ναύπλιο" }.MainCategoryID);
            // A hyphen for the en dash, another spelling, or no destination match no region.
            Assert.Equal(0, new Articles { Destination = "Πρέβεζα - Ζάλογγο" }.MainCategoryID);
            Assert.Equal(0, new Articles { Destination = "Athens" }.MainCategoryID);
            Assert.Equal(0, new Articles().MainCategoryID);
        }

        [Fact]
        public void EventDatesAreReadAsDayMonthYear()
        {
            // The day part 05 becomes "5" with no leading zero, and the month part 03 becomes the
            // March resource text. An ISO-style date fails to parse.
            var calendarEvent = new Event { DateStart = "05/03/2024" };
            Assert.Equal("5", calendarEvent.Day);
            Assert.Equal("2024", calendarEvent.Year);
            Assert.Equal(AppResources.CalendarMarch, calendarEvent.Month);
            Assert.Equal("5 " + AppResources.CalendarMarch, calendarEvent.DayMonth);
            Assert.Throws<FormatException>(() => new Event { DateStart = "2024-03-05" }.Day);
        }

        [Fact]
        public void MailMustHaveANameADomainAndNoSpaces()
        {
            // Each failing address breaks one rule: no @, no dot in the domain, or a space.
            Assert.True(Validation.MailIsValid("maria@example.gr"));
            Assert.False(Validation.MailIsValid("maria.example.gr"));
            Assert.False(Validation.MailIsValid("maria@example"));
            Assert.False(Validation.MailIsValid("ma ria@example.gr"));
        }

        [Fact]
        public void DistanceIsInKilometresBetweenLongitudeLatitudePairs()
        {
            // Athens to Thessaloniki is about 300 km as the crow flies.
            double distance = HelperFunctions.GetDistance(23.7293, 37.9837, 22.9444, 40.6401, 'K');
            // Checked as a range rather than an exact value. Identical points must give 0 to six
            // decimal places, with 'K' as the unit argument.
            Assert.InRange(distance, 295, 310);
            Assert.Equal(0, HelperFunctions.GetDistance(23.7293, 37.9837, 23.7293, 37.9837, 'K'), 6);
        }
    }
}
