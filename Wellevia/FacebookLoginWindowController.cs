/*
 * Wraps FacebookLoginWindow in a window controller. The parameterless constructor loads the nib
 * named FacebookLoginWindow, and every constructor runs the same empty Initialize. Window hands
 * back the base window downcast to the custom type.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
    [Register("FacebookLoginWindowController")]
    public class FacebookLoginWindowController : NSWindowController
    {
        #region Constructors

        public FacebookLoginWindowController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public FacebookLoginWindowController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public FacebookLoginWindowController() : base("FacebookLoginWindow")
        {
            Initialize();
        }

        #endregion
        //strongly typed window accessor
        public new FacebookLoginWindow Window
        {
            get
            {
                // A null base window passes through as null, but a loaded window of any other
                // class makes this cast throw InvalidCastException.
                return (FacebookLoginWindow)base.Window;
            }
        }

        #region Shared Initialization

        void Initialize()
        {
         
        }

        #endregion
    }
}
