/*
 * View that fills the area being redrawn with the blue-steel gradient at 270 degrees. A drawing
 * exception is logged and not rethrown, so a failed paint leaves the view blank and does not
 * escape DrawRect.
 */
using System;
using System.Drawing;

using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	[Register ("EditSongView")]
	public class EditSongView : NSView
	{
		#region Constructors

		public EditSongView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		[Export ("initWithCoder:")]
		public EditSongView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}
		#endregion
		public override void DrawRect (RectangleF dirtyRect)
		{
			try
			{
				// Draw a background gradient
				NSGradient aGradient = ColorHelper.GetBlueSteelGradient();
				aGradient.DrawInRect(dirtyRect, 270);
			}
			catch(Exception ex)
			{
				ErrorHandling.LogError (ex);
			}
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
