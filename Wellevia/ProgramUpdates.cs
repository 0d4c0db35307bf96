/*
 * An NSView registered with the Objective-C runtime as ProgramUpdates, which
 * ProgramUpdatesController's View accessor casts to. Both constructors run an empty Initialize,
 * and it declares no outlets to release.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	[Register("ProgramUpdates")]
	public class ProgramUpdates : NSView
	{
		#region Constructors
		
		public ProgramUpdates (IntPtr handle) : base (handle)
		{
			Initialize();
		}
		
		[Export ("initWithCoder:")]
		public ProgramUpdates (NSCoder coder) : base (coder)
		{
			Initialize();
		}
		
		#endregion
        #region Platform Specific
        // Shared initialization code
        void Initialize()
        {
        }
        #endregion

        private void ReleaseDesignerOutlets()
        {
        }
	}
}
