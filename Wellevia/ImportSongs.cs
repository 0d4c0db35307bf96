/*
 * An NSWindow subclass registered with Objective-C as ImportSongs; both native construction paths
 * run the empty Initialize hook.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	[Register("ImportSongs")]
	public class ImportSongs : NSWindow
	{
		public ImportSongs(IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		[Export("initWithCoder:")]
		public ImportSongs(NSCoder coder) : base (coder)
		{
			Initialize();
		}

		void Initialize ()
		{

		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
