// Stand-in for MonoMac (Cocoa) for running Wellevia on Mono: the application, its main loop, panels and alerts, and the console user.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
    #region Main loop

    /// <summary>The main loop's queue: posted work and timers run on the main thread.</summary>
    public static class NSRunLoopQueue
    {
        static readonly Queue<Action> _Queue = new Queue<Action>();
        static readonly List<NSTimer> _Timers = new List<NSTimer>();
        static readonly object _Lock = new object();

        public static Thread MainThread { get; private set; }

        public static bool IsMainThread { get { return MainThread == null || Thread.CurrentThread == MainThread; } }

        class MainLoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { NSRunLoopQueue.Post(() => d(state)); }
            public override void Send(SendOrPostCallback d, object state) { Invoke(() => d(state)); }
            public override SynchronizationContext CreateCopy() { return this; }
        }

        /// <summary>Makes the calling thread the main thread (with a SynchronizationContext posting to this loop).</summary>
        public static void BecomeMainThread()
        {
            MainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new MainLoopContext());
        }

        public static void Post(Action action)
        {
            lock (_Lock)
            {
                _Queue.Enqueue(action);
                Monitor.PulseAll(_Lock);
            }
        }

        /// <summary>Runs the action on the main thread and waits for it (inline when already there).</summary>
        public static void Invoke(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEvent(false))
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.WaitOne();
            }
            if (error != null)
                throw new TargetInvocationException(error);
        }

        internal static void AddTimer(NSTimer timer)
        {
            lock (_Lock)
            {
                _Timers.Add(timer);
                Monitor.PulseAll(_Lock);
            }
        }

        /// <summary>Runs queued work and due timers once, waiting up to timeout for something to do.</summary>
        public static void RunOnce(TimeSpan timeout)
        {
            var work = new List<Action>();
            lock (_Lock)
            {
                _Timers.RemoveAll(t => !t.IsValid);
                if (_Queue.Count == 0)
                {
                    var wait = timeout;
                    foreach (var t in _Timers)
                    {
                        var left = t.Due - DateTime.UtcNow;
                        if (left < wait)
                            wait = left;
                    }
                    if (wait > TimeSpan.Zero)
                        Monitor.Wait(_Lock, wait);
                }
                while (_Queue.Count > 0)
                    work.Add(_Queue.Dequeue());
                var now = DateTime.UtcNow;
                foreach (var t in _Timers.Where(t => t.IsValid && t.Due <= now).ToList())
                {
                    var timer = t;
                    work.Add(t.Repeats ? (Action)(() => timer.Fire()) : () => timer.Action()); // a one-shot timer is spent before it fires
                    if (t.Repeats)
                        t.Due = now.AddSeconds(Math.Max(t.Interval, 0.001));
                    else
                        t.IsValid = false;
                }
            }
            foreach (var a in work)
            {
                try { a(); }
                catch (Exception e) { NSConsole.WriteLine("[error] " + e.GetBaseException().Message); Console.Error.WriteLine(e); }
            }
        }

        /// <summary>Runs the main loop until stop returns true.</summary>
        public static void RunUntil(Func<bool> stop, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (!stop() && DateTime.UtcNow < end)
                RunOnce(TimeSpan.FromMilliseconds(50));
        }
    }

    #endregion

    public class NSApplicationDelegate : NSObject
    {
        public virtual void FinishedLaunching(NSObject notification) { }
        public virtual void WillTerminate(NSNotification notification) { }
        public virtual bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender) { return false; }
    }

    public class NSApplication : NSResponder
    {
        static NSApplication _SharedApplication;
        bool _Terminated;
        internal readonly List<NSWindow> Windows = new List<NSWindow>();

        public static NSApplication SharedApplication { get { return _SharedApplication ?? (_SharedApplication = new NSApplication()); } }

        public NSApplicationDelegate Delegate { get; set; }

        public NSMenu MainMenu { get; set; }

        public NSWindow MainWindow { get { return Windows.LastOrDefault(w => w.IsVisible); } }

        public bool IsTerminated { get { return _Terminated; } }

        public static void Init()
        {
            NSRunLoopQueue.BecomeMainThread();
        }

        internal static Type FindRegistered(string name)
        {
            var assemblies = new[] { Assembly.GetEntryAssembly(), typeof(NSObject).Assembly }.Where(a => a != null)
                .Concat(AppDomain.CurrentDomain.GetAssemblies()).Distinct();
            foreach (var a in assemblies)
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                {
                    var r = (RegisterAttribute)t.GetCustomAttributes(typeof(RegisterAttribute), false).FirstOrDefault();
                    if (r != null && (r.Name ?? t.Name) == name)
                        return t;
                }
            }
            return null;
        }

        /// <summary>Starts the program: creates the AppDelegate, loads MainMenu, runs the main loop until Terminate.</summary>
        public static void Main(string[] args)
        {
            if (NSRunLoopQueue.MainThread != Thread.CurrentThread)
                NSRunLoopQueue.BecomeMainThread();
            var app = SharedApplication;
            app._Terminated = false;
            app.MainMenu = null;
            app.Windows.Clear();
            NibLoader.Clear();
            var type = FindRegistered("AppDelegate");
            app.Delegate = type == null ? null : (NSApplicationDelegate)Activator.CreateInstance(type, true);
            NibLoader.Load("MainMenu", app);
            NSConsole.StartReader();
            if (app.Delegate != null)
                app.Delegate.FinishedLaunching(new NSNotification("NSApplicationDidFinishLaunchingNotification", app));
            while (!app._Terminated)
                NSRunLoopQueue.RunOnce(TimeSpan.FromMilliseconds(200));
            if (app.Delegate != null)
                app.Delegate.WillTerminate(new NSNotification("NSApplicationWillTerminateNotification", app));
            NSConsole.WriteLine("[quit]");
        }

        public void Terminate(NSObject sender)
        {
            _Terminated = true;
            NSRunLoopQueue.Post(() => { });
        }

        internal void WindowClosed(NSWindow window)
        {
            if (Windows.Any(w => w.IsVisible))
                return;
            if (Delegate != null && Delegate.ApplicationShouldTerminateAfterLastWindowClosed(this))
                Terminate(this);
        }

        /// <summary>Sends an action: calls the target's method carrying [Action]/[Export] of that selector with the sender.</summary>
        public static bool SendAction(NSObject target, string selector, NSObject sender)
        {
            if (target == null || string.IsNullOrEmpty(selector))
                return false;
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var export = (ExportAttribute)m.GetCustomAttributes(typeof(ExportAttribute), true).FirstOrDefault();
                    if (export == null || export.Selector != selector)
                        continue;
                    var ps = m.GetParameters();
                    m.Invoke(target, ps.Length == 0 ? new object[0] : new object[] { ps[0].ParameterType.IsInstanceOfType(sender) ? sender : null });
                    return true;
                }
            }
            return false;
        }

        /// <summary>Sends an action to the target, else (no target: the first responder) to the first that has it of the nib owners, most recent first, and the app delegate.</summary>
        public bool SendAction(Selector action, NSObject target, NSObject sender)
        {
            if (SendAction(target, action.Name, sender))
                return true;
            if (target != null)
                return false;
            foreach (var o in NibLoader.Owners.Reverse().Concat(new NSObject[] { Delegate }))
                if (SendAction(o, action.Name, sender))
                    return true;
            return false;
        }
    }

    #region Alerts and panels

    public enum NSAlertStyle { Warning = 0, Informational = 1, Critical = 2 }

    public enum NSPanelButtonType { Cancel = 0, Ok = 1 }

    public class NSAlert : NSObject
    {
        readonly List<string> _Buttons = new List<string>();

        public string MessageText { get; set; }
        public string InformativeText { get; set; }
        public NSAlertStyle AlertStyle { get; set; }

        public NSButton AddButton(string title)
        {
            _Buttons.Add(title);
            return new NSButton { Title = title };
        }

        public int RunModal()
        {
            NSConsole.WriteLine(("[alert] " + MessageText + " " + InformativeText).TrimEnd() + (_Buttons.Count > 1 ? " [" + string.Join("/", _Buttons) + "]" : ""));
            int answer;
            lock (NSConsole.AlertAnswers)
                answer = NSConsole.AlertAnswers.Count > 0 ? NSConsole.AlertAnswers.Dequeue() : 1;
            return 999 + Math.Max(1, answer);
        }
    }

    /// <summary>Prints its prompt and takes the paths queued by the user ("open"); none queued is Cancel.</summary>
    public class NSOpenPanel : NSPanel
    {
        List<string> _Paths = new List<string>();

        public string Prompt { get; set; }
        public string[] AllowedFileTypes { get; set; }
        public bool CanChooseDirectories { get; set; }
        public bool CanChooseFiles { get; set; }
        public bool AllowsMultipleSelection { get; set; }
        public bool CanCreateDirectories { get; set; }

        public NSUrl Url { get { return _Paths.Count == 0 ? null : NSUrl.FromFilename(_Paths[0]); } }

        public NSUrl DirectoryUrl { get { return _Paths.Count == 0 ? null : NSUrl.FromFilename(Directory.Exists(_Paths[0]) ? _Paths[0] : Path.GetDirectoryName(_Paths[0])); } }

        public NSUrl[] Urls { get { return _Paths.Select(NSUrl.FromFilename).ToArray(); } }

        public int RunModal()
        {
            NSConsole.WriteLine("[open] " + (Prompt ?? Title));
            string[] paths = null;
            lock (NSConsole.OpenAnswers)
                if (NSConsole.OpenAnswers.Count > 0)
                    paths = NSConsole.OpenAnswers.Dequeue();
            _Paths = paths == null ? new List<string>() : paths.ToList();
            return paths == null ? 0 : 1;
        }
    }


    #endregion

    public class NSScreen : NSObject
    {
        public static NSScreen MainScreen { get { return new NSScreen(); } }
        public RectangleF VisibleFrame { get { return new RectangleF(0, 0, 1440, 900); } }
    }

    #region Console user

    /// <summary>The user at the console: reads commands from standard input into the main loop and prints what shows on screen
    /// ([window], [tab], [alert], [open], [menu], [play], [stop], [web], [print], [show], [error]... lines).
    /// Tests use the same in-process: Do(line) (from any thread), Lines / Output / WaitFor(text, ms) / ClearLines.</summary>
    public static class NSConsole
    {
        internal static readonly Queue<int> AlertAnswers = new Queue<int>();
        internal static readonly Queue<string[]> OpenAnswers = new Queue<string[]>();
        static readonly List<string> _Lines = new List<string>();
        static Thread _Reader;

        /// <summary>The text field the user is typing in (editing ends when another control is used).</summary>
        internal static NSTextField Editing;

        /// <summary>Ends the editing of the field being typed in (DidEndEditing, EditingEnded).</summary>
        public static void EndEditing()
        {
            var field = Editing;
            Editing = null;
            if (field != null)
                field.DidEndEditing(new NSNotification("NSControlTextDidEndEditingNotification", field));
        }

        /// <summary>Raised for every printed line.</summary>
        public static event Action<string> Output;

        /// <summary>The lines printed so far.</summary>
        public static List<string> Lines { get { lock (_Lines) return _Lines.ToList(); } }

        public static void ClearLines() { lock (_Lines) _Lines.Clear(); }

        public static void WriteLine(string line)
        {
            lock (_Lines)
                _Lines.Add(line);
            Console.WriteLine(line);
            var h = Output;
            if (h != null)
                h(line);
        }

        internal static void StartReader()
        {
            if (_Reader != null)
                return;
            _Reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    Do(line);
            }) { IsBackground = true, Name = "console" };
            _Reader.Start();
        }

        /// <summary>Waits (running the main loop when called on it) until a printed line contains the text; false after the timeout.</summary>
        public static bool WaitFor(string text, int timeoutMs)
        {
            Func<bool> seen = () => Lines.Any(l => l.Contains(text));
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!seen() && DateTime.UtcNow < end)
            {
                if (NSRunLoopQueue.IsMainThread)
                    NSRunLoopQueue.RunOnce(TimeSpan.FromMilliseconds(50));
                else
                    Thread.Sleep(50);
            }
            return seen();
        }

        static bool IsOnScreen(NSObject owner)
        {
            var view = owner is NSViewController && ((NSViewController)owner).IsViewLoaded ? ((NSViewController)owner).View : null;
            var window = owner is NSWindowController ? ((NSWindowController)owner).Window : view != null ? view.Window : null;
            return owner is NSApplicationDelegate || (window != null && window.IsVisible && (view == null || !view.IsHiddenOrHasHiddenAncestor));
        }

        /// <summary>The object held by the outlet (else any property or field) of that name on the live nib owners: on screen first, most recent first.
        /// "name:i" is the view of item i of a collection view (or tab i of a tab view, else subview i); "name/member" is a property or field of that object.</summary>
        public static NSObject FindOutlet(string name)
        {
            var slash = name.LastIndexOf('/');
            if (slash > 0)
            {
                var holder = FindOutlet(name.Substring(0, slash));
                var member = name.Substring(slash + 1);
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                for (var t = holder == null ? null : holder.GetType(); t != null; t = t.BaseType)
                {
                    var p = t.GetProperty(member, all | BindingFlags.DeclaredOnly);
                    if (p != null && p.GetIndexParameters().Length == 0)
                        return p.GetValue(holder, null) as NSObject;
                    var f = t.GetField(member, all | BindingFlags.DeclaredOnly);
                    if (f != null)
                        return f.GetValue(holder) as NSObject;
                }
                return null;
            }
            var colon = name.LastIndexOf(':');
            int index;
            if (colon > 0 && int.TryParse(name.Substring(colon + 1), out index))
            {
                var holder = Document(FindOutlet(name.Substring(0, colon)));
                if (holder is NSCollectionView)
                    return ((NSCollectionView)holder).ItemAtIndex(index).View;
                if (holder is NSTabView)
                    return ((NSTabView)holder).Item(index).View;
                if (holder is NSView)
                    return ((NSView)holder).Subviews[index];
                throw new ArgumentException(name.Substring(0, colon) + " has no items");
            }
            var owners = new NSObject[] { NSApplication.SharedApplication.Delegate }.Concat(NibLoader.Owners).Where(o => o != null).Reverse().ToList();
            owners = owners.Where(IsOnScreen).Concat(owners.Where(o => !IsOnScreen(o))).ToList();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var outletsOnly in new[] { true, false })
            {
                foreach (var owner in owners)
                {
                    for (var t = owner.GetType(); t != null && t != typeof(NSObject); t = t.BaseType)
                    {
                        var p = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
                        if (p != null && p.GetIndexParameters().Length == 0 && (!outletsOnly || p.IsDefined(typeof(OutletAttribute), true) || p.IsDefined(typeof(ConnectAttribute), true)))
                        {
                            var v = p.GetValue(owner, null) as NSObject;
                            if (v != null)
                                return v;
                        }
                        var f = outletsOnly ? null : t.GetField(name, flags | BindingFlags.DeclaredOnly);
                        if (f != null && f.GetValue(owner) is NSObject)
                            return (NSObject)f.GetValue(owner);
                    }
                }
            }
            return null;
        }

        /// <summary>A scroll view stands for its document view.</summary>
        static NSObject Document(NSObject o)
        {
            return o is NSScrollView ? ((NSScrollView)o).DocumentView : o;
        }

        static NSMenuItem MenuItemWithAction(string selector)
        {
            var menu = NSApplication.SharedApplication.MainMenu;
            return menu == null ? null : menu.AllItems().FirstOrDefault(i => i.Action != null && i.Action.Name == selector);
        }

        /// <summary>Does one user action:
        /// type OUTLET TEXT | click OUTLET | doubleclick OUTLET | rightclick OUTLET [ITEM TITLE] | menu SELECTOR-OR-OUTLET |
        /// state OUTLET on|off | select OUTLET I[,J...] | cell OUTLET ROW COLUMN-ID | drag OUTLET ROWS TARGET-OUTLET |
        /// show OUTLET | alert N | open PATH[|PATH...] | close [WINDOW-OUTLET] | sleep MS | quit.
        /// OUTLET may be "Name:i" for item i of a collection view or tab view, and "OUTLET/Member" for a property or field of it.</summary>
        public static void Do(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                return;
            if (!NSRunLoopQueue.IsMainThread)
            {
                int ms;
                if (line.StartsWith("sleep ", StringComparison.Ordinal) && int.TryParse(line.Substring(6), out ms))
                    Thread.Sleep(ms);
                else
                    NSRunLoopQueue.Invoke(() => Do(line));
                return;
            }
            var space = line.IndexOf(' ');
            var cmd = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            var restSpace = rest.IndexOf(' ');
            var name = restSpace < 0 ? rest : rest.Substring(0, restSpace);
            var arg = restSpace < 0 ? "" : rest.Substring(restSpace + 1);
            try
            {
                switch (cmd)
                {
                    case "quit":
                        NSApplication.SharedApplication.Terminate(null);
                        return;
                    case "sleep":
                        var end = DateTime.UtcNow.AddMilliseconds(int.Parse(rest));
                        NSRunLoopQueue.RunUntil(() => false, end - DateTime.UtcNow);
                        return;
                    case "alert":
                        lock (AlertAnswers)
                            AlertAnswers.Enqueue(int.Parse(rest));
                        return;
                    case "open":
                        lock (OpenAnswers)
                            OpenAnswers.Enqueue(rest.Split('|'));
                        return;
                    case "close":
                        EndEditing();
                        var toClose = rest.Length == 0 ? NSApplication.SharedApplication.MainWindow : FindOutlet(rest) as NSWindow;
                        if (toClose == null)
                            throw new ArgumentException("no window " + rest);
                        toClose.PerformClose(null);
                        return;
                    case "menu":
                        EndEditing();
                        var item = MenuItemWithAction(rest) ?? FindOutlet(rest) as NSMenuItem;
                        if (item != null)
                            item.PerformClick();
                        else if (!NSApplication.SharedApplication.SendAction(new Selector(rest), null, NSApplication.SharedApplication))
                            throw new ArgumentException("no menu action " + rest);
                        return;
                }
                var control = FindOutlet(name);
                if (control == null)
                    throw new ArgumentException("no outlet " + name);
                if (Editing != control)
                    EndEditing();
                switch (cmd)
                {
                    case "type":
                        if (control is NSTextField)
                            ((NSTextField)control).Typed(arg);
                        else
                            ((NSControl)control).StringValue = arg;
                        return;
                    case "click":
                        if (control is NSControl && (!((NSControl)control).Enabled || ((NSView)control).IsHiddenOrHasHiddenAncestor))
                            WriteLine("[click] " + name + " is " + (((NSView)control).IsHiddenOrHasHiddenAncestor ? "hidden" : "disabled"));
                        if (control is NSMenuItem)
                            ((NSMenuItem)control).PerformClick();
                        else
                            ((NSControl)control).PerformClick(null);
                        return;
                    case "doubleclick":
                        var clicked = new[] { (NSView)control }.Concat(((NSView)control).Descendants())
                            .FirstOrDefault(v => v.GetType().GetMethod("MouseDown").DeclaringType.Assembly != typeof(NSView).Assembly);
                        if (clicked == null)
                            throw new ArgumentException(name + " takes no clicks");
                        clicked.MouseDown(new NSEvent { ClickCount = 2 });
                        return;
                    case "rightclick":
                        var menu = new[] { (NSView)Document(control) }.Concat(((NSView)Document(control)).Descendants()).Select(v => v.Menu).FirstOrDefault(m => m != null);
                        if (menu == null)
                            throw new ArgumentException(name + " has no menu");
                        menu.Open();
                        WriteLine("[menu] " + string.Join(" | ", menu.ItemArray().Where(i => !i.Hidden).Select(i => i.Title + (i.Enabled ? "" : " (disabled)"))));
                        if (arg.Length > 0)
                        {
                            var choice = menu.ItemWithTitle(arg);
                            if (choice == null)
                                throw new ArgumentException("no menu item " + arg);
                            choice.PerformClick();
                        }
                        return;
                    case "state":
                        var state = arg == "on" ? NSCellStateValue.On : NSCellStateValue.Off;
                        if (control is NSMenuItem)
                            ((NSMenuItem)control).State = state;
                        else
                            ((NSButton)control).State = state;
                        return;
                    case "select":
                        var indexes = arg.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => uint.Parse(s.Trim())).ToArray();
                        Select(Document(control), new NSIndexSet(indexes));
                        return;
                    case "cell":
                        var parts = arg.Split(' ');
                        ((NSTableView)Document(control)).ClickCell(int.Parse(parts[0]), parts[1]);
                        return;
                    case "drag":
                        var words = arg.Split(' ');
                        var rows = new NSIndexSet(words[0].Split(',').Select(s => uint.Parse(s.Trim())));
                        Drag((NSTableView)Document(control), rows, Document(FindOutlet(words[1])));
                        return;
                    case "show":
                        WriteLine("[show] " + name + " " + Show(Document(control)));
                        return;
                }
                throw new ArgumentException("unknown command " + cmd);
            }
            catch (Exception e)
            {
                WriteLine("[error] " + line + ": " + e.GetBaseException().Message);
            }
        }

        /// <summary>Drags rows of a table onto a table (its data source accepts them) or a view (draggingEntered:, performDragOperation:).</summary>
        static void Drag(NSTableView source, NSIndexSet rows, NSObject target)
        {
            if (target is NSTableView)
            {
                WriteLine("[drop] " + ((NSTableView)target).DropRows(source, rows, 0));
                return;
            }
            var view = target as NSView;
            if (view == null)
                throw new ArgumentException("cannot drop on " + target);
            var pboard = NSPasteboard.FromName("Apple CFPasteboard drag");
            pboard.ClearContents();
            var m = source.DataSource == null ? null : source.DataSource.GetType().GetMethods().FirstOrDefault(x => x.GetCustomAttributes(typeof(ExportAttribute), true).OfType<ExportAttribute>().Any(e => e.Selector == "tableView:writeRowsWithIndexes:toPasteboard:"));
            if (m == null || !(bool)m.Invoke(source.DataSource, new object[] { source, rows, pboard }))
            {
                WriteLine("[drop] False");
                return;
            }
            var info = new NSDraggingInfo(pboard, source);
            var accepted = view.DraggingEntered(info) != NSDragOperation.None && view.PrepareForDragOperation(info) && view.PerformDragOperation(info);
            WriteLine("[drop] " + accepted);
        }

        static void Select(NSObject control, NSIndexSet indexes)
        {
            if (control is NSTableView)
                ((NSTableView)control).SelectRows(indexes, false);
            else if (control is NSCollectionView)
                ((NSCollectionView)control).SelectionIndexes = indexes;
            else if (control is NSArrayController)
                ((NSArrayController)control).SetSelectionIndexes(indexes);
            else if (control is NSTabView)
                ((NSTabView)control).SelectAt((int)indexes.FirstIndex);
            else if (control is NSComboBox)
                ((NSComboBox)control).SelectItem((int)indexes.FirstIndex);
            else
                throw new ArgumentException("cannot select in " + control.GetType().Name);
        }

        static string Label(NSObject o)
        {
            return Convert.ToString(o.GetKey("Name") ?? o.GetKey("Title") ?? o.ToString());
        }

        /// <summary>What the user sees of a control.</summary>
        public static string Show(NSObject control)
        {
            var view = control as NSView;
            var hidden = view != null ? view.IsHiddenOrHasHiddenAncestor : control is NSMenuItem && ((NSMenuItem)control).Hidden;
            if (control is NSMenuItem)
            {
                var m = (NSMenuItem)control;
                return string.Format("title={0} state={1} enabled={2} hidden={3}", m.Title, m.State, m.IsChoosable, hidden);
            }
            if (control is NSButton)
            {
                var b = (NSButton)control;
                return string.Format("title={0} state={1} enabled={2} hidden={3}", b.Title, b.State, b.Enabled, hidden);
            }
            if (control is NSTableView)
            {
                var t = (NSTableView)control;
                var rows = new List<string>();
                for (int r = 0; r < t.RowCount; r++)
                    rows.Add(string.Join("; ", t.TableColumns().Where(c => c.Bindings.ContainsKey("value") && !(c.DataCell is NSImageCell)).Select(c => Convert.ToString(t.ValueOf(c, r)))));
                return string.Format("rows={0} selected={1} hidden={2}{3}", t.RowCount, string.Join(",", t.SelectedRows), hidden, string.Concat(rows.Select((r, i) => "\n  " + i + ": " + r)));
            }
            if (control is NSComboBox)
            {
                var c = (NSComboBox)control;
                return string.Format("value={0} items={1} enabled={2} hidden={3}", c.StringValue, c.Count, c.Enabled, hidden)
                    + (string.IsNullOrEmpty(c.ToolTip) ? "" : " tooltip=" + c.ToolTip);
            }
            if (control is NSControl)
            {
                var c = (NSControl)control;
                var field = c as NSTextField;
                return string.Format("value={0} enabled={1} hidden={2}", c.StringValue, c.Enabled, hidden)
                    + (field != null && field.BackgroundColor != null ? " background=" + field.BackgroundColor : "")
                    + (string.IsNullOrEmpty(c.ToolTip) ? "" : " tooltip=" + c.ToolTip);
            }
            if (control is NSProgressIndicator)
                return string.Format("busy={0} value={1} hidden={2}", ((NSProgressIndicator)control).IsAnimating, ((NSProgressIndicator)control).DoubleValue, hidden);
            if (control is NSArrayController)
            {
                var a = (NSArrayController)control;
                return string.Format("count={0} selected={1}", a.ArrangedObjects().Length, string.Join(",", a.SelectionIndexes));
            }
            if (control is NSCollectionView)
            {
                var c = (NSCollectionView)control;
                return string.Format("count={0} selected={1} hidden={2} items={3}", c.Content.Length, string.Join(",", c.SelectionIndexes), hidden, string.Join(" | ", c.Content.Select(Label)));
            }
            if (control is NSTabView)
            {
                var t = (NSTabView)control;
                return string.Format("tabs={0} selected={1} hidden={2}", string.Join(" | ", t.Items.Select(i => i.Label)), t.Selected == null ? -1 : t.IndexOf(t.Selected), hidden);
            }
            if (control is NSBox)
                return string.Format("title={0} hidden={1}", ((NSBox)control).Title, hidden);
            if (control is NSWindow)
            {
                var w = (NSWindow)control;
                return string.Format("title={0} visible={1} frame={2}", w.Title, w.IsVisible, w.Frame);
            }
            return string.Format("{0} hidden={1}", control.GetType().Name, hidden);
        }
    }

    #endregion
}
