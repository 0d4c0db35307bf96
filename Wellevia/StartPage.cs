/*
 * A view, created from a nib or from unmanaged code, that fills the area it is asked to redraw
 * with the blue steel gradient from ColorHelper.
 */
using System;

using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using MonoMac.CoreGraphics;

namespace Wellevia
{
    [Register("StartPage")]
    public class StartPage : NSView
    {

        #region "Constructors"
        public StartPage(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public StartPage(NSCoder coder) : base(coder)
        {
            Initialize();            
        }

        private void Initialize()
        {
        }
        #endregion

        public override void DrawRect(System.Drawing.RectangleF dirtyRect)
        {
            try
            {
                var gradient = ColorHelper.GetBlueSteelGradient();
                // An angle of 270 runs the gradient from top to bottom. Only the dirty rect is
                // filled, so a partial redraw repaints only its own part.
                gradient.DrawInRect(dirtyRect, 270f);
            }
            catch(Exception e)
            {
                // Errors are logged instead of thrown, so a failed draw does not escape the AppKit
                // drawing pass.
                ErrorHandling.LogError(e);
            }
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
