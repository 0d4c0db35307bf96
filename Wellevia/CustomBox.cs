/*
 * An NSBox that paints itself with one of the ColorHelper gradients, chosen by the box type given
 * to its constructor. That type also sets how the box resizes with its superview.
 */
using System;
using System.Drawing;
using MonoMac.AppKit;
using Wellevia.Shared.Enums;

namespace Wellevia
{
	public class CustomBox : NSBox
	{
		CustomBoxTypes _CustomBoxType { get; set; }
		public CustomBox (CustomBoxTypes customBoxType)
		{
			_CustomBoxType = customBoxType;
			// BlueSteel boxes stretch in width and height; any other type keeps its size and
			// floats, with all four margins flexible.
			if (customBoxType == CustomBoxTypes.BlueSteel) {
				AutoresizingMask = NSViewResizingMask.MaxXMargin | NSViewResizingMask.MaxYMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			} else {
				AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MaxYMargin;
			}
		}
		public override void DrawRect (RectangleF dirtyRect)
		{
			try 
			{
				NSGradient gradient = null;
				switch(_CustomBoxType)
				{
				case CustomBoxTypes.BlueSteel:
					gradient = ColorHelper.GetBlueSteelGradient();
					gradient.DrawInRect(dirtyRect, 270);
					break;
				case CustomBoxTypes.HeaderLine:
					gradient = ColorHelper.GetHeaderLineGradient();
					gradient.DrawInRect(dirtyRect, 0);
					break;
				}
			} 
			catch (Exception ex) 
			{
				ErrorHandling.LogError(ex);
			}
		}
	}
}
