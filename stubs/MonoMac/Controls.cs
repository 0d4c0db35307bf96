// Stand-in for MonoMac (Cocoa) for running Wellevia on Mono: views and controls (they keep their state; nothing is drawn).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MonoMac.CoreAnimation;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
    #region Enums

    public enum NSCellStateValue { Mixed = -1, Off = 0, On = 1 }

    public enum NSTextAlignment { Left = 0, Right = 1, Center = 2, Justified = 3, Natural = 4 }

    [Flags]
    public enum NSViewResizingMask { NotSizable = 0, MinXMargin = 1, WidthSizable = 2, MaxXMargin = 4, MinYMargin = 8, HeightSizable = 16, MaxYMargin = 32 }

    public enum NSBezelStyle { Rounded = 1, RegularSquare = 2, SmallSquare = 10, Recessed = 13, Inline = 15 }

    public enum NSButtonType { MomentaryLightButton = 0, PushOnPushOff = 1, Toggle = 2, Switch = 3, Radio = 4, MomentaryChange = 5, OnOff = 6, MomentaryPushIn = 7 }

    public enum NSFocusRingType { Default = 0, None = 1, Exterior = 2 }

    public enum NSCompositingOperation { Clear = 0, Copy = 1, SourceOver = 2 }

    public enum NSLevelIndicatorStyle { Relevancy = 0, ContinuousCapacity = 1, DiscreteCapacity = 2, RatingLevel = 3 }

    [Flags]
    public enum NSDragOperation : uint { None = 0, Copy = 1, Link = 2, Generic = 4, Private = 8, Move = 16, Delete = 32, AllObsolete = 15, All = uint.MaxValue }

    #endregion

    public class NSResponder : NSObject
    {
        public NSResponder() { }
        public NSResponder(IntPtr handle) : base(handle) { }
        public NSResponder(NSCoder coder) : base(coder) { }
        public NSResponder(NSObjectFlag t) : base(t) { }

        public NSMenu Menu { get; set; }

        public virtual bool BecomeFirstResponder() { return true; }
        public virtual void MouseDown(NSEvent theEvent) { }
        public virtual void MouseEntered(NSEvent theEvent) { }
        public virtual void MouseExited(NSEvent theEvent) { }
    }

    public partial class NSView : NSResponder
    {
        #region Fields

        RectangleF _Frame;
        bool _Hidden;
        readonly List<NSView> _Subviews = new List<NSView>();
        float _FrameCenterRotation;
        bool _Animating;
        string[] _DragTypes = new string[0];
        internal NSWindow _Window;
        internal NSViewController ViewController;

        #endregion

        #region Constructors

        public NSView() { }
        public NSView(IntPtr handle) : base(handle) { }
        public NSView(NSCoder coder) : base(coder) { }
        public NSView(NSObjectFlag t) : base(t) { }
        public NSView(RectangleF frameRect) { _Frame = frameRect; }

        #endregion

        public virtual RectangleF Frame { get { return _Frame; } set { _Frame = value; } }
        public SizeF FrameSize { get { return _Frame.Size; } set { _Frame.Size = value; } }
        public RectangleF Bounds { get { return new RectangleF(PointF.Empty, _Frame.Size); } }

        /// <summary>A point of the view's window (view null) or of an enclosing view, in this view's own coordinates.</summary>
        public PointF ConvertPointFromView(PointF point, NSView view)
        {
            // This only subtracts frame origins while walking up the superviews. A view that is
            // not an ancestor acts like null, whereas Cocoa converts between any two views in a
            // window.
            for (var v = this; v != null && v != view; v = v.Superview)
                point = new PointF(point.X - v.Frame.X, point.Y - v.Frame.Y);
            return point;
        }

        /// <summary>Set through Animator, the animation kept in Animations under "frameCenterRotation" runs.</summary>
        public virtual float FrameCenterRotation
        {
            get { return _FrameCenterRotation; }
            set
            {
                _FrameCenterRotation = value;
                var animation = _Animating && Animations != null ? Animations["frameCenterRotation"] as CAAnimation : null;
                _Animating = false;
                if (animation != null)
                    animation.Run();
            }
        }
        public bool Hidden { get { return _Hidden; } set { if (_Hidden == value) return; _Hidden = value; DidChangeValue("hidden"); } }
        public bool IsHiddenOrHasHiddenAncestor { get { return _Hidden || (Superview != null && Superview.IsHiddenOrHasHiddenAncestor); } }
        public virtual NSView[] Subviews { get { return _Subviews.ToArray(); } set { foreach (var v in _Subviews.ToArray()) v.RemoveFromSuperview(); foreach (var v in value) AddSubview(v); } }
        public NSView Superview { get; private set; }
        public NSWindow Window { get { return _Window ?? (Superview == null ? null : Superview.Window); } }
        public NSViewResizingMask AutoresizingMask { get; set; }
        public bool AutoresizesSubviews { get; set; }
        public string ToolTip { get; set; }
        public virtual int Tag { get; set; }
        public NSFocusRingType FocusRingType { get; set; }
        public NSDictionary Animations { get; set; }
        public NSView Animator { get { _Animating = true; return this; } }
        public float AlphaValue { get; set; }
        public string[] RegisteredDragTypes() { return _DragTypes; }

        public virtual void AddSubview(NSView view)
        {
            if (view.Superview != null)
                view.RemoveFromSuperview();
            _Subviews.Add(view);
            view.Superview = this;
        }

        /// <summary>
        /// In this stub, place and otherView are ignored and the view always goes last. AppKit
        /// inserts it above or below otherView.
        /// </summary>
        public void AddSubview(NSView view, NSWindowOrderingMode place, NSView otherView)
        {
            AddSubview(view);
        }

        public virtual void RemoveFromSuperview()
        {
            if (Superview != null)
                Superview._Subviews.Remove(this);
            Superview = null;
        }

        public void SetFrameSize(SizeF size) { FrameSize = size; }
        public virtual void DrawRect(RectangleF dirtyRect) { }
        /// <summary>
        /// In this stub, every rect gets tag 1. AppKit returns a tag that identifies each tracking
        /// rect.
        /// </summary>
        public int AddTrackingRect(RectangleF rect, NSObject owner, IntPtr data, bool assumeInside) { return 1; }
        public void RegisterForDraggedTypes(string[] newTypes) { _DragTypes = newTypes; }
        public virtual void DragImage(NSImage anImage, PointF viewLocation, SizeF initialOffset, NSEvent theEvent, NSPasteboard pboard, NSObject sourceObj, bool slideFlag) { }
        public virtual NSDragOperation DraggingEntered(NSDraggingInfo sender) { return NSDragOperation.None; }
        public virtual bool PrepareForDragOperation(NSDraggingInfo sender) { return true; }
        public virtual bool PerformDragOperation(NSDraggingInfo sender) { return false; }

        /// <summary>Every view below this one, depth first.</summary>
        internal IEnumerable<NSView> Descendants()
        {
            foreach (var v in _Subviews.ToArray())
            {
                yield return v;
                foreach (var d in v.Descendants())
                    yield return d;
            }
        }
    }

    public enum NSWindowOrderingMode { Below = -1, Out = 0, Above = 1 }

    #region Cells

    public class NSCell : NSObject
    {
        public NSCell() { }
        public NSCell(IntPtr handle) : base(handle) { }
        public NSCell(NSCoder coder) : base(coder) { }
        public NSCell(string aString) { StringValue = aString; }
        public NSCell(NSImage image) { Image = image; }

        public virtual string StringValue { get; set; }
        public virtual string Title { get { return StringValue; } set { StringValue = value; } }
        public virtual NSImage Image { get; set; }
        public virtual NSCellStateValue State { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public bool Editable { get; set; }
        public bool Selectable { get; set; }
        public bool Bordered { get; set; }
        public NSTextAlignment Alignment { get; set; }
        public NSObject Target { get; set; }
        public Selector Action { get; set; }
        public float DoubleValue { get; set; }
        public NSFocusRingType FocusRingType { get; set; }
    }

    public class NSActionCell : NSCell
    {
        public NSActionCell() { }
        public NSActionCell(IntPtr handle) : base(handle) { }
        public NSActionCell(NSCoder coder) : base(coder) { }
    }

    public class NSButtonCell : NSActionCell
    {
        public NSButtonCell() { }
        public NSButtonCell(IntPtr handle) : base(handle) { }
        public NSButtonCell(NSCoder coder) : base(coder) { }
        public NSButtonCell(string title) { Title = title; }
        public NSBezelStyle BezelStyle { get; set; }
        public NSColor BackgroundColor { get; set; }
        public NSImage AlternateImage { get; set; }
        public NSAttributedString AttributedTitle { get; set; }
        /// <summary>
        /// In this stub, the button type is ignored. In AppKit, it sets how the cell behaves when
        /// clicked.
        /// </summary>
        public void SetButtonType(NSButtonType aType) { }
    }

    public class NSTextFieldCell : NSActionCell
    {
        public NSTextFieldCell() { }
        public NSTextFieldCell(IntPtr handle) : base(handle) { }
        public NSTextFieldCell(NSCoder coder) : base(coder) { }
        public NSTextFieldCell(string aString) : base() { StringValue = aString; }
        public NSColor BackgroundColor { get; set; }
        public string PlaceholderString { get; set; }
    }

    public class NSImageCell : NSCell
    {
        public NSImageCell() { }
        public NSImageCell(IntPtr handle) : base(handle) { }
        public NSImageCell(NSCoder coder) : base(coder) { }
    }

    public class NSLevelIndicatorCell : NSActionCell
    {
        public NSLevelIndicatorCell() { }
        public NSLevelIndicatorCell(NSLevelIndicatorStyle levelIndicatorStyle) { LevelIndicatorStyle = levelIndicatorStyle; }
        public NSLevelIndicatorStyle LevelIndicatorStyle { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
    }

    #endregion

    #region Controls

    public class NSControl : NSView
    {
        string _StringValue = string.Empty;
        bool _Enabled = true;

        public NSControl() { }
        public NSControl(IntPtr handle) : base(handle) { }
        public NSControl(NSCoder coder) : base(coder) { }
        public NSControl(NSObjectFlag t) : base(t) { }
        public NSControl(RectangleF frameRect) : base(frameRect) { }

        /// <summary>Raised when the control sends its action (a click, Enter in a field).</summary>
        public event EventHandler Activated;

        public virtual string StringValue { get { return _StringValue; } set { value = value ?? string.Empty; if (_StringValue == value) return; _StringValue = value; DidChangeValue("stringValue"); } }
        public virtual double DoubleValue { get { double d; return double.TryParse(StringValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0; } set { StringValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }
        public virtual bool Enabled { get { return _Enabled; } set { if (_Enabled == value) return; _Enabled = value; DidChangeValue("enabled"); } }
        public NSObject Target { get; set; }
        public Selector Action { get; set; }
        public NSTextAlignment Alignment { get; set; }

        protected internal override void BindingChanged(string binding, NSObject observable, string keyPath)
        {
            var v = observable.GetKeyPath(keyPath);
            if (binding == "value")
                StringValue = v == null ? string.Empty : Convert.ToString(v, System.Globalization.CultureInfo.CurrentCulture);
            else if (binding == "enabled")
                Enabled = v is bool ? (bool)v : v != null && Convert.ToBoolean(v.ToString());
            else if (binding == "hidden")
                Hidden = v is bool ? (bool)v : v != null && Convert.ToBoolean(v.ToString());
            else
                base.BindingChanged(binding, observable, keyPath);
        }

        public virtual void PerformClick(NSObject sender)
        {
            if (!Enabled || Hidden)
                return;
            SendActivated();
        }

        /// <summary>Raises Activated and sends the action to the target (the way a click or Enter does).</summary>
        internal void SendActivated()
        {
            var h = Activated;
            if (h != null)
                h(this, EventArgs.Empty);
            if (Action != null)
                NSApplication.SharedApplication.SendAction(Action, Target, this);
        }

        public bool SendAction(Selector theAction, NSObject theTarget)
        {
            return NSApplication.SharedApplication.SendAction(theAction, theTarget, this);
        }
    }

    public class NSButton : NSControl
    {
        NSCellStateValue _State;

        public NSButton() { }
        public NSButton(IntPtr handle) : base(handle) { }
        public NSButton(NSCoder coder) : base(coder) { }
        public NSButton(NSObjectFlag t) : base(t) { }
        public NSButton(RectangleF frameRect) : base(frameRect) { }

        public string Title { get { return StringValue; } set { StringValue = value; } }
        public NSAttributedString AttributedTitle { get { return new NSAttributedString(Title); } set { Title = value == null ? string.Empty : value.Value; } }
        public NSImage Image { get; set; }
        public NSImage AlternateImage { get; set; }
        public NSBezelStyle BezelStyle { get; set; }
        public bool Bordered { get; set; }
        public string KeyEquivalent { get; set; }
        public NSButtonType ButtonType { get; private set; }
        public NSCellStateValue State { get { return _State; } set { if (_State == value) return; _State = value; DidChangeValue("state"); } }

        public void SetButtonType(NSButtonType aType) { ButtonType = aType; }

        public override void PerformClick(NSObject sender)
        {
            if (!Enabled || Hidden)
                return;
            if (ButtonType == NSButtonType.PushOnPushOff || ButtonType == NSButtonType.Toggle || ButtonType == NSButtonType.Switch || ButtonType == NSButtonType.OnOff || ButtonType == NSButtonType.Radio)
                State = State == NSCellStateValue.On && ButtonType != NSButtonType.Radio ? NSCellStateValue.Off : NSCellStateValue.On;
            SendActivated();
        }
    }

    public class NSTextField : NSControl
    {
        public NSTextField() { }
        public NSTextField(IntPtr handle) : base(handle) { }
        public NSTextField(NSCoder coder) : base(coder) { }
        public NSTextField(NSObjectFlag t) : base(t) { }
        public NSTextField(RectangleF frameRect) : base(frameRect) { }

        public event EventHandler EditingEnded;

        public bool Editable { get; set; } = true;
        public bool Selectable { get; set; } = true;
        public bool Bordered { get; set; }
        public NSColor BackgroundColor { get; set; }
        public string PlaceholderString { get; set; }
        public bool AllowsEditingTextAttributes { get; set; }
        public NSObject Delegate { get; set; }

        public virtual void DidChange(NSNotification notification) { }

        public virtual void DidEndEditing(NSNotification notification)
        {
            var h = EditingEnded;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        /// <summary>The user typed text: the value changes and the field is being edited.</summary>
        internal void Typed(string text)
        {
            if (NSConsole.Editing != this)
            {
                NSConsole.EndEditing();
                NSConsole.Editing = this;
            }
            StringValue = text;
            DidChange(new NSNotification("NSControlTextDidChangeNotification", this));
        }

        /// <summary>Enter in the field: editing ends and the action is sent.</summary>
        public override void PerformClick(NSObject sender)
        {
            if (!Enabled || Hidden)
                return;
            if (NSConsole.Editing == this)
                NSConsole.EndEditing();
            else
                DidEndEditing(new NSNotification("NSControlTextDidEndEditingNotification", this));
            SendActivated();
        }
    }

    public class NSSecureTextField : NSTextField
    {
        public NSSecureTextField() { }
        public NSSecureTextField(IntPtr handle) : base(handle) { }
        public NSSecureTextField(NSCoder coder) : base(coder) { }
        public NSSecureTextField(RectangleF frameRect) : base(frameRect) { }
    }

    public class NSSearchField : NSTextField
    {
        public NSSearchField() { }
        public NSSearchField(IntPtr handle) : base(handle) { }
        public NSSearchField(NSCoder coder) : base(coder) { }
        public NSSearchField(RectangleF frameRect) : base(frameRect) { }
    }

    public class NSComboBox : NSTextField
    {
        readonly List<NSObject> _Items = new List<NSObject>();

        public NSComboBox() { }
        public NSComboBox(IntPtr handle) : base(handle) { }
        public NSComboBox(NSCoder coder) : base(coder) { }
        public NSComboBox(RectangleF frameRect) : base(frameRect) { }

        public bool Completes { get; set; }
        public int Count { get { return _Items.Count; } }

        /// <summary>The item whose text is in the field (chosen from the list or typed).</summary>
        public NSObject SelectedValue { get { return _Items.FirstOrDefault(i => i.ToString() == StringValue); } }

        public void Add(params NSObject[] values) { _Items.AddRange(values); }

        public void Select(NSObject value) { SelectItem(_Items.FindIndex(i => i.ToString() == Convert.ToString(value))); }

        public void SelectItem(int index) { StringValue = index < 0 || index >= _Items.Count ? string.Empty : _Items[index].ToString(); }
    }

    public class NSSlider : NSControl
    {
        public NSSlider() { MaxValue = 1; }
        public NSSlider(IntPtr handle) : base(handle) { MaxValue = 1; }
        public NSSlider(NSCoder coder) : base(coder) { MaxValue = 1; }
        public NSSlider(RectangleF frameRect) : base(frameRect) { MaxValue = 1; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
    }

    public class NSProgressIndicator : NSView
    {
        public NSProgressIndicator() { MaxValue = 100; }
        public NSProgressIndicator(IntPtr handle) : base(handle) { MaxValue = 100; }
        public NSProgressIndicator(NSCoder coder) : base(coder) { MaxValue = 100; }
        public NSProgressIndicator(RectangleF frameRect) : base(frameRect) { MaxValue = 100; }
        public double DoubleValue { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public bool IsAnimating { get; private set; }
        public void StartAnimation(NSObject sender) { IsAnimating = true; }
        public void StopAnimation(NSObject sender) { IsAnimating = false; }
    }

    public class NSImageView : NSControl
    {
        public NSImageView() { }
        public NSImageView(IntPtr handle) : base(handle) { }
        public NSImageView(NSCoder coder) : base(coder) { }
        public NSImageView(NSObjectFlag t) : base(t) { }
        public NSImageView(RectangleF frameRect) : base(frameRect) { }
        public NSImage Image { get; set; }
        public bool Editable { get; set; }
    }

    public class NSBox : NSView
    {
        public NSBox() { }
        public NSBox(IntPtr handle) : base(handle) { }
        public NSBox(NSCoder coder) : base(coder) { }
        public NSBox(NSObjectFlag t) : base(t) { }
        public NSBox(RectangleF frameRect) : base(frameRect) { }
        public string Title { get; set; }

        /// <summary>The box's content view (the subviews of a box live in it).</summary>
        public NSView ContentView
        {
            get { return Subviews.FirstOrDefault(); }
            set { foreach (var v in Subviews) v.RemoveFromSuperview(); if (value != null) base.AddSubview(value); }
        }
    }

    public class NSClipView : NSView
    {
        public NSClipView() { }
        public NSClipView(IntPtr handle) : base(handle) { }
        public NSClipView(NSCoder coder) : base(coder) { }
        public NSColor BackgroundColor { get; set; }
        public NSView DocumentView { get { return Subviews.FirstOrDefault(); } set { Subviews = value == null ? new NSView[0] : new[] { value }; } }
    }

    public class NSScrollView : NSView
    {
        readonly NSClipView _ContentView = new NSClipView();

        public NSScrollView() { AddSubview(_ContentView); }
        public NSScrollView(IntPtr handle) : base(handle) { AddSubview(_ContentView); }
        public NSScrollView(NSCoder coder) : base(coder) { AddSubview(_ContentView); }
        public NSScrollView(RectangleF frameRect) : base(frameRect) { AddSubview(_ContentView); }
        public NSView DocumentView { get { return _ContentView.DocumentView; } set { _ContentView.DocumentView = value; } }
        public NSColor BackgroundColor { get; set; }
    }

    public class NSSplitView : NSView
    {
        public NSSplitView() { }
        public NSSplitView(IntPtr handle) : base(handle) { }
        public NSSplitView(NSCoder coder) : base(coder) { }
        public NSSplitView(RectangleF frameRect) : base(frameRect) { }
        public NSSplitViewDelegate Delegate { get; set; }
    }

    public class NSSplitViewDelegate : NSObject
    {
        public virtual RectangleF GetEffectiveRect(NSSplitView splitView, RectangleF proposedEffectiveRect, RectangleF drawnRect, int dividerIndex) { return proposedEffectiveRect; }
    }

    #endregion

    #region Fonts, events, drag and drop

    public class NSEvent : NSObject
    {
        public NSEvent() { ClickCount = 1; }
        public int ClickCount { get; set; }
        public PointF LocationInWindow { get; set; }
        public NSWindow Window { get; set; }
        /// <summary>
        /// In this stub, this is always the origin. AppKit returns the current pointer position on
        /// screen.
        /// </summary>
        public static PointF CurrentMouseLocation { get { return PointF.Empty; } }
    }

    public class NSPasteboard : NSObject
    {
        readonly Dictionary<string, string> _Strings = new Dictionary<string, string>();
        static NSPasteboard _Drag;

        /// <summary>
        /// In this stub, every name returns the same shared pasteboard. AppKit keeps a separate
        /// pasteboard for each name.
        /// </summary>
        public static NSPasteboard FromName(string name) { return _Drag ?? (_Drag = new NSPasteboard()); }

        public string[] Types { get { return _Strings.Keys.ToArray(); } }

        public bool SetStringForType(string str, string dataType) { _Strings[dataType] = str; return true; }

        public string GetStringForType(string dataType) { string v; return _Strings.TryGetValue(dataType, out v) ? v : null; }

        public void ClearContents() { _Strings.Clear(); }
    }

    public class NSDraggingInfo : NSObject
    {
        public NSDraggingInfo(NSPasteboard pasteboard, NSObject source) { DraggingPasteboard = pasteboard; DraggingSource = source; }
        public NSPasteboard DraggingPasteboard { get; private set; }
        public NSObject DraggingSource { get; private set; }
    }

    #endregion
}
