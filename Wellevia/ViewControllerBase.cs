using System;

using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	public class ViewControllerBase : NSViewController
	{
		#region "Variables"
		/// <summary>
		/// Enabled by default. Unlike the view-model, setting it raises no change notice.
		/// </summary>
		private bool _IsEnabled = true;
		#endregion

		#region Constructors
		// Called when created from unmanaged code
		public ViewControllerBase(IntPtr handle) : base(handle)
		{
		}
		// Called when created directly from a XIB file
		public ViewControllerBase(NSCoder coder) : base(coder)
		{
		}
		// Call to load from the XIB/NIB file
		public ViewControllerBase(string nibName, NSBundle bundle) : base(nibName, bundle)
		{
		}
		#endregion

		#region "Properties"
		public virtual bool IsEnabled
		{
			get { return _IsEnabled; }
			set { _IsEnabled = value; }
		}
		#endregion

		#region "Events"
		public event EventHandler<EventArgs> Closing;

		/// <summary>
		/// Only subclasses decide when Closing is announced.
		/// </summary>
		protected void RaiseClosing()
		{
			Closing.RaiseSafe(this, EventArgs.Empty);
		}
		#endregion
	}
}
