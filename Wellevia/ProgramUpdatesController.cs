/*
 * Shows an update screen while Downloader.Update runs in the background, then tells the owner it
 * is done. AwakeFromNib puts the logo and a header line on the screen and starts UpdateYouTubeDL
 * at once, so loading the view is what starts the update. When the worker finishes, Closing is
 * raised whether or not the update succeeded, so the owner can dismiss the screen.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Wellevia.Shared;
using System.Drawing;
using System.ComponentModel;
using Wellevia.Audio;

namespace Wellevia
{
    [Register("ProgramUpdatesController")]
    public class ProgramUpdatesController : NSViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public ProgramUpdatesController (IntPtr handle) : base (handle)
		{
            Initialize();
		}
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ProgramUpdatesController (NSCoder coder) : base (coder)
		{
            Initialize();
		}
		// Call to load from the XIB/NIB file
        public ProgramUpdatesController()
            : base("ProgramUpdates", NSBundle.MainBundle)
		{
            Initialize();
		}
		//strongly typed view accessor
		public new ProgramUpdates View {
			get {
				return (ProgramUpdates)base.View;
			}
		}		
		
		#endregion

        #region Event Handlers

        /// <summary>
        /// Raised once per update attempt, after the background work ends, including when Update
        /// threw.
        /// </summary>
        public event EventHandler<EventArgs> Closing;	

		#endregion

        #region Platform Specific
        // Shared initialization code
        void Initialize()
        {
            
        }

        #endregion
        #region View Lifecycle

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // HeaderImage and BoxWhite are nib outlets and must be connected by the time the nib
            // wakes, or these lines throw.
            HeaderImage.Image = new NSImage(ImageHelper.WelleviaLogo);

            // A 600 by 3 frame at x 79, y 185 in BoxWhite's coordinates draws a thin horizontal
            // header line.
            var box = new CustomBox(Wellevia.Shared.Enums.CustomBoxTypes.HeaderLine) { Frame = new RectangleF(79, 185, 600, 3) };
            BoxWhite.AddSubview(box);

            UpdateYouTubeDL();
        }

        void UpdateYouTubeDL()
        {
            using (var bg = new BackgroundWorker())
            {
                bg.DoWork += (sender, args) =>
                {
                    using (var pool = new NSAutoreleasePool())
                    {
                        try
                        {
                            // The using block disposes the downloader as soon as Update returns or
                            // throws.
                            using (var dl = new Downloader(string.Empty, string.Empty))
                            {
                                dl.Update();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Swallowing the exception after logging lets RunWorkerCompleted still
                            // run and raise Closing.
                            ErrorHandling.LogError(ex);
                        }
                    }
                };

                bg.RunWorkerCompleted += (sender, args) =>
                {
                    try
                    {
                        // An exception thrown by a Closing subscriber is logged here instead of
                        // escaping the completion callback.
                        Closing.RaiseSafe(this, EventArgs.Empty);
                    }
                    catch (Exception ex) { ErrorHandling.LogError(ex); }
                };

                bg.RunWorkerAsync();
            }
        }

		#endregion

		private NSImageView headerImage;
		[Outlet]
		private NSImageView HeaderImage {
			get { return headerImage; }
			set { headerImage = value; }
		}

        private NSBox boxWhite;
        [Outlet]
        private NSBox BoxWhite {
            get { return boxWhite; }
            set { boxWhite = value; }
        }

        /// <summary>
        /// Disposes both outlets and nulls their fields, so a repeated call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (HeaderImage != null)
            {
                HeaderImage.Dispose();
                HeaderImage = null;
            }

            if (BoxWhite != null)
            {
                BoxWhite.Dispose();
                BoxWhite = null;
            }
        }
    }
}
