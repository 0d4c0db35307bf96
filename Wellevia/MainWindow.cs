using System;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	/// <summary>
	/// Registers this class with Objective-C as MainWindow, so the XIB can instantiate it.
	/// </summary>
	[MonoMac.Foundation.RegisterAttribute("MainWindow")]
    public class MainWindow : MonoMac.AppKit.NSWindow
    {
        #region Constructors

        // Called when created from unmanaged code
        public MainWindow(IntPtr handle) : base(handle)
        {
            // Both constructors call Initialize, so setup runs however the window is created.
            Initialize();
        }
        
        // Called when created directly from a XIB file
        [MonoMac.Foundation.ExportAttribute("initWithCoder:")]
        public MainWindow(MonoMac.Foundation.NSCoder coder) : base(coder)
        {
            Initialize();
        }
        
        // Shared initialization code
        void Initialize()
        {
        }

        #endregion
        
		private void ReleaseDesignerOutlets ()
		{
		}
    }
}
