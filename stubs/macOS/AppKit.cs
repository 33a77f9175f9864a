// Stand-in for macOS's AppKit, which these machines lack: only the members that 004_convergemacOS
// calls. The application's run loop reads standard input, a line at a time, as the person at the app.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification) { }
        public virtual bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender) => false;
    }

    public class NSApplication : NSObject
    {
        /// <summary>How long the loop must wait idle after a line before it takes the next one.</summary>
        static readonly TimeSpan settle = TimeSpan.FromMilliseconds(300);

        static BlockingCollection<Action> work = new BlockingCollection<Action>();
        static Thread mainThread;
        static bool running;

        public static NSApplication SharedApplication { get; private set; }
        public NSApplicationDelegate Delegate { get; set; }

        /// <summary>Takes a line of input while the folder panel is open.</summary>
        internal static Action<string> PanelHandler;
        /// <summary>Takes every other line of input.</summary>
        internal static Action<string> LineHandler;

        public static void Init()
        {
            SharedApplication = new NSApplication();
            work = new BlockingCollection<Action>();
        }

        internal static bool IsMainThread => Thread.CurrentThread == mainThread;

        internal static void BeginInvokeOnMainThread(Action action) => work.Add(action);

        internal static void Stop() => running = false;

        /// <summary>
        /// Runs the delegate's DidFinishLaunching, then keeps the app running until standard input
        /// ends. Each line is taken once the app has settled after the one before.
        /// </summary>
        public static void Main(string[] args)
        {
            var queue = work;
            var settled = new AutoResetEvent(false);
            var idle = TimeSpan.Zero;
            bool settling = true;
            mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(queue));
            SharedApplication.Delegate.DidFinishLaunching(new NSNotification());

            var input = Console.In;
            new Thread(() =>
            {
                settled.WaitOne();
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    var received = line;
                    queue.Add(() => { LineReceived(received); idle = TimeSpan.Zero; settling = true; });
                    settled.WaitOne();
                }
                queue.Add(Stop);
            }) { IsBackground = true }.Start();

            running = true;
            while (running)
            {
                var waiting = Stopwatch.StartNew();
                bool taken = queue.TryTake(out var action, 20);
                idle += waiting.Elapsed;
                if (taken)
                {
                    action();
                }
                if (settling && idle >= settle)
                {
                    settling = false;
                    settled.Set();
                }
            }
        }

        static void LineReceived(string line)
        {
            var panel = PanelHandler;
            PanelHandler = null;
            (panel ?? LineHandler)?.Invoke(line);
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            readonly BlockingCollection<Action> queue;

            public MainThreadContext(BlockingCollection<Action> queue) { this.queue = queue; }

            public override void Post(SendOrPostCallback callback, object state) => queue.Add(() => callback(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    [Flags]
    public enum NSWindowStyle : ulong
    {
        Borderless = 0, Titled = 1, Closable = 2, Miniaturizable = 4, Resizable = 8, FullSizeContentView = 1 << 15
    }

    public enum NSBackingStore : ulong { Retained, Nonretained, Buffered }

    public enum NSWindowTitleVisibility : long { Visible, Hidden }

    [Flags]
    public enum NSViewResizingMask : ulong
    {
        NotSizable = 0, MinXMargin = 1, WidthSizable = 2, MaxXMargin = 4, MinYMargin = 8, HeightSizable = 16, MaxYMargin = 32
    }

    public enum NSVisualEffectMaterial : long { AppearanceBased, Light, Dark, Titlebar }

    public enum NSVisualEffectBlendingMode : long { BehindWindow, WithinWindow }

    public enum NSVisualEffectState : long { FollowsWindowActiveState, Active, Inactive }

    public class NSView : NSObject
    {
        readonly List<NSView> subviews = new List<NSView>();

        public NSView Superview { get; private set; }
        public NSView[] Subviews => subviews.ToArray();
        public CGRect Frame { get; set; }
        public NSViewResizingMask AutoresizingMask { get; set; }
        public bool AutoresizesSubviews { get; set; }
        public bool NeedsDisplay { get; set; }
        public bool NeedsUpdateConstraints { get; set; }
        public bool WantsLayer { get; set; }

        public void AddSubview(NSView view)
        {
            view.RemoveFromSuperview();
            subviews.Add(view);
            view.Superview = this;
        }

        public void RemoveFromSuperview()
        {
            Superview?.subviews.Remove(this);
            Superview = null;
        }
    }

    public class NSVisualEffectView : NSView
    {
        public NSVisualEffectMaterial Material { get; set; }
        public NSVisualEffectBlendingMode BlendingMode { get; set; }
        public NSVisualEffectState State { get; set; }
    }

    public class NSScreen : NSObject
    {
        /// <summary>
        /// The main screen always reports a fixed 1440 by 900 frame here, whatever display is
        /// present, unlike AppKit, which reports the real screen.
        /// </summary>
        public static NSScreen MainScreen { get; } = new NSScreen { Frame = new CGRect(0, 0, 1440, 900) };

        public CGRect Frame { get; private set; }
    }

    public class NSWindow : NSObject
    {
        public NSWindow(CGRect contentRect, NSWindowStyle style, NSBackingStore backing, bool deferCreation)
        {
            // Style, backing and defer are ignored, and the window frame is taken to be the
            // content rectangle, whereas AppKit adds the title bar to the frame of a titled
            // window.
            Frame = contentRect;
            ContentView = new NSView { Frame = new CGRect(0, 0, contentRect.Width, contentRect.Height) };
        }

        public string Title { get; set; }
        public NSWindowTitleVisibility TitleVisibility { get; set; }
        public bool TitlebarAppearsTransparent { get; set; }
        public NSView ContentView { get; set; }
        public CGRect Frame { get; private set; }

        /// <summary>
        /// Only the stored frame changes here: the display flag is ignored and the content view
        /// keeps its old size, while AppKit redraws on request and resizes the content view with
        /// the window.
        /// </summary>
        public void SetFrame(CGRect frame, bool display) => Frame = frame;

        public void Center()
        {
            var screen = NSScreen.MainScreen.Frame;
            // The window goes to the exact centre of the fixed screen, so an 800 by 600 window
            // lands at 320, 150, whereas AppKit places it somewhat above centre vertically.
            Frame = new CGRect((screen.Width - Frame.Width) / 2, (screen.Height - Frame.Height) / 2, Frame.Width, Frame.Height);
        }
    }

    /// <summary>The folder panel: while it is open, the next line of input is the folder chosen, and an empty line cancels.</summary>
    public class NSOpenPanel : NSObject
    {
        public bool AllowsMultipleSelection { get; set; }
        public bool CanChooseDirectories { get; set; }
        public bool CanChooseFiles { get; set; }
        public NSUrl DirectoryUrl { get; set; }
        public NSUrl Url { get; private set; }

        public void Begin(Action<nint> resultCallback)
        {
            NSApplication.PanelHandler = line =>
            {
                if (line.Length > 0)
                {
                    Url = NSUrl.FromFolder(line);
                }
                resultCallback(line.Length > 0 ? 1 : 0);
            };
        }
    }

    public class NSViewController : NSObject
    {
        public NSViewController(IntPtr handle) : base(handle) { }

        public virtual void ViewDidLoad() { }
        public virtual NSObject RepresentedObject { get; set; }
    }
}
