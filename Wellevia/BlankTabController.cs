using System;

using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	/// <summary>
	/// A XIB that uses this controller must refer to it by this registered name.
	/// </summary>
	[Register("BlankTabController")]
	public class BlankTabController : ViewControllerBase
	{
		#region "Variables"
		private bool _IsDeleteTab;
		#endregion

		#region Constructors
		// Called when created from unmanaged code
		public BlankTabController(IntPtr handle) : base(handle)
		{
			Initialize();
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public BlankTabController(NSCoder coder) : base(coder)
		{
			Initialize();
		}
		// Call to load from the XIB/NIB file
		public BlankTabController() : base("BlankTab", NSBundle.MainBundle)
		{
			Initialize();
		}

		// Shared initialization code
		private void Initialize()
		{
		}
		#endregion

		#region "Properties"
		//strongly typed view accessor
		public new BlankTab View
		{
			get
			{
				// Throws InvalidCastException if the nib's root view is not a BlankTab.
				return (BlankTab)base.View;
			}
		}

		public bool IsDeleteTab
		{
			get { return _IsDeleteTab; }
			set { _IsDeleteTab = value; }
		}
		#endregion
	}
}
