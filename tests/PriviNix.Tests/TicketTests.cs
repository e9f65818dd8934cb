/*
 * Xunit tests drive a simulated phone through the maintenance ticket screens by tapping visible
 * labels. They then check the screen text, the phone log, the server request list and the tickets
 * read back through DataAccessService. Each test creates its own TestPhone with a using
 * declaration, so it is disposed when the test ends. The tests cover filtering and editing ticket
 * details, creating a ticket with attachments after a failed server attempt, and attaching
 * captured files when the create page reappears.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MGDataAccessLibrary.Services;
using PriviNix.Server;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace PriviNix.Tests
{
    public class TicketTests
    {
        /// <summary>
        /// Casts the top page's binding context, so it throws InvalidCastException if any other
        /// page is on top.
        /// </summary>
        static TicketsPageModel Tickets(TestPhone phone) => (TicketsPageModel)phone.Phone.TopPage.BindingContext;

        [Fact]
        public async Task TicketsFilterAndDetailsEditing()
        {
            using var phone = new TestPhone();
            phone.LogIn().Open("Maintenance");
            Assert.Equal(6, Tickets(phone).Tickets.Count);
            phone.Phone.Tap("Filter");
            Assert.Contains("ANALYTICS: view Tickets filter", phone.Log);
            phone.Phone.Tap("General Maintenance");
            phone.Phone.Tap("Maria Lopez");
            phone.Phone.Tap("Apply filter");
            // With one category and one user selected, only tickets 1003 and 1006 remain, in that
            // order.
            Assert.Equal(new[] { 1003, 1006 }, Tickets(phone).Tickets.Select(t => t.TicketNumber));

            phone.Phone.Tap("#1003");
            // Opening ticket details turns off the master-detail swipe gesture, and going back
            // turns it on again.
            Assert.False(App.MasterDetailNav.IsGestureEnabled);
            // The ticket's current priority is shown as either High or Medium, so whichever label
            // is on screen is tapped to open the picker.
            phone.Phone.Tap(phone.Screen.Contains("High") ? "High" : "Medium");
            phone.Phone.Tap("Low");
            phone.Phone.Tap("General Maintenance");
            phone.Phone.Tap("Plumbing");
            // Tapping the shown due date opens a date picker, and 20 picks that day of the current
            // month.
            phone.Phone.Tap(((TicketDetailsPageModel)phone.Phone.TopPage.BindingContext).DueDate);
            phone.Phone.Tap("20");
            // Nothing is tapped to save, so each edit is expected to be stored as soon as it is
            // made.
            var saved = (await DataAccessService.GetTickets()).Data.Single(t => t.TicketNumber == 1003);
            Assert.Equal(TicketPriorities.Low, saved.Priority);
            Assert.Equal(1, saved.CategoryID);
            Assert.Equal(new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, 20), saved.DueDate);
            phone.Phone.Back();
            Assert.True(App.MasterDetailNav.IsGestureEnabled);
        }

        [Fact]
        public async Task NewTicketWithAttachmentsIsCreated()
        {
            using var phone = new TestPhone();
            phone.LogIn().Open("Maintenance");
            phone.Phone.Tap("New ticket");
            phone.Phone.Tap("Create");
            Assert.Contains("ALERT New ticket: Choose a building and enter a description.", phone.Log);
            // Failed validation must stop the create before any POST reaches the server.
            Assert.DoesNotContain("POST /api/tickets", ServerHost.Requests);

            foreach (var choice in new[] { "120 Harbor St", "1A", "John Carter", "Plumbing", "Urgent", "Maria Lopez" })
                phone.Phone.Tap(choice);
            phone.Phone.Type("Description", "Window will not close");
            var (photo, video) = (Path.GetTempFileName(), Path.GetTempFileName());
            File.WriteAllBytes(photo, new byte[] { 137, 80, 78, 71, 1 });
            File.WriteAllBytes(video, new byte[] { 0, 0, 0, 24, 102, 116, 121, 112, 2 });
            // Answers are used in queue order: the first photo is added and then removed with x,
            // the second photo is kept, and the video comes last, so names[1] is the video.
            phone.Answers.Enqueue(photo);
            phone.Answers.Enqueue(photo);
            phone.Answers.Enqueue(video);
            phone.Phone.Tap("Add photo");
            phone.Phone.Tap("x");
            phone.Phone.Tap("Add photo");
            phone.Phone.Tap("Add video");
            phone.Phone.Tap("Attach");
            var names = ((CreateTicketPageModel)phone.Phone.TopPage.BindingContext).Attachments.Select(a => a.Name).ToList();
            var files = Path.Combine(Path.GetDirectoryName(phone.Data), Path.GetFileNameWithoutExtension(phone.Data) + "-files");
            // A directory with the video's name under ticket folder 7 blocks writing that file, so
            // the first create gets a 500; the folder is deleted before the retry.
            var blockedVideo = Directory.CreateDirectory(Path.Combine(files, "7", names[1]));
            phone.Phone.Tap("Create");
            Assert.Contains("ALERT New ticket: The server answered 500.", phone.Log);
            blockedVideo.Delete();
            phone.Phone.Tap("Create");

            Assert.StartsWith("== Maintenance ==", phone.Screen);
            Assert.Contains("Window will not close", phone.Screen);
            var created = (await DataAccessService.GetTickets()).Data.Single(t => t.Description == "Window will not close");
            Assert.Equal((1, 101, 1, 1), (created.BuildingId, created.UnitId, created.TenantID, created.CategoryID));
            Assert.Equal(new[] { 1 }, created.TagIds);
            Assert.Equal(new[] { 1 }, created.AssignedUserIds);
            Assert.Equal(names, created.Attachments);
            var folder = Path.Combine(files, created.TicketId.ToString());
            Assert.Equal(new[] { File.ReadAllBytes(photo), File.ReadAllBytes(video) }, names.Select(name => File.ReadAllBytes(Path.Combine(folder, name))));
            // Exactly two files must exist, so neither the removed photo nor the failed attempt
            // leaves extra files.
            Assert.Equal(2, Directory.GetFiles(folder).Length);
        }

        [Fact]
        public void CapturedFilesAreAttachedWhenThePageAppearsAgain()
        {
            using var phone = new TestPhone();
            phone.LogIn().Open("Maintenance");
            phone.Phone.Tap("New ticket");
            var path = DependencyService.Get<IFileAccesHelper>().GetLocalFolderFilePath(Settings.GetDataFolder(), "signature.png");
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
            Preferences.Set("CapturedSignature", "signature.png");
            // The captured audio file does not exist, and only the signature is expected to be
            // attached.
            Preferences.Set("CapturedAudio", "missing.m4a");
            phone.Answers.Enqueue(path);
            phone.Phone.Tap("Add video");
            // Going back makes the create page appear again, which is when the captured files are
            // attached.
            phone.Phone.Back();
            var model = (CreateTicketPageModel)phone.Phone.TopPage.BindingContext;
            Assert.Equal(new[] { "signature.png" }, model.Attachments.Select(a => a.Name));
        }
    }
}
