/*
 * Sets up the macOS window for the Xamarin.Forms app and gives it a dark translucent backdrop. The
 * constructor builds the window before launch, and the Forms base class picks it up through
 * MainWindow. DidFinishLaunching then loads the Forms App, moves the rendered Forms view into a
 * blurred visual effect view, and resizes the window to fit the screen.
 */
using AppKit;
using Foundation;
using CoreGraphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.MacOS;
using News;
using System.Xml.Serialization;
using Converge;
using System;

namespace converge.macOS
{
    [Register("AppDelegate")]
    public class AppDelegate : FormsApplicationDelegate
    {
        NSWindow window;
        public AppDelegate()
        {
            // FullSizeContentView, together with the hidden title and transparent titlebar set
            // below, lets the content extend under the titlebar area.
            var style = NSWindowStyle.Titled | NSWindowStyle.Closable
                                             | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable
                                             | NSWindowStyle.FullSizeContentView;

            var rect = new CGRect(100, 100, 1424, 1200);
            window = new NSWindow(rect, style, NSBackingStore.Buffered, false);

            window.Title = "Noob Cinema";
            window.TitleVisibility = NSWindowTitleVisibility.Hidden;
            window.TitlebarAppearsTransparent = true;

        }
        /// <summary>
        /// The Forms base class renders into whatever window is returned here, so this must be the
        /// window built in the constructor.
        /// </summary>
        public override NSWindow MainWindow
        {
            get { return window; }
        }
     
        public override void DidFinishLaunching(NSNotification notification)
        {
            Forms.Init();
            LoadApplication(new App());
            base.DidFinishLaunching(notification);

            NSView content_view = window.ContentView;
            // Assumes base.DidFinishLaunching has already placed the Forms root view as the
            // content view's first subview; the cast throws if it has not.
            FormsNSView view = (FormsNSView)content_view.Subviews[0];
            view.RemoveFromSuperview();

            var fx_view = new NSVisualEffectView();
            fx_view.Material = NSVisualEffectMaterial.Dark;
             // BehindWindow blends with whatever lies behind the window rather than with sibling
             // views, so the desktop shows through blurred.
             fx_view.BlendingMode = NSVisualEffectBlendingMode.BehindWindow;
            fx_view.State = NSVisualEffectState.Active;
            fx_view.AutoresizesSubviews = true;
            // Width and height grow with the superview, so both views keep filling the window
            // after it is resized.
            view.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin
                                    | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin;
            fx_view.AddSubview(view);
            fx_view.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin
                                       | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin;
            fx_view.NeedsDisplay = view.NeedsDisplay;
            fx_view.NeedsUpdateConstraints = view.NeedsUpdateConstraints;
            fx_view.WantsLayer = true;

            content_view.WantsLayer = false;
            content_view.AddSubview(fx_view);

            CGRect frame = new CGRect();

            nfloat h = AppKit.NSScreen.MainScreen.Frame.Height;
            nfloat w = AppKit.NSScreen.MainScreen.Frame.Width;
                         
            // For example, a 1920 by 1080 screen gives a 1720 by 880 window; the frame starts at
            // the zero origin until Center moves it.
            frame.Width =  w - 200;
            frame.Height = h - 200;
            window.SetFrame(frame, true);
            window.Center();

        }

        /// <summary>
        /// Closing the only window quits the app.
        /// </summary>
        public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
        {
            return true;
        }
      
    }
}
