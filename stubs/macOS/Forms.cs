// Stand-in for Xamarin.Forms' macOS platform (Forms.Init, FormsApplicationDelegate, FormsNSView and
// the web view's renderer), which is not served for these machines. It renders nothing: standard
// input plays the person at the page, and the scripts that the app runs in its page are printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.MacOS;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init()
        {
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }
    }
}

namespace Xamarin.Forms.Platform.MacOS
{
    public abstract class FormsApplicationDelegate : NSApplicationDelegate
    {
        public abstract NSWindow MainWindow { get; }

        /// <summary>Shows the app's MainPage: a FormsNSView becomes the first subview of the window's content view.</summary>
        protected void LoadApplication(Application application)
        {
            var page = application.MainPage;
            MainWindow.ContentView.AddSubview(new FormsNSView());
            NSApplication.LineHandler = line => PageInput.Receive(page, line);
            foreach (var web in page.Descendants().OfType<WebView>())
            {
                new WebViewRenderer(web);
            }
            application.SendStart();
            page.SendAppearing();
        }
    }

    /// <summary>The view that holds the app's page.</summary>
    public class FormsNSView : NSView { }

    /// <summary>A line of input: "tap NAME" taps the view of that x:Name; a JSON array is what the page's next app.get_messages() returns.</summary>
    static class PageInput
    {
        internal static readonly Queue<string> Messages = new Queue<string>();

        public static void Receive(Page page, string line)
        {
            if (line.StartsWith("tap "))
            {
                var view = page.FindByName<View>(line.Substring(4).Trim()) ?? throw new ArgumentException("No view named " + line.Substring(4));
                foreach (var recogniser in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                {
                    recogniser.SendTapped(view);
                }
            }
            else if (line.TrimStart().StartsWith("["))
            {
                Messages.Enqueue(line.Trim());
            }
            else if (line.Trim().Length > 0)
            {
                Console.Error.WriteLine("Input not understood: " + line);
            }
        }
    }

    /// <summary>
    /// The web view's renderer: it reports Navigated once a source is set or the page reloads, answers
    /// app.get_messages() with the queued input, and prints every other script.
    /// </summary>
    public class WebViewRenderer
    {
        readonly WebView web;

        public WebViewRenderer(WebView web)
        {
            this.web = web;
            var controller = (IWebViewController)web;
            controller.EvaluateJavaScriptRequested += Evaluate;
            controller.EvalRequested += (s, e) => Console.WriteLine(e.Script);
            controller.ReloadRequested += (s, e) => Load();
            web.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName)
                {
                    Load();
                }
            };
            if (web.Source != null)
            {
                Load();
            }
        }

        void Load()
        {
            Console.WriteLine("page loaded");
            NSApplication.BeginInvokeOnMainThread(() => ((IWebViewController)web).SendNavigated(
                new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, "", WebNavigationResult.Success)));
        }

        static readonly Regex wrapped = new Regex(@"^try\{JSON\.stringify\(eval\('(.*)'\)\)\}catch\(e\)\{'null'\};$", RegexOptions.Singleline);

        /// <summary>Takes off the wrapping that Xamarin.Forms puts around a script, and its escaped quotes.</summary>
        static string Unwrap(string script)
        {
            var match = wrapped.Match(script);
            if (!match.Success)
            {
                return script;
            }
            return Regex.Replace(match.Groups[1].Value, @"(\\+)'", quote => quote.Groups[1].Length % 2 == 1 ? quote.Value.Substring(1) : quote.Value);
        }

        Task<string> Evaluate(string script)
        {
            script = Unwrap(script);
            if (script == "app.get_messages()")
            {
                return Task.FromResult(PageInput.Messages.Count > 0 ? PageInput.Messages.Dequeue() : "[]");
            }
            Console.WriteLine(script);
            return Task.FromResult("null");
        }
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Animations run to their end at the next tick of the run loop.</summary>
    class LoopTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer()
        {
            timer = new Timer(_ => NSApplication.BeginInvokeOnMainThread(SendFinish), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !NSApplication.IsMainThread;
        public OSAppTheme RequestedTheme => OSAppTheme.Dark;
        public string RuntimePlatform => Device.macOS;

        public void BeginInvokeOnMainThread(Action action) => NSApplication.BeginInvokeOnMainThread(action);
        public Ticker CreateTicker() => new LoopTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        public string GetMD5Hash(string input) => GetHash(input);
        public Color GetNamedColor(string name) => Color.Default;
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 13;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("No network on the stand-in host");
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the stand-in host");
        public void OpenUriAction(Uri uri) => throw new NotSupportedException("No browser on the stand-in host");
        public void QuitApplication() => NSApplication.Stop();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => NSApplication.BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }
    }
}
