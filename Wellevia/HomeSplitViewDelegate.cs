/*
 * Constrains the dividers of a split view. Divider 0 is pinned at coordinate 0 and given an empty
 * hit area, so it can be neither moved nor grabbed. Divider 1 has a fixed minimum of 200 and stops
 * 40 points short of its proposed maximum. Divider 2 is kept 40 points inside both proposed
 * bounds. Any other divider keeps the proposed values.
 */
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Wellevia
{
    public partial class HomeSplitViewDelegate : NSSplitViewDelegate
    {
        #region Constructor
        /// <summary>
        /// Margin in points kept between a divider and its proposed limits.
        /// </summary>
        private static readonly int _MinPlaylistHeight = 40;

        public HomeSplitViewDelegate()
        {
        }
        #endregion

        [Export("splitView:constrainSplitPosition:ofSubviewAt:")]
        public float ConstrainSplitPositionOfSubviewAt(NSSplitView splitview, float proposedPosition, int dividerIndex)
        {
			// Don't allow the playlist to be adjusted
            if (dividerIndex == 0)
            {
                // Divider 0 is always placed at coordinate 0, whatever position is proposed.
                return 0;
            }
            return proposedPosition;
        }

        [Export("splitView:constrainMinCoordinate:ofSubviewAt:")]
        public float ConstrainMinCoordinate(NSSplitView splitview, float proposedMin, int dividerIndex)
        {
            if (dividerIndex == 1) // Search List
            {
                // An absolute floor that ignores proposedMin.
                return 200;
            }
            else if (dividerIndex == 2) // Playlist Collection
            {
                // A proposed minimum of 300 becomes 340.
                return proposedMin + _MinPlaylistHeight;
            }
            return proposedMin;
        }

        [Export("splitView:constrainMaxCoordinate:ofSubviewAt:")]
        public float ConstrainMaxCoordinate(NSSplitView splitview, float proposedMax, int dividerIndex)
        {
            if (dividerIndex == 1) // Search List
            {
                // A proposed maximum of 600 becomes 560 for either divider.
                return proposedMax - _MinPlaylistHeight;
            }
            else if (dividerIndex == 2) // Playlist Collection
            {
                return proposedMax - _MinPlaylistHeight;
            }
            return proposedMax;
        }

        public override RectangleF GetEffectiveRect(NSSplitView splitView, RectangleF proposedEffectiveRect, RectangleF drawnRect, int dividerIndex)
        {
            if (dividerIndex == 0)
            {
                // An empty rect leaves no area where the user can grab divider 0.
                return RectangleF.Empty;
            }
            return proposedEffectiveRect;
        }
    }
}
