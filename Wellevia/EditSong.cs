/*
 * Window class registered with the Objective-C runtime as EditSong. Both constructors run an empty
 * Initialize, so it adds nothing to NSWindow.
 */
using System;

using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	[Register ("EditSong")]
	public class EditSong : NSWindow
	{
		#region Constructors
		
		public EditSong (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		[Export ("initWithCoder:")]
		public EditSong (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}
		#endregion

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
