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
			labelRect = new System.Drawing.RectangleF(labelRect.X, labelRect.Y, labelRect.Height, 100);
			System.Drawing.RectangleF closeRect = new System.Drawing.RectangleF(labelRect.X, labelRect.Y, labelRect.Height, 100);
			var image = new NSImage(ImageHelper.Close_Black_16x16);
	
			image.DrawInRect(closeRect, labelRect, NSCompositingOperation.Copy, 0);

			base.DrawLabel(shouldTruncateLabel, labelRect);
		}

		#endregion
	}
}
