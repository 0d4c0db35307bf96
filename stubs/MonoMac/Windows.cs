// Stand-in for MonoMac (Cocoa) for running Wellevia on Mono: windows, window and view controllers (nib loaded lazily), menus.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
    [Flags]
    public enum NSWindowStyle : uint { Borderless = 0, Titled = 1, Closable = 2, Miniaturizable = 4, Resizable = 8, Utility = 16, DocModal = 64, NonactivatingPanel = 128, Hud = 8192 }

    #region Windows

    public class NSWindowDelegate : NSObject
    {
        public NSWindowDelegate() { }
        public NSWindowDelegate(IntPtr handle) : base(handle) { }
        public virtual bool WindowShouldClose(NSObject sender) { return true; }
    }

    public class NSWindow : NSResponder
    {
        RectangleF _Frame = new RectangleF(0, 0, 800, 600);
        NSView _ContentView;
        bool _Visible;

        public NSWindow() { ContentView = new NSView(); }
        public NSWindow(IntPtr handle) : base(handle) { ContentView = new NSView(); }
        public NSWindow(NSCoder coder) : base(coder) { ContentView = new NSView(); }

        public event EventHandler WillClose;

        public NSWindowDelegate Delegate { get; set; }
        public NSWindowController WindowController { get; internal set; }
        public string Title { get; set; }
        public NSWindowStyle StyleMask { get; set; }
        public bool ReleasedWhenClosed { get; set; }
        public NSColor BackgroundColor { get; set; }

        public RectangleF Frame { get { return _Frame; } }

        public void SetFrame(RectangleF frameRect, bool display)
        {
            _Frame = frameRect;
            if (_ContentView != null)
                _ContentView.Frame = new RectangleF(PointF.Empty, frameRect.Size);
        }

        public void SetFrame(RectangleF frameRect, bool display, bool animate) { SetFrame(frameRect, display); }

        /// <summary>The window's content; a view from a controller nib shows that controller's screen.</summary>
        public NSView ContentView
        {
            get { return _ContentView; }
            set
            {
                if (_ContentView != null)
                    _ContentView._Window = null;
                _ContentView = value;
                if (value == null)
                    return;
                value._Window = this;
                if (value.Frame.Size.IsEmpty)
                    value.Frame = new RectangleF(PointF.Empty, _Frame.Size);
                if (value.ViewController != null)
                    NSConsole.WriteLine("[window] " + value.ViewController.GetType().Name);
            }
        }

        public bool IsVisible
        {
            get { return _Visible; }
            set
            {
                if (value)
                    OrderFront(this);
                else
                    OrderOut(this);
            }
        }

        void Show()
        {
            if (_Visible)
                return;
            _Visible = true;
            var app = NSApplication.SharedApplication;
            app.Windows.Remove(this);
            app.Windows.Add(this);
            var name = WindowController != null ? WindowController.GetType().Name : (_ContentView != null && _ContentView.ViewController != null ? _ContentView.ViewController.GetType().Name : GetType().Name);
            NSConsole.WriteLine("[window] " + name + (string.IsNullOrEmpty(Title) ? "" : " \"" + Title + "\""));
        }

        public void MakeKeyAndOrderFront(NSObject sender) { Show(); }
        public void OrderFront(NSObject sender) { Show(); }

        public void OrderOut(NSObject sender)
        {
            _Visible = false;
        }

        public void AddChildWindow(NSWindow childWindow, NSWindowOrderingMode place)
        {
            if (IsVisible)
                childWindow.MakeKeyAndOrderFront(this);
        }

        /// <summary>A click on the close button: asks the delegate, then closes.</summary>
        public void PerformClose(NSObject sender)
        {
            if (Delegate != null && !Delegate.WindowShouldClose(this))
                return;
            Close();
        }

        public void Close()
        {
            var h = WillClose;
            if (h != null)
                h(this, EventArgs.Empty);
            var wasVisible = _Visible;
            _Visible = false;
            NSApplication.SharedApplication.Windows.Remove(this);
            if (wasVisible)
                NSApplication.SharedApplication.WindowClosed(this);
        }
    }

    public class NSPanel : NSWindow
    {
        public NSPanel() { }
        public NSPanel(IntPtr handle) : base(handle) { }
        public NSPanel(NSCoder coder) : base(coder) { }
    }

    #endregion

    #region Controllers

    public class NSWindowController : NSResponder
    {
        readonly string _NibName;
        NSWindow _Window;
        bool _Loading;

        public NSWindowController() { }
        public NSWindowController(IntPtr handle) : base(handle) { }
        public NSWindowController(NSCoder coder) : base(coder) { }
        public NSWindowController(string windowNibName) { _NibName = windowNibName; }
        public NSWindowController(NSWindow window) { _Window = window; window.WindowController = this; }

        /// <summary>The window; the nib is loaded on first access (then WindowDidLoad).</summary>
        public NSWindow Window
        {
            get
            {
                if (_Window == null && _NibName != null && !_Loading)
                {
                    _Loading = true;
                    NibLoader.Load(_NibName, this);
                    if (_Window != null)
                        _Window.WindowController = this;
                    WindowDidLoad();
                }
                return _Window;
            }
            set
            {
                _Window = value;
                if (value != null)
                    value.WindowController = this;
            }
        }

        public virtual void WindowDidLoad() { }

        public void Close() { if (_Window != null) _Window.Close(); }
    }

    public class NSViewController : NSResponder
    {
        readonly string _NibName;
        NSView _View;
        bool _Loading;

        public NSViewController() { }
        public NSViewController(IntPtr handle) : base(handle) { }
        public NSViewController(NSCoder coder) : base(coder) { }
        public NSViewController(string nibNameOrNull, NSBundle nibBundleOrNull) { _NibName = nibNameOrNull; }

        public string Title { get; set; }
        public virtual NSObject RepresentedObject { get; set; }
        public bool IsViewLoaded { get { return _View != null; } }

        /// <summary>The view; on first access LoadView loads the nib (as MonoMac does).</summary>
        public NSView View
        {
            get
            {
                if (_View == null && !_Loading)
                {
                    _Loading = true;
                    LoadView();
                }
                return _View;
            }
            set
            {
                _View = value;
                if (value != null)
                    value.ViewController = this;
            }
        }

        public virtual void LoadView()
        {
            if (_NibName != null)
                NibLoader.Load(_NibName, this);
            if (_View == null)
                View = new NSView();
        }
    }

    #endregion

    #region Menus

    public class NSMenuDelegate : NSObject
    {
        public NSMenuDelegate() { }
        public NSMenuDelegate(IntPtr handle) : base(handle) { }
        public virtual void MenuWillOpen(NSMenu menu) { }
        public virtual void MenuWillHighlightItem(NSMenu menu, NSMenuItem item) { }
    }

    public class NSMenu : NSObject
    {
        readonly List<NSMenuItem> _Items = new List<NSMenuItem>();

        public NSMenu() { }
        public NSMenu(IntPtr handle) : base(handle) { }
        public NSMenu(NSCoder coder) : base(coder) { }
        public NSMenu(string aTitle) { Title = aTitle; }

        public string Title { get; set; }
        public bool AutoEnablesItems { get; set; }
        public bool AllowsContextMenuPlugIns { get; set; }
        public NSMenuDelegate Delegate { get; set; }
        public NSMenu Supermenu { get; internal set; }
        public int Count { get { return _Items.Count; } }

        public NSMenuItem[] ItemArray() { return _Items.ToArray(); }
        public NSMenuItem ItemWithTitle(string title) { return _Items.FirstOrDefault(i => i.Title == title); }
        public int IndexOf(NSMenuItem item) { return _Items.IndexOf(item); }

        public void AddItem(NSMenuItem newItem) { InsertItem(newItem, _Items.Count); }

        public void InsertItem(NSMenuItem newItem, int index)
        {
            _Items.Insert(Math.Min(Math.Max(index, 0), _Items.Count), newItem);
            newItem.Menu = this;
        }

        /// <summary>Opens the menu (a right click): the delegate hears MenuWillOpen.</summary>
        public void Open()
        {
            if (Delegate != null)
                Delegate.MenuWillOpen(this);
        }

        /// <summary>Every item of this menu and its submenus.</summary>
        internal IEnumerable<NSMenuItem> AllItems()
        {
            foreach (var i in _Items.ToArray())
            {
                yield return i;
                if (i.Submenu != null)
                    foreach (var s in i.Submenu.AllItems())
                        yield return s;
            }
        }
    }

    public class NSMenuItem : NSObject
    {
        NSCellStateValue _State;
        bool _Enabled = true;
        bool _Hidden;
        NSMenu _Submenu;

        public NSMenuItem() { }
        public NSMenuItem(IntPtr handle) : base(handle) { }
        public NSMenuItem(NSCoder coder) : base(coder) { }
        public NSMenuItem(string title) { Title = title; }
        public NSMenuItem(string title, EventHandler handler) { Title = title; Activated += handler; }
        public NSMenuItem(string title, string charCode, EventHandler handler) { Title = title; KeyEquivalent = charCode; Activated += handler; }
        public NSMenuItem(string title, Selector selectorAction, string charCode) { Title = title; Action = selectorAction; KeyEquivalent = charCode; }

        public event EventHandler Activated;

        public string Title { get; set; }
        public string KeyEquivalent { get; set; }
        public string ToolTip { get; set; }
        public NSImage Image { get; set; }
        public NSObject Target { get; set; }
        public Selector Action { get; set; }
        public bool IsSeparatorItem { get; private set; }
        public NSMenu Menu { get; internal set; }
        public NSMenu Submenu { get { return _Submenu; } set { _Submenu = value; if (value != null) value.Supermenu = Menu; } }
        public NSCellStateValue State { get { return _State; } set { if (_State == value) return; _State = value; DidChangeValue("state"); } }
        public bool Enabled { get { return _Enabled; } set { if (_Enabled == value) return; _Enabled = value; DidChangeValue("enabled"); } }
        public bool Hidden { get { return _Hidden; } set { if (_Hidden == value) return; _Hidden = value; DidChangeValue("hidden"); } }

        /// <summary>Whether the user can choose it: enabled and shown, its parent items too.</summary>
        public bool IsChoosable
        {
            get
            {
                if (!_Enabled || _Hidden)
                    return false;
                var parent = Menu == null ? null : Menu.Supermenu;
                var owner = parent == null ? null : parent.AllItems().FirstOrDefault(i => i.Submenu == Menu);
                if (owner == null && Menu != null)
                    owner = AllMenuItems().FirstOrDefault(i => i.Submenu == Menu);
                return owner == null || owner.IsChoosable;
            }
        }

        static IEnumerable<NSMenuItem> AllMenuItems()
        {
            var main = NSApplication.SharedApplication.MainMenu;
            return main == null ? Enumerable.Empty<NSMenuItem>() : main.AllItems();
        }

        /// <summary>The user chooses the item: raises Activated and sends its action (nothing when disabled or hidden).</summary>
        public void PerformClick()
        {
            if (!IsChoosable)
            {
                NSConsole.WriteLine("[menu] " + Title + " is disabled");
                return;
            }
            KeyValuePair<NSObject, string> value;
            if (Bindings.TryGetValue("value", out value))
            {
                State = State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
                value.Key.SetKeyPath(value.Value, State == NSCellStateValue.On);
            }
            var h = Activated;
            if (h != null)
                h(this, EventArgs.Empty);
            if (Action != null)
                NSApplication.SharedApplication.SendAction(Action, Target, this);
        }

        protected internal override void BindingChanged(string binding, NSObject observable, string keyPath)
        {
            var v = observable.GetKeyPath(keyPath);
            if (binding == "enabled")
                Enabled = v is bool ? (bool)v : v != null && Convert.ToBoolean(v.ToString());
            else if (binding == "hidden")
                Hidden = v is bool ? (bool)v : v != null && Convert.ToBoolean(v.ToString());
            else if (binding == "value")
                State = (v is bool ? (bool)v : v != null && (v.ToString() == "1" || string.Equals(v.ToString(), "true", StringComparison.OrdinalIgnoreCase))) ? NSCellStateValue.On : NSCellStateValue.Off;
            else
                base.BindingChanged(binding, observable, keyPath);
        }
    }

    #endregion
}
