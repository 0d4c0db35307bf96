using System;
using System.Linq;
using System.Drawing;

using MonoMac.Foundation;
using MonoMac.AppKit;

using Wellevia.Shared;

namespace Wellevia
{
    [Register ("ShiftPro")]
    public partial class ShiftPro : NSView {
        #region Constructors

        // Called when created from unmanaged code
        public ShiftPro (IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public ShiftPro (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        // Shared initialization code
        void Initialize ()
        {
        }

        #endregion

        public override void DrawRect(RectangleF dirtyRect)
        {
            try
            {
                // Drawing code here.
                var g = ColorHelper.GetBlueSteelGradient();
                // 270 degrees runs the gradient downward, with the starting colour at the top.
                g.DrawInRect(dirtyRect, 270);
            }
            catch (Exception ex)
            {
                // Logged, not rethrown: a failed draw leaves the view blank instead of escaping
                // into AppKit's draw loop.
                ErrorHandling.LogError(ex);
            }
        }
    }
}
