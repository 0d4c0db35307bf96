/*
 * Turns the menu's will-open callback into a .NET Opening event raised with the menu as sender.
 * Item highlighting is ignored.
 */
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Wellevia
{
    public class MenuDelegate : NSMenuDelegate
    {
        public MenuDelegate()
        {
        }

        public event EventHandler<EventArgs> Opening;
        public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
        {
        }
        public override void MenuWillOpen(NSMenu menu)
        {
            if(Opening != null)
                Opening(menu, EventArgs.Empty);
        }
    }
}
