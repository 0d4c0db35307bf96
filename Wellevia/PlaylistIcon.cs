/*
 * A 20 by 20 view that shows one image. SetupControls loads the image from a path and adds the
 * image view once. After setup the Image setter also updates the view; before it, the setter only
 * stores the value.
 */
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Wellevia
{
    public partial class PlaylistIcon : NSView
    {
        private bool _IsSetup;
        private NSImage _Image;
        private NSImageView _ImageView;

        public PlaylistIcon(): base(new RectangleF(0,0,20,20))
        {
        }

        public NSImage Image 
        { 
            get {return _Image; }
            set { 
                _Image = value;
                if(_ImageView != null) {
                    _ImageView.Image = value;
                }
            }
        }

        public void SetupControls (string imagePath)
        {
            // Later calls are ignored, even with a different path.
            if (_IsSetup) {return;}
            _IsSetup = true;

            _Image = new NSImage(imagePath);
            _ImageView = new NSImageView (new RectangleF (0, 0, 20, 20));
            _ImageView.Image = _Image;
            AddSubview (_ImageView);
        }

        /// <summary>
        /// The image and view are set to null, so a later Image assignment only stores the value.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if(_Image != null) {
                    _Image.Dispose ();
                    _Image = null;
                }
                if(_ImageView != null) {
                    _ImageView.Dispose ();
                    _ImageView = null;
                }
            }
                base.Dispose(disposing);
        }
    }
}
