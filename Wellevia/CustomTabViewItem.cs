/*
 * A tab item that draws a close icon at the start of its label area and then lets the base class
 * draw the label in a rect widened to a fixed width.
 */
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
using MonoMac.Foundation;

namespace Wellevia
{
	public class CustomTabViewItem : NSTabViewItem
	{
		#region "Constructors"
		public CustomTabViewItem()
		{
			
		}

		#endregion

		#region "Override Methods"
		public override void DrawLabel(bool shouldTruncateLabel, System.Drawing.RectangleF labelRect)
		{
			shouldTruncateLabel = false;
			// Truncation is turned off and the width is forced to 100. For example, a rect of (10,
			// 2, 40, 14) becomes (10, 2, 100, 14).
			labelRect = new System.Drawing.RectangleF(labelRect.X, labelRect.Y, 100, labelRect.Height);
			// The icon is a square whose side equals the label height, placed at the label's
			// origin.
			System.Drawing.RectangleF closeRect = new System.Drawing.RectangleF(labelRect.X, labelRect.Y, labelRect.Height, labelRect.Height);
			var image = new NSImage(ImageHelper.Close_Black_16x16);
	
			image.DrawInRect(closeRect, System.Drawing.RectangleF.Empty, NSCompositingOperation.Copy, 1);

			base.DrawLabel(shouldTruncateLabel, labelRect);
		}

		#endregion
	}
}
