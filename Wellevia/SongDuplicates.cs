/*
 * An NSView registered as SongDuplicates, which SongDuplicatesController's View accessor casts to.
 * Both constructors run an empty Initialize, and ReleaseDesignerOutlets is empty because the view
 * declares no outlets.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Wellevia.Shared;
using Wellevia.Shared.Enums;

namespace Wellevia
{
    [Register("SongDuplicates")]
    public class SongDuplicates : NSView
    {
        #region Constructors

        public SongDuplicates (IntPtr handle) : base (handle)
		{
            Initialize();
		}
		[Export ("initWithCoder:")]
        public SongDuplicates(NSCoder coder) : base(coder)
		{
            Initialize();
		}
		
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
