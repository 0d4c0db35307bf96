using System;
using System.Linq;

using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	/// <summary>
	/// Register exposes this view to Objective-C as PaymentDetails, so a XIB can create it by that
	/// name.
	/// </summary>
	[Register ("PaymentDetails")]
	public class PaymentDetails : NSView
	{
		#region Constructors
		
		// Called when created from unmanaged code
		
		public PaymentDetails (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PaymentDetails (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Shared initialization code
		
		void Initialize ()
		{
			
		}
		
		#endregion
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
