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

    public enum NSBorderType { NoBorder = 0, LineBorder = 1, BezelBorder = 2, GrooveBorder = 3 }

    public enum NSBoxType { Primary = 0, Secondary = 1, Separator = 2, OldStyle = 3, Custom = 4 }

    public enum NSTitlePosition { NoTitle = 0, AboveTop = 1, AtTop = 2, BelowTop = 3, AboveBottom = 4, AtBottom = 5, BelowBottom = 6 }

    public enum NSImageScaling { ProportionallyDown = 0, AxesIndependently = 1, None = 2, ProportionallyUpOrDown = 3 }

    public enum NSProgressIndicatorStyle { Bar = 0, Spinning = 1 }

    [Flags]
    public enum NSDragOperation : uint { None = 0, Copy = 1, Link = 2, Generic = 4, Private = 8, Move = 16, Delete = 32, AllObsolete = 15, All = uint.MaxValue }

    #endregion

    public class NSResponder : NSObject
    {
        public NSResponder() { }
        public NSResponder(IntPtr handle) : base(handle) { }
        public NSResponder(NSCoder coder) : base(coder) { }
        public NSResponder(NSObjectFlag t) : base(t) { }

        public NSResponder NextResponder { get; set; }
        public NSMenu Menu { get; set; }

        public virtual bool BecomeFirstResponder() { return true; }
        public virtual bool ResignFirstResponder() { return true; }
        public virtual void MouseDown(NSEvent theEvent) { }
        public virtual void MouseUp(NSEvent theEvent) { }
        public virtual void MouseEntered(NSEvent theEvent) { }
        public virtual void MouseExited(NSEvent theEvent) { }
        public virtual void KeyDown(NSEvent theEvent) { }
    }

    public partial class NSView : NSResponder
    {
        #region Fields

        RectangleF _Frame;
        bool _Hidden;
        readonly List<NSView> _Subviews = new List<NSView>();

        #endregion

        #region Constructors

        public NSView() { }
        public NSView(IntPtr handle) : base(handle) { }
        public NSView(NSCoder coder) : base(coder) { }
        public NSView(NSObjectFlag t) : base(t) { }
        public NSView(RectangleF frameRect) { _Frame = frameRect; }

        #endregion

        public virtual RectangleF Frame { get { return _Frame; } set { _Frame = value; } }
        public virtual RectangleF Bounds { get { return new RectangleF(PointF.Empty, _Frame.Size); } set { } }
        public PointF FrameOrigin { get { return _Frame.Location; } set { _Frame.Location = value; } }
        public SizeF FrameSize { get { return _Frame.Size; } set { _Frame.Size = value; } }
        float _FrameCenterRotation;
        bool _Animating;
        internal NSViewController ViewController;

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
        internal NSWindow _Window;
        public NSWindow Window { get { return _Window ?? (Superview == null ? null : Superview.Window); } }
        public bool NeedsDisplay { get; set; }
        public NSViewResizingMask AutoresizingMask { get; set; }
        public bool AutoresizesSubviews { get; set; }
        public bool WantsLayer { get; set; }
        public virtual CALayer Layer { get; set; }
        public string ToolTip { get; set; }
        public virtual int Tag { get; set; }
        public NSFocusRingType FocusRingType { get; set; }
        public NSDictionary Animations { get; set; }
        public NSView Animator { get { _Animating = true; return this; } }
        public float AlphaValue { get; set; }
        public virtual bool IsFlipped { get { return false; } }
        string[] _DragTypes = new string[0];
        public string[] RegisteredDragTypes() { return _DragTypes; }

        public virtual void AddSubview(NSView view)
        {
            if (view.Superview != null)
                view.RemoveFromSuperview();
            _Subviews.Add(view);
            view.Superview = this;
        }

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

        public void ReplaceSubviewWith(NSView oldView, NSView newView)
        {
            var i = _Subviews.IndexOf(oldView);
            AddSubview(newView);
            if (i >= 0)
            {
                oldView.RemoveFromSuperview();
                _Subviews.Remove(newView);
                _Subviews.Insert(i, newView);
            }
        }

        public void SetFrameSize(SizeF size) { FrameSize = size; }
        public void SetFrameOrigin(PointF origin) { FrameOrigin = origin; }
        public void SetNeedsDisplayInRect(RectangleF rect) { NeedsDisplay = true; }
        public void Display() { }
        public virtual void DrawRect(RectangleF dirtyRect) { }
        public int AddTrackingRect(RectangleF rect, NSObject owner, IntPtr data, bool assumeInside) { return 1; }
        public void RemoveTrackingRect(int tag) { }
        public void RegisterForDraggedTypes(string[] newTypes) { _DragTypes = newTypes; }
        public void UnregisterDraggedTypes() { _DragTypes = new string[0]; }
        public PointF ConvertPointFromView(PointF aPoint, NSView aView) { return aPoint; }
        public PointF ConvertPointToView(PointF aPoint, NSView aView) { return aPoint; }
        public RectangleF ConvertRectToView(RectangleF aRect, NSView aView) { return aRect; }
        public virtual void DragImage(NSImage anImage, PointF viewLocation, SizeF initialOffset, NSEvent theEvent, NSPasteboard pboard, NSObject sourceObj, bool slideFlag) { }
        public virtual NSDragOperation DraggingEntered(NSDraggingInfo sender) { return NSDragOperation.None; }
        public virtual void DraggingExited(NSDraggingInfo sender) { }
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
        public bool Bezeled { get; set; }
        public bool Highlighted { get; set; }
        public bool Wraps { get; set; }
        public bool Scrollable { get; set; }
        public bool TruncatesLastVisibleLine { get; set; }
        public NSLineBreakMode LineBreakMode { get; set; }
        public NSTextAlignment Alignment { get; set; }
        public NSFont Font { get; set; }
        public NSObject ObjectValue { get; set; }
        public NSView ControlView { get; set; }
        public NSObject RepresentedObject { get; set; }
        public NSObject Target { get; set; }
        public Selector Action { get; set; }
        public NSBackgroundStyle BackgroundStyle { get; set; }
        public float DoubleValue { get; set; }
        public NSFocusRingType FocusRingType { get; set; }
        public virtual void DrawWithFrame(RectangleF cellFrame, NSView inView) { }
        public virtual void DrawInteriorWithFrame(RectangleF cellFrame, NSView inView) { }
    }

    public enum NSLineBreakMode { ByWordWrapping = 0, CharWrapping = 1, Clipping = 2, TruncatingHead = 3, TruncatingTail = 4, TruncatingMiddle = 5 }

    public enum NSBackgroundStyle { Light = 0, Dark = 1, Raised = 2, Lowered = 3 }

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
        public void SetButtonType(NSButtonType aType) { }
    }

    public class NSTextFieldCell : NSActionCell
    {
        public NSTextFieldCell() { }
        public NSTextFieldCell(IntPtr handle) : base(handle) { }
        public NSTextFieldCell(NSCoder coder) : base(coder) { }
        public NSTextFieldCell(string aString) : base() { StringValue = aString; }
        public NSColor TextColor { get; set; }
        public NSColor BackgroundColor { get; set; }
        public bool DrawsBackground { get; set; }
        public string PlaceholderString { get; set; }
    }

    public class NSImageCell : NSCell
    {
        public NSImageCell() { }
        public NSImageCell(IntPtr handle) : base(handle) { }
        public NSImageCell(NSCoder coder) : base(coder) { }
        public NSImageScaling ImageScaling { get; set; }
        public NSImageFrameStyle ImageFrameStyle { get; set; }
    }

    public enum NSImageFrameStyle { None = 0, Photo = 1, GrayBezel = 2, Groove = 3, Button = 4 }

    public class NSLevelIndicatorCell : NSActionCell
    {
        public NSLevelIndicatorCell() { }
        public NSLevelIndicatorCell(NSLevelIndicatorStyle levelIndicatorStyle) { LevelIndicatorStyle = levelIndicatorStyle; }
        public NSLevelIndicatorStyle LevelIndicatorStyle { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public double WarningValue { get; set; }
        public double CriticalValue { get; set; }
    }

    #endregion

    #region Controls

    public class NSControl : NSView
    {
        string _StringValue = string.Empty;
        bool _Enabled = true;
        NSCell _Cell;

        public NSControl() { }
        public NSControl(IntPtr handle) : base(handle) { }
        public NSControl(NSCoder coder) : base(coder) { }
        public NSControl(NSObjectFlag t) : base(t) { }
        public NSControl(RectangleF frameRect) : base(frameRect) { }

        /// <summary>Raised when the control sends its action (a click, Enter in a field).</summary>
        public event EventHandler Activated;

        public virtual string StringValue { get { return _StringValue; } set { value = value ?? string.Empty; if (_StringValue == value) return; _StringValue = value; DidChangeValue("stringValue"); } }
        public virtual int IntValue { get { int i; return int.TryParse(StringValue, out i) ? i : (int)DoubleValue; } set { StringValue = value.ToString(); } }
        public virtual double DoubleValue { get { double d; return double.TryParse(StringValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0; } set { StringValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }
        public virtual float FloatValue { get { return (float)DoubleValue; } set { DoubleValue = value; } }
        public virtual NSObject ObjectValue { get { return new NSString(StringValue); } set { StringValue = value == null ? string.Empty : value.ToString(); } }
        public virtual NSAttributedString AttributedStringValue { get { return new NSAttributedString(StringValue); } set { StringValue = value == null ? string.Empty : value.Value; } }
        public virtual bool Enabled { get { return _Enabled; } set { if (_Enabled == value) return; _Enabled = value; DidChangeValue("enabled"); } }
        public virtual NSCell Cell { get { return _Cell ?? (_Cell = CreateCell()); } set { _Cell = value; } }
        public NSObject Target { get; set; }
        public Selector Action { get; set; }
        public NSTextAlignment Alignment { get; set; }
        public NSFont Font { get; set; }
        public bool Continuous { get; set; }
        public bool IgnoresMultiClick { get; set; }

        protected virtual NSCell CreateCell() { return new NSActionCell(); }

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

        public void SizeToFit() { }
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
        public string AlternateTitle { get; set; }
        public NSAttributedString AttributedTitle { get { return new NSAttributedString(Title); } set { Title = value == null ? string.Empty : value.Value; } }
        public NSImage Image { get; set; }
        public NSImage AlternateImage { get; set; }
        public NSCellPosition ImagePosition { get; set; }
        public NSBezelStyle BezelStyle { get; set; }
        public bool Bordered { get; set; }
        public bool Transparent { get; set; }
        public bool AllowsMixedState { get; set; }
        public string KeyEquivalent { get; set; }
        public NSButtonType ButtonType { get; private set; }
        public NSCellStateValue State { get { return _State; } set { if (_State == value) return; _State = value; DidChangeValue("state"); } }
        public override int IntValue { get { return (int)State; } set { State = (NSCellStateValue)value; } }

        protected override NSCell CreateCell() { return new NSButtonCell(); }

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

    public enum NSCellPosition { NoImage = 0, ImageOnly = 1, ImageLeft = 2, ImageRight = 3, ImageBelow = 4, ImageAbove = 5, ImageOverlaps = 6 }

    public class NSTextField : NSControl
    {
        public NSTextField() { }
        public NSTextField(IntPtr handle) : base(handle) { }
        public NSTextField(NSCoder coder) : base(coder) { }
        public NSTextField(NSObjectFlag t) : base(t) { }
        public NSTextField(RectangleF frameRect) : base(frameRect) { }

        public event EventHandler Changed;
        public event EventHandler EditingEnded;
        public event EventHandler EditingBegan;

        public bool Editable { get; set; } = true;
        public bool Selectable { get; set; } = true;
        public bool Bordered { get; set; }
        public bool Bezeled { get; set; }
        public bool DrawsBackground { get; set; }
        public NSColor BackgroundColor { get; set; }
        public NSColor TextColor { get; set; }
        public string PlaceholderString { get; set; }
        public bool AllowsEditingTextAttributes { get; set; }
        public NSObject Delegate { get; set; }

        protected override NSCell CreateCell() { return new NSTextFieldCell(); }

        public virtual void DidBeginEditing(NSNotification notification)
        {
            var h = EditingBegan;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        public virtual void DidChange(NSNotification notification)
        {
            var h = Changed;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        public virtual void DidEndEditing(NSNotification notification)
        {
            var h = EditingEnded;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        public void SelectText(NSObject sender) { NSConsole.Editing = this; }

        /// <summary>The user typed text: the value changes and the field is being edited.</summary>
        internal void Typed(string text)
        {
            if (NSConsole.Editing != this)
            {
                NSConsole.EndEditing();
                NSConsole.Editing = this;
                DidBeginEditing(new NSNotification("NSControlTextDidBeginEditingNotification", this));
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
        public string[] RecentSearches { get; set; }
        public bool SendsWholeSearchString { get; set; }
    }

    public class NSComboBox : NSTextField
    {
        readonly List<NSObject> _Items = new List<NSObject>();
        int _Selected = -1;

        public NSComboBox() { }
        public NSComboBox(IntPtr handle) : base(handle) { }
        public NSComboBox(NSCoder coder) : base(coder) { }
        public NSComboBox(RectangleF frameRect) : base(frameRect) { }

        public event EventHandler SelectionChanged;

        public bool Completes { get; set; }
        public bool UsesDataSource { get; set; }
        public int VisibleItems { get; set; }
        public int Count { get { return _Items.Count; } }
        public int SelectedIndex { get { return _Selected; } }
        public NSObject SelectedValue { get { return _Selected < 0 || _Selected >= _Items.Count ? null : _Items[_Selected]; } }
        public NSObject[] Values { get { return _Items.ToArray(); } }

        public void Add(params NSObject[] values) { _Items.AddRange(values); }
        public void Select(NSObject value) { SelectItem(value); }
        public void RemoveAll() { _Items.Clear(); _Selected = -1; }
        public void RemoveAt(int index) { _Items.RemoveAt(index); }
        public NSObject GetItemObject(int index) { return _Items[index]; }
        public int IndexOf(NSObject value) { return _Items.FindIndex(i => Equals(i.ToString(), value.ToString())); }

        public void SelectItem(int index)
        {
            _Selected = index;
            StringValue = index < 0 || index >= _Items.Count ? string.Empty : _Items[index].ToString();
            var h = SelectionChanged;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        public void SelectItem(NSObject value) { SelectItem(IndexOf(value)); }
        public void DeselectItem(int index) { if (_Selected == index) _Selected = -1; }
    }

    public class NSPopUpButton : NSButton
    {
        readonly NSMenu _Menu = new NSMenu();
        int _Selected = -1;

        public NSPopUpButton() { }
        public NSPopUpButton(IntPtr handle) : base(handle) { }
        public NSPopUpButton(NSCoder coder) : base(coder) { }
        public NSPopUpButton(RectangleF frameRect, bool pullsDown) : base(frameRect) { }

        public NSMenuItem[] Items() { return _Menu.ItemArray(); }
        public int ItemCount { get { return _Menu.Count; } }
        public int IndexOfSelectedItem { get { return _Selected; } }
        public NSMenuItem SelectedItem { get { return _Selected < 0 || _Selected >= _Menu.Count ? null : _Menu.ItemAt(_Selected); } }
        public string TitleOfSelectedItem { get { var i = SelectedItem; return i == null ? null : i.Title; } }
        public void AddItem(string title) { _Menu.AddItem(new NSMenuItem(title)); if (_Selected < 0) SelectItem(0); }
        public void AddItems(string[] titles) { foreach (var t in titles) AddItem(t); }
        public void RemoveAllItems() { _Menu.RemoveAllItems(); _Selected = -1; }
        public void SelectItem(int index) { _Selected = index; Title = TitleOfSelectedItem ?? string.Empty; }
        public void SelectItemWithTitle(string title) { SelectItem(Array.FindIndex(_Menu.ItemArray(), i => i.Title == title)); }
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
        public bool Indeterminate { get; set; }
        public bool IsAnimating { get; private set; }
        public bool UsesThreadedAnimation { get; set; }
        public bool IsDisplayedWhenStopped { get; set; }
        public NSProgressIndicatorStyle Style { get; set; }
        public void StartAnimation(NSObject sender) { IsAnimating = true; }
        public void StopAnimation(NSObject sender) { IsAnimating = false; }
        public void IncrementBy(double delta) { DoubleValue += delta; }
    }

    public class NSImageView : NSControl
    {
        public NSImageView() { }
        public NSImageView(IntPtr handle) : base(handle) { }
        public NSImageView(NSCoder coder) : base(coder) { }
        public NSImageView(NSObjectFlag t) : base(t) { }
        public NSImageView(RectangleF frameRect) : base(frameRect) { }
        public NSImage Image { get; set; }
        public NSImageScaling ImageScaling { get; set; }
        public NSImageFrameStyle ImageFrameStyle { get; set; }
        public NSImageAlignment ImageAlignment { get; set; }
        public bool Editable { get; set; }
        public bool Animates { get; set; }
        protected override NSCell CreateCell() { return new NSImageCell(); }
    }

    public enum NSImageAlignment { Center = 0, Top = 1, TopLeft = 2, TopRight = 3, Left = 4, Bottom = 5, BottomLeft = 6, BottomRight = 7, Right = 8 }

    public class NSBox : NSView
    {
        public NSBox() { }
        public NSBox(IntPtr handle) : base(handle) { }
        public NSBox(NSCoder coder) : base(coder) { }
        public NSBox(NSObjectFlag t) : base(t) { }
        public NSBox(RectangleF frameRect) : base(frameRect) { }
        public string Title { get; set; }
        public NSBoxType BoxType { get; set; }
        public NSBorderType BorderType { get; set; }
        public NSTitlePosition TitlePosition { get; set; }
        public NSColor FillColor { get; set; }
        public NSColor BorderColor { get; set; }
        public float BorderWidth { get; set; }
        public float CornerRadius { get; set; }
        public bool Transparent { get; set; }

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
        public bool DrawsBackground { get; set; }
        public NSView DocumentView { get { return Subviews.FirstOrDefault(); } set { Subviews = value == null ? new NSView[0] : new[] { value }; } }
        public void ScrollToPoint(PointF newOrigin) { }
    }

    public class NSScrollView : NSView
    {
        readonly NSClipView _ContentView = new NSClipView();

        public NSScrollView() { AddSubview(_ContentView); }
        public NSScrollView(IntPtr handle) : base(handle) { AddSubview(_ContentView); }
        public NSScrollView(NSCoder coder) : base(coder) { AddSubview(_ContentView); }
        public NSScrollView(RectangleF frameRect) : base(frameRect) { AddSubview(_ContentView); }
        public NSView DocumentView { get { return _ContentView.DocumentView; } set { _ContentView.DocumentView = value; } }
        public NSClipView ContentView { get { return _ContentView; } }
        public bool HasVerticalScroller { get; set; }
        public bool HasHorizontalScroller { get; set; }
        public bool AutohidesScrollers { get; set; }
        public NSBorderType BorderType { get; set; }
        public bool DrawsBackground { get; set; }
        public NSColor BackgroundColor { get; set; }
        public SizeF ContentSize { get { return Frame.Size; } }
    }

    public class NSSplitView : NSView
    {
        public NSSplitView() { }
        public NSSplitView(IntPtr handle) : base(handle) { }
        public NSSplitView(NSCoder coder) : base(coder) { }
        public NSSplitView(RectangleF frameRect) : base(frameRect) { }
        public NSSplitViewDelegate Delegate { get; set; }
        public bool IsVertical { get; set; }
        public float DividerThickness { get { return 1; } }
        public void AdjustSubviews() { }
        public void SetPositionOfDivider(float position, int dividerIndex) { }
    }

    public class NSSplitViewDelegate : NSObject
    {
        public virtual RectangleF GetEffectiveRect(NSSplitView splitView, RectangleF proposedEffectiveRect, RectangleF drawnRect, int dividerIndex) { return proposedEffectiveRect; }
    }

    #endregion

    #region Fonts, events, drag and drop

    public class NSFont : NSObject
    {
        public NSFont(string name, float size) { FontName = name; PointSize = size; }
        public string FontName { get; private set; }
        public float PointSize { get; private set; }
        public static NSFont FromFontName(string fontName, float fontSize) { return new NSFont(fontName, fontSize); }
        public static NSFont SystemFontOfSize(float fontSize) { return new NSFont("System", fontSize); }
        public static NSFont BoldSystemFontOfSize(float fontSize) { return new NSFont("System Bold", fontSize); }
        public static NSFont LabelFontOfSize(float fontSize) { return new NSFont("System", fontSize); }
        public static float SystemFontSize { get { return 13; } }
        public static float SmallSystemFontSize { get { return 11; } }
    }

    public class NSEvent : NSObject
    {
        public NSEvent() { ClickCount = 1; }
        public int ClickCount { get; set; }
        public PointF LocationInWindow { get; set; }
        public NSEventModifierMask ModifierFlags { get; set; }
        public NSWindow Window { get; set; }
        public string Characters { get; set; }
        public ushort KeyCode { get; set; }
        public static PointF CurrentMouseLocation { get { return PointF.Empty; } }
    }

    [Flags]
    public enum NSEventModifierMask : uint { ShiftKeyMask = 1 << 17, ControlKeyMask = 1 << 18, AlternateKeyMask = 1 << 19, CommandKeyMask = 1 << 20 }

    public class NSPasteboard : NSObject
    {
        readonly Dictionary<string, string> _Strings = new Dictionary<string, string>();
        static NSPasteboard _Drag;

        public static NSString NSFilenamesType = new NSString("NSFilenamesPboardType");
        public static NSString NSStringType = new NSString("NSStringPboardType");

        public static NSPasteboard FromName(string name) { return _Drag ?? (_Drag = new NSPasteboard()); }

        public string[] Types { get { return _Strings.Keys.ToArray(); } }

        public bool SetStringForType(string str, string dataType) { _Strings[dataType] = str; return true; }

        public string GetStringForType(string dataType) { string v; return _Strings.TryGetValue(dataType, out v) ? v : null; }

        public int DeclareTypes(string[] newTypes, NSObject newOwner) { _Strings.Clear(); return 1; }

        public void ClearContents() { _Strings.Clear(); }
    }

    public class NSDraggingInfo : NSObject
    {
        public NSDraggingInfo(NSPasteboard pasteboard, NSObject source) { DraggingPasteboard = pasteboard; DraggingSource = source; }
        public NSPasteboard DraggingPasteboard { get; private set; }
        public NSObject DraggingSource { get; private set; }
        public PointF DraggingLocation { get; set; }
        public NSDragOperation DraggingSourceOperationMask { get { return NSDragOperation.All; } }
    }

    #endregion
}
