using System;

using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	/// <summary>
	/// Registered under this name so the XIB can create the view by it.
	/// </summary>
	[Register ("Search")]
	public class Search : NSView
	{
		#region Constructors

		// Called when created from unmanaged code
		public Search (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public Search (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion
	}
}
