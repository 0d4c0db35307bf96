/*
 * Converts a System.Drawing image into an AppKit NSImage. It encodes the image as PNG into memory,
 * wraps those bytes in a Core Graphics data provider, decodes them back as a CGImage, and sizes
 * the result to the image's width and height.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;

namespace Wellevia {
	public static class BitmapExtensions {
		public static NSImage ToNSImage(this System.Drawing.Image img) {
			var imageStream = new MemoryStream();
			img.Save(imageStream, ImageFormat.Png);
			byte[] byteArray = imageStream.ToArray();

			var dataProvider = new CGDataProvider(byteArray, 0, (int)imageStream.Length);
			imageStream.Flush();
			imageStream.Close();

			var cgImg = CGImage.FromPNG(dataProvider, null, false, CGColorRenderingIntent.Default);

			return new NSImage(cgImg, new System.Drawing.SizeF(cgImg.Width, cgImg.Height));
		}
	}
}
