/*
 * Loads an NSImage from the given file name through the base constructor.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using Wellevia.Shared.Enums;

namespace Wellevia
{
    public partial class PlaylistIconImage : NSImage
    {
        public PlaylistIconImage(string fileName, PlaylistImageType playlistImageType) 
            : base(fileName)
        {
        }
    }
}
