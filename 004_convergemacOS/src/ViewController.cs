/*
 * Registered with the Objective-C runtime as ViewController; each member only defers to
 * NSViewController, and the handle constructor lets native code create instances.
 */
using System;

using AppKit;
using Foundation;

namespace converge.macOS
{
	[Register("ViewController")]
	public partial class ViewController : NSViewController
	{
		public ViewController (System.IntPtr handle) : base (handle)
		{
		}

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
		}

		public override NSObject RepresentedObject {
			get {
				return base.RepresentedObject;
			}
			set {
				base.RepresentedObject = value;
			}
		}
	}
}
