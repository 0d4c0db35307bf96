using System;
using System.Drawing;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	/// <summary>
	/// Borderless button styled as a link. The title keeps the keyboard focus color and is
	/// underlined only while the mouse is over it.
	/// </summary>
	public class LinkButton : NSButton
	{
		/// <summary>
		/// Title must be set before AttributedTitle is read, because the attributed copy is built
		/// from it.
		/// </summary>
		public LinkButton (RectangleF frameRect, string title) : base (frameRect)
		{ 
			// Track the mouse over the button's frame...
			base.AddTrackingRect (this.Frame, this, IntPtr.Zero, true);

			// Make the button with no border...
			base.Bordered = false;

			// Save the title...
			this.Title = title;

			// Get the color for keyboard focus...
			NSColor keyboardFocusIndicatorColor = NSColor.KeyboardFocusIndicator;

			// We are going to use the attributedString of the title to really "pop" the link...
			// Make a mutable copy to hack on...
			NSMutableAttributedString hackString = new NSMutableAttributedString (this.AttributedTitle);

			// Create our range...
			NSRange titleRange = new NSRange (0, hackString.Length);

			// Add the color attribute...
			hackString.AddAttribute (NSAttributedString.ForegroundColorAttributeName, keyboardFocusIndicatorColor, titleRange);

			// Save the attributed title back into the button...
			this.AttributedTitle = hackString;
		}

		// This gets called when the mouse enters the tracking rectangle...
		public override void MouseEntered (NSEvent theEvent)
		{   
			NSColor keyboardFocusIndicatorColor = NSColor.KeyboardFocusIndicator;

			// The copy starts from the current attributed title, so its existing attributes carry
			// over and only the color and underline are replaced.
			NSMutableAttributedString hackString = new NSMutableAttributedString (this.AttributedTitle);

			NSRange titleRange = new NSRange (0, hackString.Length);

			hackString.AddAttribute (NSAttributedString.ForegroundColorAttributeName, keyboardFocusIndicatorColor, titleRange);
			// Style 1 draws a single underline. MouseExited sets 0 to clear it.
			hackString.AddAttribute (NSAttributedString.UnderlineStyleAttributeName, (NSNumber)1, titleRange);

			this.AttributedTitle = hackString;
																
		}

		// This gets called when the mouse exits the tracking rectangle...
		public override void MouseExited (NSEvent theEvent)
		{
			NSColor keyboardFocusIndicatorColor = NSColor.KeyboardFocusIndicator;

			NSMutableAttributedString hackString = new NSMutableAttributedString (this.AttributedTitle);

			NSRange titleRange = new NSRange (0, hackString.Length);


			hackString.AddAttribute (NSAttributedString.ForegroundColorAttributeName, keyboardFocusIndicatorColor, titleRange);
			// Zero removes the underline set on entry. The color is reapplied so the title stays
			// link colored.
			hackString.AddAttribute (NSAttributedString.UnderlineStyleAttributeName, (NSNumber)0, titleRange);

			this.AttributedTitle = hackString;

		}
	}
}
