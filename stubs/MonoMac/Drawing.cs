// Stand-in for MonoMac (Cocoa) for running Wellevia on Mono: images, colours, gradients, attributed strings, printing, CoreGraphics and CoreAnimation (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using MonoMac.CoreGraphics;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
    /// <summary>An image: keeps where it came from and its size (read from the file header when it can be).</summary>
    public class NSImage : NSObject
    {
        public NSImage() { }
        public NSImage(IntPtr handle) : base(handle) { }
        public NSImage(string fileName) { FileName = fileName; Size = ReadSize(fileName); }
        public NSImage(NSUrl url) { FileName = url.AbsoluteString; }
        public NSImage(NSData data) { Size = ReadSize(data.Bytes); }
        public NSImage(SizeF size) { Size = size; }
        public NSImage(CGImage cgImage, SizeF size) { Size = size; }

        public string FileName { get; private set; }
        public string Name { get; set; }
        public SizeF Size { get; set; }


        static SizeF ReadSize(string fileName)
        {
            try { return File.Exists(fileName) ? ReadSize(File.ReadAllBytes(fileName)) : SizeF.Empty; }
            catch (IOException) { return SizeF.Empty; }
        }

        /// <summary>Width and height from a PNG, GIF or JPEG header.</summary>
        static SizeF ReadSize(byte[] b)
        {
            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P')
                return new SizeF((b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23]);
            if (b.Length > 10 && b[0] == 'G' && b[1] == 'I')
                return new SizeF(b[6] | (b[7] << 8), b[8] | (b[9] << 8));
            for (int i = 2; b.Length > 1 && b[0] == 0xFF && b[1] == 0xD8 && i + 9 < b.Length;)
            {
                if (b[i] != 0xFF) break;
                var marker = b[i + 1];
                var len = (b[i + 2] << 8) | b[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                    return new SizeF((b[i + 7] << 8) | b[i + 8], (b[i + 5] << 8) | b[i + 6]);
                i += 2 + len;
            }
            return SizeF.Empty;
        }

        public void DrawInRect(RectangleF rect, RectangleF fromRect, NSCompositingOperation op, float delta) { }
        public override string ToString() { return FileName ?? Name ?? "NSImage"; }
    }

    public class NSColor : NSObject
    {
        NSColor(string name, float r, float g, float b, float a) { ColorName = name; RedComponent = r; GreenComponent = g; BlueComponent = b; AlphaComponent = a; }

        public string ColorName { get; private set; }
        public float RedComponent { get; private set; }
        public float GreenComponent { get; private set; }
        public float BlueComponent { get; private set; }
        public float AlphaComponent { get; private set; }

        public static NSColor FromCalibratedRgba(float red, float green, float blue, float alpha) { return new NSColor(null, red, green, blue, alpha); }
        public static NSColor Red { get { return new NSColor("Red", 1, 0, 0, 1); } }
        public static NSColor White { get { return new NSColor("White", 1, 1, 1, 1); } }
        public static NSColor Clear { get { return new NSColor("Clear", 0, 0, 0, 0); } }
        public static NSColor KeyboardFocusIndicator { get { return new NSColor("KeyboardFocusIndicator", 0.23f, 0.6f, 0.99f, 1); } }

        public override string ToString() { return ColorName ?? string.Format("rgba({0},{1},{2},{3})", RedComponent, GreenComponent, BlueComponent, AlphaComponent); }
        public override bool Equals(object obj) { var c = obj as NSColor; return c != null && c.RedComponent == RedComponent && c.GreenComponent == GreenComponent && c.BlueComponent == BlueComponent && c.AlphaComponent == AlphaComponent; }
        public override int GetHashCode() { return (RedComponent + GreenComponent * 3 + BlueComponent * 7 + AlphaComponent * 11).GetHashCode(); }
    }

    public class NSGradient : NSObject
    {
        public NSGradient(NSColor[] colors, float[] locations) { }
        public void DrawInRect(RectangleF rect, float angle) { }
    }

    public class NSAttributedString : NSObject
    {
        public static readonly NSString ForegroundColorAttributeName = new NSString("NSColor");
        public static readonly NSString UnderlineStyleAttributeName = new NSString("NSUnderline");

        protected readonly List<KeyValuePair<NSRange, KeyValuePair<NSString, NSObject>>> _Attributes = new List<KeyValuePair<NSRange, KeyValuePair<NSString, NSObject>>>();

        public NSAttributedString(string str) { Value = str ?? string.Empty; }
        public NSAttributedString(NSAttributedString other) { Value = other.Value; _Attributes.AddRange(other._Attributes); }

        public string Value { get; protected set; }
        public int Length { get { return Value.Length; } }
        public override string ToString() { return Value; }
    }

    public class NSMutableAttributedString : NSAttributedString
    {
        public NSMutableAttributedString(string str) : base(str) { }
        public NSMutableAttributedString(NSAttributedString other) : base(other) { }

        public void AddAttribute(NSString attributeName, NSObject value, NSRange range)
        {
            _Attributes.Add(new KeyValuePair<NSRange, KeyValuePair<NSString, NSObject>>(range, new KeyValuePair<NSString, NSObject>(attributeName, value)));
        }

    }

    /// <summary>Printing: what would be printed (the view's class and its table's rows) goes to a text file in the temp folder.</summary>
    internal class NSPrintOperation : NSObject
    {
        NSPrintOperation(NSView view) { View = view; }

        public NSView View { get; private set; }

        public static NSPrintOperation FromView(NSView view) { return new NSPrintOperation(view); }

        public bool RunOperation()
        {
            var text = new StringBuilder();
            text.AppendLine(View.GetType().Name);
            foreach (var table in new[] { View }.Concat(View.Descendants()).OfType<NSTableView>())
            {
                var columns = table.TableColumns().Where(c => !c.Hidden && !(c.DataCell is NSImageCell)).ToArray();
                text.AppendLine(string.Join("\t", columns.Select(c => c.HeaderCell.Title ?? c.Identifier)));
                for (int row = 0; row < table.RowCount; row++)
                    text.AppendLine(string.Join("\t", columns.Select(c => Convert.ToString(table.ValueOf(c, row)))));
            }
            var path = Path.Combine(Path.GetTempPath(), "wellevia-print-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt");
            File.WriteAllText(path, text.ToString());
            NSConsole.WriteLine("[print] " + path);
            return true;
        }
    }

    public partial class NSView
    {
        public void Print(NSObject sender) { NSPrintOperation.FromView(this).RunOperation(); }
    }
}

namespace MonoMac.CoreGraphics
{
    public enum CGColorRenderingIntent { Default = 0, AbsoluteColorimetric = 1, RelativeColorimetric = 2, Perceptual = 3, Saturation = 4 }

    public class CGDataProvider : IDisposable
    {
        public CGDataProvider(byte[] buffer, int offset, int count) { Bytes = buffer.Skip(offset).Take(count).ToArray(); }
        public byte[] Bytes { get; private set; }
        public void Dispose() { }
    }

    public class CGImage : IDisposable
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>Reads the size from the PNG header.</summary>
        public static CGImage FromPNG(CGDataProvider provider, float[] decode, bool shouldInterpolate, CGColorRenderingIntent intent)
        {
            var b = provider.Bytes;
            if (b.Length < 24 || b[0] != 0x89)
                return null;
            return new CGImage { Width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], Height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23] };
        }

        public void Dispose() { }
    }
}

namespace MonoMac.CoreAnimation
{
    public class CAMediaTimingFunction : NSObject
    {
        public CAMediaTimingFunction(float c1x, float c1y, float c2x, float c2y) { }
    }

    public class CAAnimationStateEventArgs : EventArgs
    {
        public CAAnimationStateEventArgs(bool finished) { Finished = finished; }
        public bool Finished { get; private set; }
    }

    public class CAAnimation : NSObject
    {
        public double Duration { get; set; }
        public CAMediaTimingFunction TimingFunction { get; set; }
        public event EventHandler<CAAnimationStateEventArgs> AnimationStopped;

        /// <summary>Runs the animation by the clock: started now, stopped (finished) after Duration.</summary>
        internal void Run()
        {
            NSTimer.CreateScheduledTimer(Duration > 0 ? Duration : 0.25, delegate
            {
                var s = AnimationStopped;
                if (s != null)
                    s(this, new CAAnimationStateEventArgs(true));
            });
        }
    }

    public class CABasicAnimation : CAAnimation
    {
    }
}

namespace MonoMac.ObjCRuntime
{
    /// <summary>The program only names this namespace (using MonoMac.ObjCRuntime).</summary>
    public static class Runtime
    {
    }
}
