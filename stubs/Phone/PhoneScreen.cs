// Stand-in for the phone: runs App on one UI thread, prints the page on top and delivers taps, typing, back and web messages.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using FormsVideoLibrary;
using PriviNix.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PriviNix.Phone
{
    public class PhoneScreen
    {
        public static PhoneScreen Current;
        public const string InstalledVersion = "2.1.0";

        readonly TextWriter output;
        readonly Func<string> readLine;
        readonly UiContext context = new UiContext();
        readonly HashSet<WebView> navigated = new HashSet<WebView>();

        public PhoneScreen(TextWriter output, Func<string> readLine)
        {
            this.output = output;
            this.readLine = readLine;
        }

        public void Print(string line) => output.WriteLine(line);

        public string Ask(string line)
        {
            Print(line);
            return readLine()?.Trim();
        }

        public void Start(string serverUrl, string appVersion = InstalledVersion)
        {
            Current = this;
            DependencyService.Register<IAppStoreOpener, AppStoreOpener>();
            DependencyService.Register<ILocalAuthHelper, LocalAuthHelper>();
            DependencyService.Register<IFileAccesHelper, FileAccessHelper>();
            DependencyService.Register<IPicturePicker, PicturePicker>();
            DependencyService.Register<IVideoPicker, VideoPicker>();
            DependencyService.Register<GoogleAnalyticsAbstract, GoogleAnalytics>();
            Launcher.Host = uri => Print("OPEN: " + uri);
            Host.Alert = (page, title, message, accept, cancel) =>
            {
                Print($"ALERT {title}: {message} [{accept}{(cancel == null ? "" : " / " + cancel)}]");
                return Task.FromResult(cancel != null);
            };
            Host.Prompt = (page, title, message, accept, cancel, initialValue) => Task.FromResult(Ask($"PROMPT {title}: {message}"));
            Host.EvaluateJavaScript = (view, script) =>
            {
                Print("JS: " + script.Trim());
                return Task.FromResult<string>(null);
            };
            DeviceInfo.Platform = DevicePlatform.Android;
            VersionTracking.CurrentVersion = appVersion;
            App.CompanyURL = serverUrl;
            Run(() => new App().SendStart());
        }

        public Page TopPage
        {
            get
            {
                var page = Application.Current.MainPage;
                while (true)
                {
                    if (page is MasterDetailPage master)
                        page = master.IsPresented ? master.Master : master.Detail;
                    else if (page is NavigationPage navigation)
                        page = navigation.CurrentPage;
                    else
                        return page;
                }
            }
        }

        public string Screen()
        {
            var text = new StringBuilder($"== {TopPage.Title ?? TopPage.GetType().Name} ==\n");
            foreach (var element in Visible(TopPage))
            {
                if (element is Button button && ButtonText(button) != null)
                    text.AppendLine($"[{ButtonText(button)}]");
                else if (element is Entry entry)
                    text.AppendLine($"<{entry.Placeholder ?? entry.AutomationId}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}>");
                else if (element is Editor editor)
                    text.AppendLine($"<{editor.AutomationId ?? "text"}: {editor.Text}>");
                else if (element is Label label && !string.IsNullOrEmpty(label.Text))
                    text.AppendLine(label.Text);
            }
            return text.ToString();
        }

        public void Show() => Print(Screen());

        public void Tap(string text) => Run(() =>
        {
            var nth = Regex.Match(text, @"^(.+?)\s+#(\d+)$");
            if (nth.Success)
                text = nth.Groups[1].Value;
            var candidates = Visible(TopPage).Where(e => Shows(e, text)).ToList();
            if (candidates.Count == 0)
                candidates = Visible(TopPage).Where(e => Shown(e)?.Contains(text) == true).ToList();
            if (nth.Success)
                candidates = candidates.Skip(int.Parse(nth.Groups[2].Value) - 1).Take(1).ToList();
            foreach (var element in candidates)
                for (var e = element; e != null; e = e.Parent)
                {
                    if (e is Button button)
                    {
                        button.SendClicked();
                        return;
                    }
                    var taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    if (taps?.Count > 0)
                    {
                        taps.ForEach(tap => tap.SendTapped((View)e));
                        return;
                    }
                }
            Print($"Nothing to tap shows \"{text}\"");
        });

        public void Type(string field, string text) => Run(() =>
        {
            string lastLabel = null;
            foreach (var element in Visible(TopPage))
            {
                if (element is Label label)
                    lastLabel = label.Text;
                if (element is InputView input && ((input as Entry)?.Placeholder == field || input.AutomationId == field || lastLabel?.StartsWith(field) == true))
                {
                    if (input is Entry entry) entry.Text = text;
                    else ((Editor)input).Text = text;
                    return;
                }
            }
            Print($"No field \"{field}\"");
        });

        public void Back() => Run(() =>
        {
            var page = TopPage;
            if (page.SendBackButtonPressed())
                return;
            if (page.Navigation.NavigationStack.Count > 1)
                page.Navigation.PopAsync();
        });

        public void Menu() => Run(() => ((MasterDetailPage)Application.Current.MainPage).IsPresented = true);

        public void Post(string json) => Run(() => Visible(TopPage).OfType<MyWebView>().First().InvokeAction(json));

        public void Run(Action action)
        {
            context.Run(action, Print);
            foreach (var webView in Visible(TopPage).OfType<WebView>().Where(w => !navigated.Contains(w) && w.Source is UrlWebViewSource).ToList())
            {
                navigated.Add(webView);
                var url = ((UrlWebViewSource)webView.Source).Url;
                context.Run(() =>
                {
                    var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, webView.Source, url);
                    webView.SendNavigating(navigating);
                    if (!navigating.Cancel)
                        webView.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, webView.Source, url, WebNavigationResult.Success));
                }, Print);
            }
        }

        static bool Shows(Element e, string text) => Shown(e)?.Trim() == text;

        static string ButtonText(Button b) => string.IsNullOrEmpty(b.Text) ? (b.ImageSource as FileImageSource)?.File : b.Text;

        static string Shown(Element e) => e is Button b ? ButtonText(b) : e is Label l ? l.Text : e is Entry en ? en.Placeholder : null;

        static IEnumerable<Element> Visible(Element element)
        {
            foreach (var child in element.LogicalChildren)
            {
                if (child is VisualElement visual && !visual.IsVisible)
                    continue;
                yield return child;
                foreach (var descendant in Visible(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// The base SynchronizationContext.Post hands callbacks to the thread pool, and its
        /// OperationStarted and OperationCompleted do nothing. Here Post queues callbacks that Run
        /// executes on the calling thread. The operation count, which async void methods raise and
        /// lower, keeps Run pumping for up to 20 seconds while such methods are still pending.
        /// </summary>
        class UiContext : SynchronizationContext
        {
            readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
            int operations;

            public override void Post(SendOrPostCallback callback, object state) => queue.Add(() => callback(state));
            public override void OperationStarted() => Interlocked.Increment(ref operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref operations);

            public void Run(Action action, Action<string> print)
            {
                var previous = SynchronizationContext.Current;
                SetSynchronizationContext(this);
                try
                {
                    Safely(action, print);
                    var deadline = DateTime.Now.AddSeconds(20);
                    while (DateTime.Now < deadline)
                    {
                        if (queue.TryTake(out var next, 10))
                            Safely(next, print);
                        else if (operations <= 0)
                            break;
                    }
                }
                finally
                {
                    SetSynchronizationContext(previous);
                }
            }

            static void Safely(Action action, Action<string> print)
            {
                try { action(); }
                catch (Exception e) { print("ERROR: " + e); }
            }
        }
    }
}
