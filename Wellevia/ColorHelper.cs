/*
 * Builds the NSGradient fills for custom backgrounds: a three-stop blue-grey fill and a two-stop
 * header line that fades out. Each call creates a new gradient.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
		public static class ColorHelper
		{
				public static NSGradient GetBlueSteelGradient ()
				{
						NSColor colorTop = NSColor.FromCalibratedRgba (143f / 255f, 164f / 255f, 186f / 255f, 1.0f);
						NSColor colorMiddle = NSColor.FromCalibratedRgba (89f / 255f, 113f / 255f, 139f / 255f, 1.0f);
						NSColor colorBottom = NSColor.FromCalibratedRgba (105f / 255f, 118f / 255f, 137f / 255f, 1.0f);
						// The darker middle color sits exactly halfway, at stop 0.5, between the
						// lighter top and bottom colors.
						NSGradient gradient = new NSGradient (new NSColor[] { colorTop, colorMiddle, colorBottom }, new float[] { 0.0f, 0.5f, 1f });
						return gradient;
				}

				public static NSGradient GetHeaderLineGradient ()
				{
						NSColor colorTop = NSColor.FromCalibratedRgba (191 / 255f, 219 / 255f, 1.0f, 1.0f);
						NSColor colorBottom = NSColor.FromCalibratedRgba (143f / 255f, 164f / 255f, 186f / 255f, 0.20f);
						// The last stop at 0.75 leaves the final quarter in the bottom color,
						// whose alpha is 0.20.
						NSGradient gradient = new NSGradient (new NSColor[] { colorTop, colorBottom }, new float[] { 0.0f, 0.75f });
						return gradient;
				}
		}
}
