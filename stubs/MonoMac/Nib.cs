// Stand-in for MonoMac (Cocoa) for running Wellevia on Mono: the nib loader, reading <NibName>.xib (plain XIB XML) next to the program.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
    /// <summary>Creates a XIB's objects, connects outlets, actions and bindings, then calls AwakeFromNib.</summary>
    public static class NibLoader
    {
        static readonly List<NSObject> _Owners = new List<NSObject>();

        static readonly Dictionary<string, Type> _Classes = new Dictionary<string, Type>
        {
            { "window", typeof(NSWindow) }, { "panel", typeof(NSPanel) }, { "customView", typeof(NSView) }, { "view", typeof(NSView) },
            { "button", typeof(NSButton) }, { "textField", typeof(NSTextField) }, { "secureTextField", typeof(NSSecureTextField) },
            { "searchField", typeof(NSSearchField) }, { "box", typeof(NSBox) }, { "imageView", typeof(NSImageView) },
            { "scrollView", typeof(NSScrollView) }, { "tableView", typeof(NSTableView) },
            { "tableColumn", typeof(NSTableColumn) }, { "splitView", typeof(NSSplitView) }, { "tabView", typeof(NSTabView) },
            { "tabViewItem", typeof(NSTabViewItem) }, { "arrayController", typeof(NSArrayController) },
            { "collectionView", typeof(NSCollectionView) }, { "slider", typeof(NSSlider) }, { "buttonCell", typeof(NSButtonCell) },
            { "progressIndicator", typeof(NSProgressIndicator) }, { "comboBox", typeof(NSComboBox) }, { "menu", typeof(NSMenu) }, { "menuItem", typeof(NSMenuItem) },
            { "webView", typeof(MonoMac.WebKit.WebView) }, { "customObject", typeof(NSObject) },
            { "collectionViewItem", typeof(NSCollectionViewItem) }, { "userDefaultsController", typeof(NSUserDefaultsController) }, { "viewController", typeof(NSViewController) }
        };

        static readonly HashSet<string> _Skipped = new HashSet<string> { "connections", "outlet", "action", "binding", "rect", "size", "point" };

        /// <summary>The owners of loaded nibs, oldest first.</summary>
        public static IEnumerable<NSObject> Owners { get { return _Owners.ToArray(); } }

        internal static void Clear() { _Owners.Clear(); }

        internal static string FindNib(string name)
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var path in new[] { Path.Combine(dir, name + ".xib"), Path.Combine(dir, "Resources", name + ".xib") })
                if (File.Exists(path))
                    return path;
            throw new FileNotFoundException("Nib not found: " + name + ".xib", name + ".xib");
        }

        static Type FindClass(string name)
        {
            var t = NSApplication.FindRegistered(name);
            if (t != null)
                return t;
            return typeof(NSObject).Assembly.GetTypes().FirstOrDefault(x => x.Name == name && typeof(NSObject).IsAssignableFrom(x));
        }

        static NSObject Create(Type type)
        {
            foreach (var args in new[] { new object[] { new NSCoder() }, new object[] { IntPtr.Zero }, new object[0] })
            {
                var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null);
                if (ctor != null)
                    return (NSObject)ctor.Invoke(args);
            }
            return (NSObject)Activator.CreateInstance(type, true);
        }

        /// <summary>Loads the nib with the given owner (File's Owner); returns the top-level objects.</summary>
        public static List<NSObject> Load(string nibName, NSObject owner)
        {
            var doc = XDocument.Load(FindNib(nibName));
            var root = doc.Root.Element("objects") ?? doc.Root;
            var objects = new Dictionary<string, NSObject>();
            var created = new List<NSObject>();
            var topLevel = new List<NSObject>();
            var app = NSApplication.SharedApplication;

            // Objects
            foreach (var e in Walk(root))
            {
                var id = (string)e.Attribute("id");
                if (id == "-2") { objects[id] = owner; continue; }
                if (id == "-1") continue;
                if (id == "-3") { objects[id] = app; continue; }
                var customClass = (string)e.Attribute("customClass");
                Type type = customClass == null ? null : FindClass(customClass);
                if (type == null && !_Classes.TryGetValue(e.Name.LocalName, out type))
                    continue;
                NSObject obj;
                if (app.Delegate != null && type.IsInstanceOfType(app.Delegate) && customClass == "AppDelegate")
                    obj = app.Delegate;
                else
                    obj = Create(type);
                objects[id] = obj;
                created.Add(obj);
                if (e.Parent == root)
                    topLevel.Add(obj);
                SetAttributes(obj, e);
            }

            // Structure
            foreach (var e in Walk(root))
            {
                NSObject obj;
                if (!objects.TryGetValue((string)e.Attribute("id"), out obj) || obj == owner)
                    continue;
                var parentElement = e.Parent;
                var holder = parentElement.Name.LocalName;
                var key = (string)e.Attribute("key");
                var parent = Owning(parentElement, objects);
                if (parent == null)
                    continue;
                var view = obj as NSView;
                if (key == "contentView" && parent is NSWindow && view != null)
                    ((NSWindow)parent).ContentView = view;
                else if (key == "contentView" && parent is NSBox && view != null)
                    ((NSBox)parent).ContentView = view;
                else if (key == "contentView" && parent is NSScrollView)
                    continue;
                else if (key == "view" && parent is NSTabViewItem)
                    ((NSTabViewItem)parent).View = view;
                else if (key == "view" && parent is NSViewController)
                    ((NSViewController)parent).View = view;
                else if (key == "submenu" && parent is NSMenuItem)
                    ((NSMenuItem)parent).Submenu = (NSMenu)obj;
                else if (key == "menu" && parent is NSResponder)
                    ((NSResponder)parent).Menu = (NSMenu)obj;
                else if (holder == "items" && parent is NSMenu && obj is NSMenuItem)
                    ((NSMenu)parent).AddItem((NSMenuItem)obj);
                else if (holder == "tableColumns" && parent is NSTableView && obj is NSTableColumn)
                    ((NSTableView)parent).AddColumn((NSTableColumn)obj);
                else if (view != null && (parent is NSScrollView || parent is NSClipView) && !(view is NSClipView))
                {
                    var scroll = parent as NSScrollView ?? ((NSClipView)parent).Superview as NSScrollView;
                    if (scroll != null)
                        scroll.DocumentView = view;
                    else
                        ((NSClipView)parent).DocumentView = view;
                }
                else if (holder == "subviews" && parent is NSView && view != null)
                    ((NSView)parent).AddSubview(view);
            }
            // Tab view items after their views are set
            foreach (var e in Walk(root).Where(x => x.Name.LocalName == "tabViewItem"))
            {
                NSObject item, tabView;
                if (objects.TryGetValue((string)e.Attribute("id"), out item) && item is NSTabViewItem)
                {
                    tabView = Owning(e.Parent, objects);
                    if (tabView is NSTabView)
                        ((NSTabView)tabView).Add((NSTabViewItem)item);
                }
            }
            // Main menu
            if (owner is NSApplication && app.MainMenu == null)
                app.MainMenu = topLevel.OfType<NSMenu>().FirstOrDefault();

            // Connections
            foreach (var c in root.Descendants("connections"))
            {
                var source = (string)c.Parent.Attribute("id");
                NSObject obj;
                if (source == null || !objects.TryGetValue(source, out obj) || obj == null)
                    continue;
                foreach (var x in c.Elements())
                {
                    NSObject destination;
                    objects.TryGetValue((string)x.Attribute("destination") ?? (string)x.Attribute("target") ?? "", out destination);
                    switch (x.Name.LocalName)
                    {
                        case "outlet":
                            SetOutlet(obj, (string)x.Attribute("property"), destination, nibName);
                            break;
                        case "action":
                            var selector = new Selector((string)x.Attribute("selector"));
                            if (obj is NSControl) { ((NSControl)obj).Target = destination; ((NSControl)obj).Action = selector; }
                            else if (obj is NSMenuItem) { ((NSMenuItem)obj).Target = destination; ((NSMenuItem)obj).Action = selector; }
                            else if (obj is NSCell) { ((NSCell)obj).Target = destination; ((NSCell)obj).Action = selector; }
                            break;
                        case "binding":
                            if (destination != null)
                                obj.Bind((string)x.Attribute("name"), destination, (string)x.Attribute("keyPath"), null);
                            break;
                    }
                }
            }

            if (owner != null && !(owner is NSApplication))
            {
                _Owners.Remove(owner);
                _Owners.Add(owner);
            }

            foreach (var o in created)
                o.AwakeFromNib();
            if (owner != null)
                owner.AwakeFromNib();

            foreach (var e in Walk(root).Where(x => (string)x.Attribute("visibleAtLaunch") == "YES"))
                ((NSWindow)objects[(string)e.Attribute("id")]).MakeKeyAndOrderFront(null);
            return topLevel;
        }

        /// <summary>The object an element belongs to: the nearest ancestor element that made an object.</summary>
        static NSObject Owning(XElement e, Dictionary<string, NSObject> objects)
        {
            for (var p = e; p != null; p = p.Parent)
            {
                NSObject o;
                var id = (string)p.Attribute("id");
                if (id != null && objects.TryGetValue(id, out o))
                    return o;
            }
            return null;
        }

        static IEnumerable<XElement> Walk(XElement root)
        {
            foreach (var e in root.Elements())
            {
                if (_Skipped.Contains(e.Name.LocalName))
                    continue;
                if (e.Attribute("id") != null)
                    yield return e;
                foreach (var d in Walk(e))
                    yield return d;
            }
        }

        static void SetOutlet(NSObject obj, string name, NSObject value, string nibName)
        {
            if (obj is NSApplication && name == "delegate")
            {
                ((NSApplication)obj).Delegate = (NSApplicationDelegate)value;
                return;
            }
            var p = NSObject.FindProperty(obj.GetType(), name, true);
            if (p == null || !p.CanWrite)
            {
                var f = obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null && (value == null || f.FieldType.IsInstanceOfType(value)))
                {
                    f.SetValue(obj, value);
                    return;
                }
                NSConsole.WriteLine("[nib] " + nibName + ": no outlet " + name + " on " + obj.GetType().Name);
                return;
            }
            if (value != null && !p.PropertyType.IsInstanceOfType(value))
            {
                NSConsole.WriteLine("[nib] " + nibName + ": outlet " + name + " is " + p.PropertyType.Name + ", not " + value.GetType().Name);
                return;
            }
            p.SetValue(obj, value, null);
        }

        static readonly HashSet<string> _NotState = new HashSet<string> { "id", "customClass", "userLabel", "key", "customModule", "visibleAtLaunch", "objectClassName", "type", "dividerStyle", "systemMenu", "animationBehavior" };

        static void SetAttributes(NSObject obj, XElement e)
        {
            foreach (var a in e.Attributes())
            {
                var name = a.Name.LocalName;
                if (_NotState.Contains(name))
                    continue;
                try
                {
                    if (name == "identifier" && obj is NSTabViewItem)
                        ((NSTabViewItem)obj).Identifier = new NSString(a.Value);
                    else if (name == "title" && obj is NSTableColumn)
                        ((NSTableColumn)obj).HeaderCell.Title = a.Value;
                    else
                        SetState(obj, name, a.Value);
                }
                catch (Exception ex)
                {
                    NSConsole.WriteLine("[nib] attribute " + name + "=" + a.Value + " on " + obj.GetType().Name + ": " + ex.GetBaseException().Message);
                }
            }
            var type = (string)e.Attribute("type") ?? e.Elements("buttonCell").Select(c => (string)c.Attribute("type")).FirstOrDefault();
            if (type != null && obj is NSButton)
            {
                var types = new Dictionary<string, NSButtonType> { { "check", NSButtonType.Switch }, { "radio", NSButtonType.Radio }, { "pushOnPushOff", NSButtonType.PushOnPushOff }, { "toggle", NSButtonType.Toggle }, { "onOff", NSButtonType.OnOff }, { "push", NSButtonType.MomentaryPushIn } };
                NSButtonType t;
                if (types.TryGetValue(type, out t))
                    ((NSButton)obj).SetButtonType(t);
            }
            var frame = e.Elements("rect").FirstOrDefault(r => (string)r.Attribute("key") == "frame" || (string)r.Attribute("key") == "contentRect");
            if (frame != null)
            {
                Func<string, float> f = n => float.Parse((string)frame.Attribute(n) ?? "0", CultureInfo.InvariantCulture);
                var rect = new RectangleF(f("x"), f("y"), f("width"), f("height"));
                if (obj is NSWindow)
                    ((NSWindow)obj).SetFrame(rect, false);
                else if (obj is NSView)
                    ((NSView)obj).Frame = rect;
            }
        }

        static void SetState(NSObject obj, string name, string value)
        {
            var p = obj.GetType().GetProperty(char.ToUpperInvariant(name[0]) + name.Substring(1), BindingFlags.Instance | BindingFlags.Public);
            if (p == null || !p.CanWrite)
                return;
            object v;
            var t = p.PropertyType;
            if (t == typeof(bool))
                v = value == "YES" || value == "true";
            else if (t == typeof(NSCellStateValue))
                v = value == "on" ? NSCellStateValue.On : value == "mixed" ? NSCellStateValue.Mixed : NSCellStateValue.Off;
            else if (t == typeof(string))
                v = value;
            else if (t == typeof(NSObject) || t == typeof(NSString))
                v = new NSString(value);
            else if (t.IsEnum)
                v = Enum.Parse(t, value, true);
            else
                v = Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
            p.SetValue(obj, v, null);
        }
    }
}
