/*
 * Drives the Concierge web view by posting JSON commands the way its page script would, then reads
 * the phone's log for the script calls and link openings that come back. Each test logs in through
 * TestPhone and opens the section first. Checks cover both the phone's log and the requests the
 * in-process server recorded.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PriviNix.Server;
using Xamarin.Forms;
using Xunit;

namespace PriviNix.Tests
{
    public class ConciergeTests
    {
        /// <summary>
        /// Logs in with the default account and opens Concierge from the menu, so each test starts
        /// with the web view on top and a valid token.
        /// </summary>
        static TestPhone OpenConcierge()
        {
            var phone = new TestPhone();
            phone.LogIn().Open("Concierge");
            return phone;
        }

        /// <summary>
        /// Builds a FETCH command. The body goes in as a JSON string, quoted and escaped by
        /// JsonConvert.ToString, rather than as a nested object, and it is left out when null.
        /// </summary>
        static string Fetch(int id, string url, string method = "GET", string body = null, bool binary = false)
            => "{\"Cmd\":\"FETCH\",\"Args\":{\"RequestID\":" + id + ",\"URL\":\"" + url + "\",\"Options\":{\"Method\":\"" + method + "\",\"IsBinary\":" + (binary ? "true" : "false")
               + (body == null ? "" : ",\"Body\":" + Newtonsoft.Json.JsonConvert.ToString(body)) + ",\"Headers\":{\"Content-Type\":\"application/json\"}}}}";

        [Fact]
        public void FetchGoesThroughTheAppWithTheToken()
        {
            using var phone = OpenConcierge();
            // The helper script must already be injected before any reply can be delivered to the
            // page.
            Assert.Contains("JS: const base64ToBlob", phone.Log);
            phone.Phone.Post(Fetch(1, "api/dashboard"));
            // Each reply is a script call named after the request id, so request 1 must give
            // exactly one such line; the body inside it is base64 text.
            var reply = phone.Log.Split('\n').Single(l => l.StartsWith("JS: window.fromNativeFetch_1("));
            Assert.Contains("\"status\":200", reply);
            var body = Encoding.UTF8.GetString(Convert.FromBase64String(reply.Split("\"body\":\"")[1].Split('"')[0]));
            Assert.Contains("\"NumberOfOpenTickets\":4", body);

            // After the token is swapped for a bad one, the next fetch returns 401, which shows
            // the current token is attached to each request.
            phone.Phone.Post("{\"Cmd\":\"UPDATE_ACCESS_TOKEN\",\"Args\":{\"AccessToken\":\"wrong\"}}");
            phone.Phone.Post(Fetch(2, "api/dashboard"));
            Assert.Contains("JS: window.fromNativeFetch_2({\"requestID\":2,\"isJSON\":false,\"resolve\":true,\"status\":401", phone.Log);
        }

        [Fact]
        public void EveryFetchFormReachesTheServer()
        {
            using var phone = OpenConcierge();
            phone.Phone.Post(Fetch(1, "api/tickets/1", "PUT", "{\"Priority\":\"Low\"}"));
            phone.Phone.Post(Fetch(2, "api/tickets/1", "PATCH", "{}"));
            phone.Phone.Post(Fetch(3, "api/tickets/1", "DELETE"));
            phone.Phone.Post(Fetch(4, "api/bookings/1/approve", "POST", "{\"Note\":\"ok\"}"));
            phone.Phone.Post(Fetch(5, "api/files", "POST", "{\"file\":\"aGVsbG8=\",\"fileName\":\"a.txt\"}", binary: true));
            // The server records each request as method plus path. Relative URLs gain a leading
            // slash, and the five records must keep the order they were posted in.
            Assert.Equal(new[] { "PUT /api/tickets/1", "PATCH /api/tickets/1", "DELETE /api/tickets/1", "POST /api/bookings/1/approve", "POST /api/files" }, ServerHost.Requests.TakeLast(5));
            Assert.Contains("fromNativeFetch_1({\"requestID\":1,\"isJSON\":false,\"resolve\":true,\"status\":200", phone.Log);
            Assert.DoesNotContain("\"status\":401", phone.Log);
        }

        [Fact]
        public void DownloadLinksLogoutAndExit()
        {
            using (var phone = OpenConcierge())
            {
                phone.Phone.Post("{\"Cmd\":\"DOWNLOAD_FILE\",\"Args\":{\"URL\":\"data:text/plain;base64,aGVsbG8=\",\"FileName\":\"concierge-test.txt\"}}");
                var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "concierge-test.txt");
                Assert.Equal("hello", File.ReadAllText(file));
                Assert.Contains("OPEN: " + file, phone.Log);
                // The web view must cancel navigation to an outside page and hand the address to
                // the system opener, which the log records.
                var link = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "https://example.org/help");
                ((WebView)((ContentPage)phone.Phone.TopPage).Content).SendNavigating(link);
                Assert.True(link.Cancel);
                Assert.Contains("OPEN: https://example.org/help", phone.Log);
                phone.Phone.Post("{\"Cmd\":\"EXIT_WEB_VIEW\"}");
                Assert.StartsWith("== Home ==", phone.Screen);
                phone.Open("Concierge").Phone.Post("{\"Cmd\":\"LOGGED_OUT\"}");
                Assert.Contains("Forgot your password?", phone.Screen);
            }
            // A second phone checks that fetching the logout endpoint also returns to the login
            // page and empties the stored token.
            using (var phone = OpenConcierge())
            {
                phone.Phone.Post(Fetch(1, "api/LogoutFrontend", "POST", "{}"));
                Assert.Contains("Forgot your password?", phone.Screen);
                Assert.Equal("", Settings.AccessToken);
            }
        }
    }
}
