using System;
using System.Linq;
using System.Threading.Tasks;
using CustomCalendar;
using MGDataAccessLibrary.Services;
using Xunit;

namespace PriviNix.Tests
{
    public class BookingTests
    {
        /// <summary>
        /// Logs in as the default manager, opens the Calendar, picks a building and then an
        /// amenity, and selects one day of December 2026. The start and end are the same date, so
        /// the range covers exactly that day.
        /// </summary>
        static TestPhone OpenDay(string building, string amenity, int day)
        {
            var phone = new TestPhone();
            phone.LogIn().Open("Calendar");
            phone.Phone.Tap(building);
            phone.Phone.Tap(amenity);
            var model = (BookingCalendarPageModel)phone.Phone.TopPage.BindingContext;
            // The selection is set inside Phone.Run, not assigned directly on the test thread.
            phone.Phone.Run(() => model.SelectedDates = new DateRange(new DateTime(2026, 12, day), new DateTime(2026, 12, day)));
            return phone;
        }

        [Fact]
        public async Task PendingBookingsAreApprovedOrDeclinedWithANote()
        {
            // Each block gets its own TestPhone, so the decline below starts from a fresh copy of
            // the data file and a new server.
            using (var phone = OpenDay("Harbor View Apartments - 120 Harbor St", "Rooftop Lounge", 11))
            {
                phone.Phone.Tap("John Carter");
                phone.Phone.Tap("View guest list");
                Assert.Contains("Anna Carter\nTom Reed\nLucy Reed", phone.Screen);
                phone.Phone.Tap("Guest list:");
                phone.Phone.Type("Notes", "Enjoy the party");
                phone.Phone.Tap("Approve");
                Assert.DoesNotContain("[Approve]", phone.Screen);
                // The result is read back from the server's data, so this checks the stored status
                // and note, not just what the screen shows.
                var booking = (await DataAccessService.GetBookings()).Data.Single(b => b.Id == 1);
                Assert.Equal(("Approved", "Enjoy the party"), (booking.Status, booking.Note));
            }
            using (var phone = OpenDay("Riverside Lofts - 8 River Rd", "Guest Suite", 14))
            {
                phone.Phone.Tap("Sarah Patel");
                phone.Phone.Type("Notes", "Closed for the holiday");
                phone.Phone.Tap("Decline");
                Assert.Contains("Declined", phone.Screen);
                Assert.Equal("Declined", (await DataAccessService.GetBookings()).Data.Single(b => b.Id == 3).Status);
            }
        }

        [Fact]
        public void NewBookingTakesAFreeSlotOnly()
        {
            using var phone = OpenDay("Harbor View Apartments - 120 Harbor St", "Rooftop Lounge", 11);
            phone.Phone.Tap("New booking");
            var model = (CreateBookingPageModel)phone.Phone.TopPage.BindingContext;
            // Free finds a slot by its exact time. Single throws if that time is missing or
            // appears twice, so every checked time must be a slot. It captures the variable model,
            // so after model is reassigned below it reads the new page.
            bool Free(int hour, int minute) => model.FromTimes.Single(s => s.Time == new TimeSpan(hour, minute, 0)).IsAvailable;
            Assert.False(Free(18, 0));
            Assert.True(Free(10, 0));
            phone.Phone.Tap("Emily Nguyen");
            phone.Phone.Tap("6:00 PM");
            Assert.Contains("That time is not available.", phone.Screen);
            // The first tap sets the from-time. The second tap on the same time is taken as the
            // to-time and rejected, because the to-time must be later.
            phone.Phone.Tap("10:00 AM");
            phone.Phone.Tap("10:00 AM");
            Assert.Contains("Choose a to-time after 10:00 AM.", phone.Screen);
            phone.Phone.Tap("11:00 AM");
            phone.Phone.Tap("Book");
            Assert.Contains("Emily Nguyen", phone.Screen);
            Assert.Contains("Pending", phone.Screen);

            phone.Phone.Tap("New booking");
            model = (CreateBookingPageModel)phone.Phone.TopPage.BindingContext;
            // The 10:00 to 11:00 booking now blocks both 10:00 and 10:30, while 11:00 stays free,
            // so the end time is not counted as taken.
            Assert.False(Free(10, 0));
            Assert.False(Free(10, 30));
            Assert.True(Free(11, 0));
        }
    }
}
