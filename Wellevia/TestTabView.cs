using System;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
    /// <summary>
    /// The registered name must match the class name used in the XIB.
    /// </summary>
    [Register("TestTabView")]
    public class TestTabView : NSView
    {
        #region Constructors

        // Called when created from unmanaged code
        public TestTabView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public TestTabView(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Shared initialization code
        void Initialize()
        {
        }

        #endregion

        /// <summary>
        /// This view has no outlets, so there is nothing to release.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
        }
    }
}
