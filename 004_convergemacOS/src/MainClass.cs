/*
 * Initializes AppKit, installs AppDelegate, then runs the event loop, in that order.
 */
using System;
using AppKit;

namespace converge.macOS
{
	static class MainClass
	{
		static void Main(string[] args)
		{
			NSApplication.Init();
            NSApplication.SharedApplication.Delegate = new AppDelegate();
			NSApplication.Main(args);
		}
	}
}
