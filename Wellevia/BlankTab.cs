using System;

using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	/// <summary>
	/// The registered name is the Objective-C class name a XIB refers to, so it must match there.
	/// </summary>
	[Register("BlankTab")]
	public class BlankTab : NSView
	{
		#region Constructors
		// Called when created from unmanaged code
		public BlankTab(IntPtr handle) : base(handle)
		{
			// Both construction paths run the same setup.
			Initialize();
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public BlankTab(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		// Shared initialization code
		private void Initialize()
		{
		}
		#endregion
	}
}
