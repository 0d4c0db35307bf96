// Stand-in for MonoMac (Cocoa) for running Wellevia on Mono: tables, array controllers, collection views and tab views.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
    #region Enums

    public enum NSTableViewDropOperation { On = 0, Above = 1 }

    [Flags]
    public enum NSTableColumnResizing { None = 0, Autoresizing = 1, UserResizingMask = 2 }

    public enum NSTableViewSelectionHighlightStyle { None = -1, Regular = 0, SourceList = 1 }

    public enum NSTableViewColumnAutoresizingStyle { None = 0, Uniform = 1, Sequential = 2, ReverseSequential = 3, LastColumnOnly = 4, FirstColumnOnly = 5 }

    #endregion

    #region Array controller

    /// <summary>Keeps its content, the arranged objects (content in order) and the selection; bound views follow its changes.</summary>
    public class NSArrayController : NSObject
    {
        readonly List<NSObject> _Objects = new List<NSObject>();
        NSIndexSet _Selection = new NSIndexSet();

        public NSArrayController() { SelectsInsertedObjects = true; AvoidsEmptySelection = true; }
        public NSArrayController(IntPtr handle) : base(handle) { SelectsInsertedObjects = true; AvoidsEmptySelection = true; }
        public NSArrayController(NSCoder coder) : base(coder) { SelectsInsertedObjects = true; AvoidsEmptySelection = true; }

        public bool SelectsInsertedObjects { get; set; }
        public bool AvoidsEmptySelection { get; set; }

        public NSObject[] ArrangedObjects() { return _Objects.ToArray(); }

        public NSObject[] SelectedObjects { get { return _Selection.Where(i => i < _Objects.Count).Select(i => _Objects[(int)i]).ToArray(); } }

        public NSIndexSet SelectionIndexes { get { return _Selection; } set { SetSelectionIndexes(value); } }

        public uint SelectionIndex
        {
            get { return _Selection.FirstIndex; }
            set { SetSelectionIndexes(value == uint.MaxValue ? new NSIndexSet() : new NSIndexSet(value)); }
        }

        void Changed(NSIndexSet selection)
        {
            _Selection = new NSIndexSet(selection.Where(i => i < _Objects.Count));
            DidChangeValue("arrangedObjects");
            DidChangeValue("content");
            DidChangeValue("selectionIndexes");
            DidChangeValue("selectedObjects");
        }

        public bool SetSelectionIndexes(NSIndexSet indexes)
        {
            if (indexes.Equals(_Selection))
                return false;
            _Selection = new NSIndexSet(indexes.Where(i => i < _Objects.Count));
            DidChangeValue("selectionIndexes");
            DidChangeValue("selectedObjects");
            return true;
        }

        /// <summary>Keeps the same objects selected after a change of the content (the old selection when it still holds).</summary>
        NSIndexSet Kept(NSObject[] selected)
        {
            var kept = selected.Select(o => _Objects.IndexOf(o)).Where(i => i >= 0).Select(i => (uint)i).ToArray();
            if (kept.Length == 0 && AvoidsEmptySelection && _Objects.Count > 0)
                kept = new uint[] { 0 };
            return new NSIndexSet(kept);
        }

        public void AddObject(NSObject obj) { Insert(obj, _Objects.Count); }

        public void Insert(NSObject obj, int index)
        {
            var selected = SelectedObjects;
            _Objects.Insert(Math.Min(Math.Max(index, 0), _Objects.Count), obj);
            Changed(SelectsInsertedObjects ? new NSIndexSet((uint)_Objects.IndexOf(obj)) : Kept(selected));
        }

        public void RemoveObject(NSObject obj)
        {
            var selection = _Selection.FirstIndex;
            var selected = SelectedObjects;
            _Objects.Remove(obj);
            var kept = Kept(selected.Where(o => o != obj).ToArray());
            if (kept.Count == 0 && _Objects.Count > 0 && AvoidsEmptySelection && selection != uint.MaxValue)
                kept = new NSIndexSet((uint)Math.Min(selection, _Objects.Count - 1));
            Changed(kept);
        }
    }

    #endregion

    #region Table view

    public class NSTableColumn : NSObject
    {
        public NSTableColumn() { DataCell = new NSTextFieldCell(); HeaderCell = new NSTextFieldCell(); Width = 100; }
        public NSTableColumn(NSCoder coder) : this() { }

        public NSCell DataCell { get; set; }
        public NSCell HeaderCell { get; set; }
        public string Identifier { get; set; }
        public NSTableColumnResizing ResizingMask { get; set; }
        public bool Editable { get; set; }
        public float Width { get; set; }
        public bool Hidden { get; set; }
        public NSSortDescriptor SortDescriptorPrototype { get; set; }
        public NSTableView TableView { get; internal set; }

        /// <summary>The value shown in a row: from the "value" binding (arrangedObjects.Key) when bound.</summary>
        public object ValueOfRow(int row)
        {
            KeyValuePair<NSObject, string> b;
            if (!Bindings.TryGetValue("value", out b) || !(b.Key is NSArrayController))
                return null;
            var objects = ((NSArrayController)b.Key).ArrangedObjects();
            if (row < 0 || row >= objects.Length)
                return null;
            var path = b.Value.StartsWith("arrangedObjects.") ? b.Value.Substring("arrangedObjects.".Length) : b.Value;
            return objects[row].GetKeyPath(path);
        }
    }

    public class NSTableViewDataSource : NSObject
    {
        public NSTableViewDataSource() { }
        public NSTableViewDataSource(IntPtr handle) : base(handle) { }
        public virtual int GetRowCount(NSTableView tableView) { return 0; }
        public virtual NSObject GetObjectValue(NSTableView tableView, NSTableColumn tableColumn, int row) { return null; }
        public virtual NSDragOperation ValidateDrop(NSTableView tableView, NSDraggingInfo info, int row, NSTableViewDropOperation dropOperation) { return NSDragOperation.None; }
        public virtual bool AcceptDrop(NSTableView tableView, NSDraggingInfo info, int row, NSTableViewDropOperation dropOperation) { return false; }
    }

    public class NSTableViewDelegate : NSObject
    {
        public NSTableViewDelegate() { }
        public NSTableViewDelegate(IntPtr handle) : base(handle) { }
        public virtual void SelectionDidChange(NSNotification notification) { }
    }

    /// <summary>Rows come from the "content" binding when bound, else from the data source; the selection follows "selectionIndexes".</summary>
    public class NSTableView : NSControl
    {
        readonly List<NSTableColumn> _Columns = new List<NSTableColumn>();
        NSIndexSet _Selected = new NSIndexSet();
        bool _Syncing;

        public NSTableView() { }
        public NSTableView(IntPtr handle) : base(handle) { }
        public NSTableView(NSCoder coder) : base(coder) { }
        public NSTableView(NSObjectFlag t) : base(t) { }
        public NSTableView(RectangleF frameRect) : base(frameRect) { }

        public NSTableViewDataSource DataSource { get; set; }
        public NSTableViewDelegate Delegate { get; set; }
        public bool AllowsMultipleSelection { get; set; }
        public bool AllowsColumnReordering { get; set; }
        public bool AllowsColumnResizing { get; set; }
        public bool AllowsColumnSelection { get; set; }
        public bool AllowsEmptySelection { get; set; }
        public bool AllowsTypeSelect { get; set; }
        public bool UsesAlternatingRowBackgroundColors { get; set; }
        public NSTableViewSelectionHighlightStyle SelectionHighlightStyle { get; set; }
        public NSTableViewColumnAutoresizingStyle ColumnAutoresizingStyle { get; set; }
        public NSColor BackgroundColor { get; set; }

        public NSTableColumn[] TableColumns() { return _Columns.ToArray(); }

        public void AddColumn(NSTableColumn tableColumn) { _Columns.Add(tableColumn); tableColumn.TableView = this; }

        NSArrayController BoundController(string binding)
        {
            KeyValuePair<NSObject, string> b;
            return Bindings.TryGetValue(binding, out b) ? b.Key as NSArrayController : null;
        }

        public int RowCount
        {
            get
            {
                var content = BoundController("content");
                if (content != null)
                    return content.ArrangedObjects().Length;
                if (DataSource == null)
                    return 0;
                var m = DataSource.GetType().GetMethods().FirstOrDefault(x => x.GetCustomAttributes(typeof(ExportAttribute), true).OfType<ExportAttribute>().Any(e => e.Selector == "numberOfRowsInTableView:"));
                return m != null ? (int)m.Invoke(DataSource, new object[] { this }) : DataSource.GetRowCount(this);
            }
        }

        /// <summary>The row of the last click (ClickCell), -1 when none.</summary>
        public int ClickedRow { get; private set; } = -1;

        public NSIndexSet SelectedRows { get { return _Selected; } }

        /// <summary>The value of a cell (the column's binding, else the data source).</summary>
        public object ValueOf(NSTableColumn column, int row)
        {
            if (column.Bindings.ContainsKey("value"))
                return column.ValueOfRow(row);
            return DataSource == null ? null : DataSource.GetObjectValue(this, column, row);
        }

        public void ReloadData()
        {
            var count = RowCount;
            if (_Selected.Any(i => i >= count))
                _Selected = new NSIndexSet(_Selected.Where(i => i < count));
        }

        public void SelectRow(int row, bool byExtendingSelection)
        {
            SelectRows(new NSIndexSet(row), byExtendingSelection);
        }

        public void SelectRows(NSIndexSet indexes, bool byExtendingSelection)
        {
            var rows = byExtendingSelection ? _Selected.Concat(indexes) : indexes;
            var count = RowCount;
            SetSelected(new NSIndexSet(rows.Where(i => i < count).Take(AllowsMultipleSelection ? int.MaxValue : 1)));
        }

        public void DeselectAll(NSObject sender) { SetSelected(new NSIndexSet()); }

        void SetSelected(NSIndexSet rows)
        {
            if (rows.Equals(_Selected))
                return;
            _Selected = rows;
            var selection = BoundController("selectionIndexes");
            if (selection != null && !_Syncing)
            {
                _Syncing = true;
                try { selection.SetSelectionIndexes(rows); }
                finally { _Syncing = false; }
            }
            DidChangeValue("selectedRowIndexes");
            if (Delegate != null)
                Delegate.SelectionDidChange(new NSNotification("NSTableViewSelectionDidChangeNotification", this));
        }

        protected internal override void BindingChanged(string binding, NSObject observable, string keyPath)
        {
            if (binding == "selectionIndexes" && observable is NSArrayController && !_Syncing)
            {
                _Syncing = true;
                try { SetSelected(((NSArrayController)observable).SelectionIndexes); }
                finally { _Syncing = false; }
            }
            else if (binding == "content")
                ReloadData();
        }

        /// <summary>A click in a cell: the delegate's tableView:shouldTrackCell:forTableColumn:row: (when it has one), then the action.</summary>
        public void ClickCell(int row, string columnIdentifier)
        {
            var column = _Columns.FirstOrDefault(c => c.Identifier == columnIdentifier);
            if (column == null)
                throw new ArgumentException("no column " + columnIdentifier);
            ClickedRow = row;
            SelectRow(row, false);
            if (Delegate != null)
            {
                var m = Delegate.GetType().GetMethods().FirstOrDefault(x => x.GetCustomAttributes(typeof(ExportAttribute), true).OfType<ExportAttribute>().Any(e => e.Selector == "tableView:shouldTrackCell:forTableColumn:row:"));
                if (m != null)
                    m.Invoke(Delegate, new object[] { this, column.DataCell, column, row });
            }
            SendActivated();
        }

        /// <summary>Drops rows dragged from a table onto this one: the source's data source writes them, this one validates and accepts.</summary>
        public bool DropRows(NSTableView source, NSIndexSet rows, int row)
        {
            var pboard = NSPasteboard.FromName("Apple CFPasteboard drag");
            pboard.ClearContents();
            if (source != null && source.DataSource != null)
            {
                var m = source.DataSource.GetType().GetMethods().FirstOrDefault(x => x.GetCustomAttributes(typeof(ExportAttribute), true).OfType<ExportAttribute>().Any(e => e.Selector == "tableView:writeRowsWithIndexes:toPasteboard:"));
                if (m == null || !(bool)m.Invoke(source.DataSource, new object[] { source, rows, pboard }))
                    return false;
            }
            var info = new NSDraggingInfo(pboard, source);
            if (DataSource == null || DataSource.ValidateDrop(this, info, row, NSTableViewDropOperation.Above) == NSDragOperation.None)
                return false;
            return DataSource.AcceptDrop(this, info, row, NSTableViewDropOperation.Above);
        }
    }

    #endregion

    #region Collection view

    public class NSCollectionViewItem : NSViewController
    {
        bool _Selected;
        NSObject _RepresentedObject;

        public NSCollectionViewItem() { }
        public NSCollectionViewItem(IntPtr handle) : base(handle) { }
        public NSCollectionViewItem(NSCoder coder) : base(coder) { }
        public NSCollectionViewItem(string nibNameOrNull, NSBundle nibBundleOrNull) : base(nibNameOrNull, nibBundleOrNull) { }

        public virtual bool Selected { get { return _Selected; } set { _Selected = value; } }
        public virtual NSObject RepresentedObject { get { return _RepresentedObject; } set { _RepresentedObject = value; } }
    }

    /// <summary>Makes an item (a new one of the prototype's class) for each content object; keeps the selection.</summary>
    public class NSCollectionView : NSView
    {
        readonly List<NSCollectionViewItem> _Items = new List<NSCollectionViewItem>();
        NSObject[] _Content = new NSObject[0];
        NSIndexSet _Selection = new NSIndexSet();
        bool _Syncing;

        public NSCollectionView() { }
        public NSCollectionView(IntPtr handle) : base(handle) { }
        public NSCollectionView(NSCoder coder) : base(coder) { }
        public NSCollectionView(RectangleF frameRect) : base(frameRect) { }

        public NSCollectionViewItem ItemPrototype { get; set; }
        public bool Selectable { get; set; }
        public bool AllowsMultipleSelection { get; set; }

        public NSObject[] Content
        {
            get { return _Content; }
            set
            {
                _Content = value ?? new NSObject[0];
                var old = _Items.ToList();
                _Items.Clear();
                foreach (var o in _Content)
                {
                    var item = old.FirstOrDefault(i => i.RepresentedObject == o);
                    if (item != null)
                        old.Remove(item);
                    else
                        item = NewItemForRepresentedObject(o);
                    _Items.Add(item);
                }
                foreach (var item in old)
                    if (item.IsViewLoaded)
                        item.View.RemoveFromSuperview();
                ApplySelection();
            }
        }

        public virtual NSCollectionViewItem NewItemForRepresentedObject(NSObject obj)
        {
            var item = ItemPrototype == null ? new NSCollectionViewItem() : (NSCollectionViewItem)Activator.CreateInstance(ItemPrototype.GetType());
            AddSubview(item.View);
            item.RepresentedObject = obj;
            return item;
        }

        public NSCollectionViewItem ItemAtIndex(int index) { return _Items[index]; }

        public NSIndexSet SelectionIndexes
        {
            get { return _Selection; }
            set
            {
                var rows = new NSIndexSet(value.Where(i => i < _Content.Length));
                if (rows.Equals(_Selection))
                    return;
                _Selection = rows;
                KeyValuePair<NSObject, string> b;
                if (!_Syncing && Bindings.TryGetValue("selectionIndexes", out b) && b.Key is NSArrayController)
                {
                    _Syncing = true;
                    try { ((NSArrayController)b.Key).SetSelectionIndexes(rows); }
                    finally { _Syncing = false; }
                }
                ApplySelection(); // after the bound controller: a deselected item's owner reads the new selection there
                DidChangeValue("selectionIndexes");
            }
        }

        void ApplySelection()
        {
            for (int i = 0; i < _Items.Count; i++)
                if (_Items[i].Selected != _Selection.Contains(i))
                    _Items[i].Selected = _Selection.Contains(i);
        }

        protected internal override void BindingChanged(string binding, NSObject observable, string keyPath)
        {
            var controller = observable as NSArrayController;
            if (controller == null)
                return;
            if (binding == "content")
                Content = controller.ArrangedObjects();
            else if (binding == "selectionIndexes" && !_Syncing)
            {
                _Syncing = true;
                try { SelectionIndexes = controller.SelectionIndexes; }
                finally { _Syncing = false; }
            }
        }
    }

    #endregion

    #region Tab view

    public class NSTabViewItemEventArgs : EventArgs
    {
        public NSTabViewItemEventArgs(NSTabViewItem item) { Item = item; }
        public NSTabViewItem Item { get; private set; }
    }

    public class NSTabViewItem : NSObject
    {
        NSView _View;

        public NSTabViewItem() { }
        public NSTabViewItem(IntPtr handle) : base(handle) { }
        public NSTabViewItem(NSObject identifier) { Identifier = identifier; }

        public string Label { get; set; }
        public NSObject Identifier { get; set; }
        public string ToolTip { get; set; }
        internal NSTabView TabView;

        public NSView View
        {
            get { return _View; }
            set
            {
                if (_View != null && TabView != null)
                    _View.RemoveFromSuperview();
                _View = value;
                if (value != null && TabView != null)
                {
                    TabView.AddSubview(value);
                    value.Hidden = TabView.Selected != this;
                }
            }
        }

        public virtual void DrawLabel(bool shouldTruncateLabel, RectangleF labelRect) { }
    }

    public class NSTabView : NSView
    {
        readonly List<NSTabViewItem> _Items = new List<NSTabViewItem>();

        public NSTabView() { }
        public NSTabView(IntPtr handle) : base(handle) { }
        public NSTabView(NSCoder coder) : base(coder) { }
        public NSTabView(RectangleF frameRect) : base(frameRect) { }

        public event EventHandler<NSTabViewItemEventArgs> DidSelect;

        public NSTabViewItem[] Items { get { return _Items.ToArray(); } }
        public int Count { get { return _Items.Count; } }
        public NSTabViewItem Selected { get; private set; }

        public NSTabViewItem Item(int index) { return _Items[index]; }
        public int IndexOf(NSTabViewItem item) { return _Items.IndexOf(item); }
        public int IndexOf(NSObject identifier) { return _Items.FindIndex(i => Equals(i.Identifier, identifier)); }

        public void Add(NSTabViewItem item) { Insert(item, _Items.Count); }

        public void Insert(NSTabViewItem item, int index)
        {
            _Items.Insert(Math.Min(Math.Max(index, 0), _Items.Count), item);
            item.TabView = this;
            if (item.View != null)
                AddSubview(item.View);
            if (Selected == null)
                Select(item);
        }

        public void Remove(NSTabViewItem item)
        {
            var index = _Items.IndexOf(item);
            if (index < 0)
                return;
            _Items.Remove(item);
            if (item.View != null)
                item.View.RemoveFromSuperview();
            if (Selected == item)
            {
                Selected = null;
                if (_Items.Count > 0)
                    Select(_Items[Math.Min(index, _Items.Count - 1)]);
            }
        }

        public void Select(NSTabViewItem item)
        {
            if (item == null || item == Selected || !_Items.Contains(item))
                return;
            Selected = item;
            NSConsole.WriteLine("[tab] " + item.Label);
            foreach (var i in _Items)
                if (i.View != null)
                    i.View.Hidden = i != item;
            var did = DidSelect;
            if (did != null)
                did(this, new NSTabViewItemEventArgs(item));
        }

        public void SelectAt(int index) { if (index >= 0 && index < _Items.Count) Select(_Items[index]); }
        public void SelectNext(NSObject sender) { SelectAt(_Items.IndexOf(Selected) + 1); }
        public void SelectPrevious(NSObject sender) { SelectAt(_Items.IndexOf(Selected) - 1); }
    }

    #endregion
}
