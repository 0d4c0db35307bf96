using System;

using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	/// <summary>
	/// A XIB refers to this view by this registered class name.
	/// </summary>
	[Register("Home")]
	public class Home : NSView
	{
		#region Constructors

		// Called when created from unmanaged code
		public Home(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public Home(NSCoder coder) : base(coder)
		{
			// Both constructors share one initialization path.
			Initialize();
		}

		private void Initialize()
		{
		}
		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}
}
