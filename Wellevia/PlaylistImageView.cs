/*
 * An image view that reports double clicks. After the normal mouse-down handling, any press with a
 * click count above one raises DoubleClicked through RaiseSafe.
 */
using System;
using System.Linq;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Wellevia.Shared;
using System.Drawing;
using MonoMac.CoreGraphics;

namespace Wellevia
{
    public class PlaylistImageView : NSImageView
    {
        #region Constructors

        // Called when created from code
        public PlaylistImageView() { }

        // Called when created from unmanaged code
        public PlaylistImageView(IntPtr ptr) : base(ptr) { }

        // Constructor with a frame
        public PlaylistImageView(RectangleF frameRect) : base(frameRect) { }

        #endregion

        // Events
        public event EventHandler<EventArgs> DoubleClicked;

        /// <summary>
        /// Fires on every press after the first in a run of clicks, so a triple click raises the
        /// event twice.
        /// </summary>
        public override void MouseDown(NSEvent theEvent)
        {
            base.MouseDown(theEvent);

            if (theEvent.ClickCount > 1)
            {
                DoubleClicked.RaiseSafe(this, EventArgs.Empty);
            }
        }
    }
}
