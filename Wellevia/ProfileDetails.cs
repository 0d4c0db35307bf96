using System;
using System.Drawing;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	/// <summary>
	/// The Register name lets a XIB create this view by that class name.
	/// </summary>
	[Register ("ProfileDetails")]
	public class ProfileDetails : NSView
	{
		#region Constructors

		// Called when created from unmanaged code
		public ProfileDetails (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ProfileDetails (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion

		#region Methods

		public override void DrawRect (RectangleF dirtyRect)
		{
			// Gradient failures are logged, not thrown out of DrawRect.
			try {
				NSGradient drawingGradient = ColorHelper.GetBlueSteelGradient ();

				// At 270 degrees the gradient runs downward, with its start color at the top.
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
