/*
 * NSView registered as LoginFacebook, with empty initialization and outlet release, so it behaves
 * as a plain NSView.
 */
using System;

using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	[Register ("LoginFacebook")]
	public class LoginFacebook : NSView
	{
		#region Constructors

		public LoginFacebook (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		[Export ("initWithCoder:")]
		public LoginFacebook (NSCoder coder) : base (coder)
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
