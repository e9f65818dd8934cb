/*
 * Taps the custom controls directly, without a page, and checks how their state and look change
 * with each tap.
 */
using System;
using System.Linq;
using PriviNix.Controls;
using Xamarin.Forms;
using Xunit;

namespace PriviNix.Tests
{
    public class ControlTests
    {
        /// <summary>
        /// Fires the view's single tap recognizer; Single throws if the view has none or more than
        /// one.
        /// </summary>
        static void Tap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(view);

        [Fact]
        public void ListCheckboxTapTogglesAndRaisesCheckedChanged()
        {
            var box = new ListCheckbox { LabelText = "Pets allowed", Variant = "green" };
            var changes = 0;
            box.CheckedChanged += (sender, e) => changes++;
            var image = box.FindByName<Image>("MainImage");
            // One tap checks the box, and with the green variant set, both the image and the
            // background follow that variant.
            Tap(box);
            Assert.True(box.IsChecked);
            Assert.Equal("lcb_checked_green.png", ((FileImageSource)image.Source).File);
            Assert.Equal(Color.FromHex("#EBF4FF"), box.BackgroundColor);
            box.Variant = null;
            // These two taps uncheck and then recheck the box, now with no variant, so the plain
            // checked image is used.
            Tap(box);
            Tap(box);
            Assert.Equal("lcb_checked.png", ((FileImageSource)image.Source).File);
            Assert.Equal(Color.FromHex("#318AF9"), box.FindByName<Label>("MainLabel").TextColor);
            Tap(box);
            // Four taps in all raise CheckedChanged four times, once per toggle.
            Assert.Equal(("lcb_unchecked.png", 4), (((FileImageSource)image.Source).File, changes));
            Assert.Equal("Pets allowed", box.FindByName<Label>("MainLabel").Text);
        }

        [Fact]
        public void CalendarViewTapsSelectARangeAndClearIt()
        {
            var calendar = new CalendarView { AllowMultipleSelection = true };
            var days = calendar.FindByName<Grid>("CalendarGrid").Children.OfType<Label>().ToList();
            // Label index i stands for the first of the current month plus i days. Tapping the
            // later day first still gives a start before the end.
            Tap(days[8]);
            Tap(days[2]);
            var month = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            Assert.Equal((month.AddDays(2), month.AddDays(8)), (calendar.SelectedDates.StartDate, calendar.SelectedDates.EndDate));
            calendar.AllowMultipleSelection = false;
            Tap(days[4]);
            Assert.Equal((month.AddDays(4), month.AddDays(4)), (calendar.SelectedDates.StartDate, calendar.SelectedDates.EndDate));
            // Tapping the only selected day again clears the selection to null.
            Tap(days[4]);
            Assert.Null(calendar.SelectedDates);
        }
    }
}
