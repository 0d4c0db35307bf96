using System;
using System.Drawing;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	/// <summary>
	/// The Register name lets a XIB or the Objective-C runtime create this view by that class name.
	/// </summary>
	[Register ("ForgotPassword")]
	public class ForgotPassword : NSView
	{
		#region Constructors

		// Called when created from unmanaged code
		public ForgotPassword (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ForgotPassword (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{

		}

		#endregion 

		#region Methods

		// Draw the object...
		public override void DrawRect (RectangleF dirtyRect)
		{
			// Any exception is logged rather than thrown out of the native drawing callback.
			try {

				// Get the blue steel gradient...
				NSGradient drawingGradient = ColorHelper.GetBlueSteelGradient ();

				// Tell the gradient to draw itself in the rectangle with a given angle...
				drawingGradient.DrawInRect (dirtyRect, 270);

			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		#endregion

		void ReleaseDesignerOutlets ()
		{

		}
	}
}
