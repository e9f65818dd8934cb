/*
 * Builds one app instance against a fresh in-process server, giving it its own copy of the test
 * data. The phone's output is captured so tests can read it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using PriviNix.Phone;
using PriviNix.Server;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PriviNix.Tests
{
    /// <summary>
    /// Tests run one at a time, because preferences, settings and the server's request list are
    /// shared static state.
    /// </summary>
    public sealed class TestPhone : IDisposable
    {
        public readonly StringWriter Output = new StringWriter();
        /// <summary>
        /// Answers for prompts the app shows, taken in order; a prompt with nothing queued makes
        /// Dequeue throw.
        /// </summary>
        public readonly Queue<string> Answers = new Queue<string>();
        public readonly string Data = Path.GetTempFileName();
        public readonly WebApplication Server;
        public readonly PhoneScreen Phone;

        public TestPhone(string appVersion = PhoneScreen.InstalledVersion, bool keepPreferences = false, Func<string, string> editData = null)
        {
            var json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"));
            File.WriteAllText(Data, editData == null ? json : editData(json));
            // Port 0 lets the system choose a free port, and the real address is read back from
            // Server.Urls.
            Server = ServerHost.Start("http://127.0.0.1:0", Data);
            if (!keepPreferences)
                Preferences.Clear();
            // The request list is cleared after the server starts but before the phone does, so it
            // holds only this phone's requests.
            ServerHost.Requests.Clear();
            Phone = new PhoneScreen(Output, () => Answers.Dequeue());
            Phone.Start(Server.Urls.First(), appVersion);
        }

        public string Screen => Phone.Screen();

        public string Log => Output.ToString();

        /// <summary>
        /// Returns the same instance so calls can be chained, as in LogIn().Open(...).
        /// </summary>
        public TestPhone LogIn(string email = "manager@privinix.example", string password = "Manager123")
        {
            Phone.Type("Enter your email", email);
            Phone.Type("Password", password);
            Phone.Tap("Log in");
            return this;
        }

        public TestPhone Open(string menuItem)
        {
            Phone.Menu();
            Phone.Tap(menuItem);
            return this;
        }

        public void Dispose() => Server.StopAsync().Wait();
    }
}
