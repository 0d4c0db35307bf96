using System;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
    /// <summary>
    /// Register exposes this class to the Objective-C runtime under this name, so a XIB can
    /// instantiate it; renaming breaks that link.
    /// </summary>
    [Register("FacebookLoginWindow")]
    public class FacebookLoginWindow : NSWindow
    {
        #region Constructors

        // Called when created from unmanaged code
        public FacebookLoginWindow(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public FacebookLoginWindow(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Shared initialization code
        void Initialize()
        {
        }
        #endregion
    }
}
