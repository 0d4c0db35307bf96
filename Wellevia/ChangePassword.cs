/*
 * Fills its whole dirty area with the shared blue-steel gradient, and a nib can create it. Both
 * constructors go through an empty Initialize. Drawing errors are logged instead of thrown, so a
 * failed paint leaves the area unfilled.
 */
using System;
using System.Linq;
using System.Drawing;

using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	[Register ("ChangePassword")]
	public class ChangePassword : NSView
	{
		#region Constructors
		
		// Called when created from unmanaged code
		
		public ChangePassword (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ChangePassword (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Shared initialization code
		
		void Initialize ()
		{
			
		}
		
		#endregion
		
		#region NSView Overrides
		
		public override void DrawRect (RectangleF dirtyRect)
		{
			try
			{
				NSGradient gradient = ColorHelper.GetBlueSteelGradient ();
				// An angle of 270 degrees draws the gradient vertically, from the top of the
				// rectangle down.
				gradient.DrawInRect (dirtyRect, 270);
			}
			catch (Exception x)
			{
				ErrorHandling.LogError (x);
			}
		}
		
		#endregion
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
