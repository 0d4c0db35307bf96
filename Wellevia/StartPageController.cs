/*
 * Controls the start page loaded from the StartPage nib. Once the nib has set the outlets,
 * AwakeFromNib hooks the search field, shows the logo and adds a header line. When editing ends
 * with non-empty text, SearchStarted is raised with that text as sender. SetSearchFieldEnabled
 * lets callers lock the field, and ReleaseDesignerOutlets disposes and clears each outlet.
 */
using System;

using MonoMac.Foundation;
using MonoMac.AppKit;
using Wellevia.Shared.Enums;

namespace Wellevia
{
	[Register("StartPageController")]
	public class StartPageController : ViewControllerBase
	{
		#region "Outlets"
		private NSSearchField _SearchField;
		private NSBox _BoxBG;
		private NSImageView _HeaderImage;
		private NSBox _MainBox;
		private NSBox _BoxWhite;
		#endregion

		#region Constructors
		// Called when created from unmanaged code
		public StartPageController(IntPtr handle) : base(handle)
		{
			Initialize();
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public StartPageController(NSCoder coder) : base(coder)
		{
			Initialize();
		}
		// Call to load from the XIB/NIB file
		public StartPageController() : base("StartPage", NSBundle.MainBundle)
		{
			Initialize();
		}

		// Shared initialization code
		private void Initialize()
		{
		}
		#endregion

		//strongly typed view accessor
		public new StartPage View
		{
			get
			{
				return (StartPage)base.View;
			}
		}
		public event EventHandler<EventArgs> SearchStarted;

		/// <summary>
		/// Outlets are private properties over the backing fields. The nib loader sets them through
		/// the Outlet attribute before AwakeFromNib runs.
		/// </summary>
		[Outlet]
		private NSSearchField SearchField
		{
			get { return _SearchField; }
			set { _SearchField = value; }
		}

		[Outlet]
		private NSBox BoxBG
		{
			get { return _BoxBG; }
			set { _BoxBG = value; }
		}

		[Outlet]
		private NSImageView HeaderImage
		{
			get { return _HeaderImage; }
			set { _HeaderImage = value; }
		}

		[Outlet]
		private NSBox MainBox
		{
			get { return _MainBox; }
			set { _MainBox = value; }
		}

		[Outlet]
		private NSBox BoxWhite
		{
			get { return _BoxWhite; }
			set { _BoxWhite = value; }
		}

		#region "Override Methods"
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
            try
            {
				// The event is hooked here and not in a constructor because SearchField is only
				// set after the nib has loaded.
				SearchField.EditingEnded += SearchField_EditingEnded;
				HeaderImage.Image = new NSImage(ImageHelper.WelleviaLogo);
				CustomBox headerLine = new CustomBox(CustomBoxTypes.HeaderLine);
				// The line is 400 wide and 3 high, placed at x 60, y 56 in BoxWhite's coordinates.
				headerLine.Frame = new System.Drawing.RectangleF(60, 56, 400, 3);
				BoxWhite.AddSubview(headerLine);
            }
            catch(Exception e)
            {
                ErrorHandling.LogError(e);
            }
        }
		#endregion

		#region "Events"
		protected void SearchField_EditingEnded(object sender, EventArgs e)
		{
			// Empty text, for example after the user clears the field, returns without raising the
			// event.
			if(String.IsNullOrEmpty(SearchField.StringValue))
				return;
			// The search text, not the field, is passed as sender, so handlers read the query from
			// sender.
			if(SearchStarted != null)
				SearchStarted(SearchField.StringValue, EventArgs.Empty);
		}
		#endregion

		#region "Public Methods"
		public void SetSearchFieldEnabled(bool enabled)
		{
			SearchField.Enabled = enabled;
		}
		#endregion

		void ReleaseDesignerOutlets()
		{
			// Each outlet is checked, disposed and set to null, so a second call finds nothing
			// left to dispose.
			if(SearchField != null)
			{
				SearchField.Dispose();
				SearchField = null;
			}
			if(BoxBG != null)
			{
				BoxBG.Dispose();
				BoxBG = null;
			}
			if(HeaderImage != null)
			{
				HeaderImage.Dispose();
				HeaderImage = null;
			}
			if(MainBox != null)
			{
				MainBox.Dispose();
				MainBox = null;
			}
			if(BoxWhite != null)
			{
				BoxWhite.Dispose();
				BoxWhite = null;
			}
		}
	}
}
