/*
 * A button whose constructors all run the same setup. The setup sets the title and registers a
 * tracking rectangle over the button's bounds. When the pointer enters that rectangle,
 * MouseEntered is called and shows a critical alert through AppDelegate.
 */
using System;
using MonoMac.AppKit;
using Wellevia.Shared;
using Wellevia;
using MonoMac.Foundation;
using System.Drawing;
using Wellevia.Shared.Enums;

namespace Wellevia
{
	public class CustomButton : NSButton
    {
        public CustomButton() 
        {
            InitializeNew();
        }
        
        public CustomButton(RectangleF frameRect) : base(frameRect) 
        {
            InitializeNew();
        }

        public CustomButton(IntPtr handle) : base(handle)
        {
            InitializeNew();
        }
        
        public CustomButton(NSCoder coder) : base(coder)
        {
            InitializeNew();
        }
        
        public CustomButton(NSObjectFlag t) : base(t)
        {
            InitializeNew();            
        }

        private void InitializeNew()
        {
            this.Title = "Blah";
            // The rectangle is taken from Bounds when the button is constructed, with this view as
            // owner, so resizing the button later does not change the tracked area.
            this.AddTrackingRect(this.Bounds, this, IntPtr.Zero, true);
        }

        /// <summary>
        /// This runs on every entry into the tracked rectangle, so each entry shows a new alert.
        /// </summary>
        public override void MouseEntered(NSEvent theEvent)
        {
            AppDelegate.RadAlertConfirm("test", RadWindowTypes.Alert, NSAlertStyle.Critical);
        }
    }
}
