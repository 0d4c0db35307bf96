// Stand-in for MonoMac (Cocoa) for running Wellevia on Mono: Foundation (NSObject, key-value coding, strings, collections, defaults, tasks).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace MonoMac.Foundation
{
    public delegate void NSAction();

    #region Attributes

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute() { }
        public RegisterAttribute(string name) { Name = name; }
        /// <summary>
        /// isWrapper is ignored in this stub, while MonoMac keeps it on the attribute as IsWrapper.
        /// </summary>
        public RegisterAttribute(string name, bool isWrapper) { Name = name; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor, AllowMultiple = false)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string selector) { Selector = selector; }
        public string Selector { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OutletAttribute : ExportAttribute
    {
        public OutletAttribute() { }
        public OutletAttribute(string name) : base(name) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ActionAttribute : ExportAttribute
    {
        public ActionAttribute() { }
        public ActionAttribute(string selector) : base(selector) { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ConnectAttribute : Attribute
    {
        public ConnectAttribute() { }
        public ConnectAttribute(string name) { Name = name; }
        public string Name { get; set; }
    }

    #endregion

    public class NSObjectFlag
    {
        public static readonly NSObjectFlag Empty = null;
    }

    public class NSCoder : NSObject
    {
    }

    public enum NSKeyValueObservingOptions { New = 1, Old = 2, OldNew = 3, Initial = 4, Prior = 8 }

    public enum NSStringEncoding { ASCIIStringEncoding = 1, UTF8 = 4, Unicode = 10 }

    public struct NSRange
    {
        public int Location;
        public int Length;
        public NSRange(int location, int length) { Location = location; Length = length; }
    }

    public class NSObject : IDisposable
    {
        #region Fields

        Dictionary<string, List<Observation>> _Observers;
        Dictionary<string, object> _Values;

        class Observation
        {
            public NSObject Observer;
            public NSKeyValueObservingOptions Options;
            public IntPtr Context;
            public Action<object> Setter;
        }

        #endregion

        #region Constructors

        public NSObject() { }
        /// <summary>
        /// The handle is ignored in this stub, while MonoMac wraps the native object at that
        /// handle.
        /// </summary>
        public NSObject(IntPtr handle) : this() { }
        public NSObject(NSCoder coder) : this() { }
        public NSObject(NSObjectFlag x) : this() { }

        #endregion

        public virtual void AwakeFromNib() { }

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

        protected virtual void Dispose(bool disposing) { }

        public virtual string Description { get { return GetType().Name; } }

        public override string ToString() { return Description; }

        #region Main thread

        public void InvokeOnMainThread(NSAction action) { MonoMac.AppKit.NSRunLoopQueue.Invoke(() => action()); }

        public void BeginInvokeOnMainThread(NSAction action) { MonoMac.AppKit.NSRunLoopQueue.Post(() => action()); }

        #endregion

        #region Key-value coding

        internal static PropertyInfo FindProperty(Type type, string key, bool writable = false)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var export = p.GetCustomAttributes(typeof(ExportAttribute), true).OfType<ExportAttribute>().FirstOrDefault();
                    var connect = p.GetCustomAttributes(typeof(ConnectAttribute), true).OfType<ConnectAttribute>().FirstOrDefault();
                    if (((export != null && export.Selector == key) || (connect != null && connect.Name == key)) && (!writable || p.CanWrite))
                        return p;
                }
            }
            return type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(p => string.Equals(p.Name, key, StringComparison.OrdinalIgnoreCase) && p.GetIndexParameters().Length == 0 && (!writable || p.CanWrite))
                .OrderBy(p => p.Name == key ? 0 : 1).ThenBy(p => p.DeclaringType == type ? 0 : 1).FirstOrDefault();
        }

        internal static object ToType(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (value is NSString)
                value = value.ToString();
            else if (value is NSNumber)
                value = ((NSNumber)value).Value;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(NSObject) || type == typeof(NSString) || type == typeof(NSNumber))
                return FromObject(value);
            if (type.IsEnum)
                return Enum.ToObject(type, System.Convert.ToInt64(value));
            return System.Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static NSObject FromObject(object value)
        {
            if (value == null || value is NSObject)
                return (NSObject)value;
            if (value is string)
                return new NSString((string)value);
            if (value.GetType().IsPrimitive || value is decimal || value.GetType().IsEnum)
                return new NSNumber(value);
            return new NSWrapped(value);
        }

        internal virtual object GetKey(string key)
        {
            var p = FindProperty(GetType(), key);
            if (p != null && p.CanRead)
                return p.GetValue(this, null);
            object v;
            return _Values != null && _Values.TryGetValue(key, out v) ? v : null;
        }

        internal object GetKeyPath(string keyPath)
        {
            object o = this;
            foreach (var part in keyPath.Split('.'))
            {
                if (o == null)
                    return null;
                if (o is NSObject)
                    o = ((NSObject)o).GetKey(part);
                else if (o is NSWrapped)
                    o = ((NSWrapped)o).Value;
                else
                {
                    var p = o.GetType().GetProperty(part);
                    o = p == null ? null : p.GetValue(o, null);
                }
            }
            return o;
        }

        /// <summary>Sets the value at a key path and tells the observers of the last object.</summary>
        internal void SetKeyPath(string keyPath, object value)
        {
            var dot = keyPath.LastIndexOf('.');
            var target = dot < 0 ? this : GetKeyPath(keyPath.Substring(0, dot)) as NSObject;
            if (target == null)
                return;
            var key = keyPath.Substring(dot + 1);
            target.SetKey(key, value);
            target.DidChangeValue(key);
        }

        internal virtual void SetKey(string key, object value)
        {
            var p = FindProperty(GetType(), key, true);
            if (p != null)
            {
                object v;
                try { v = ToType(value, p.PropertyType); }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) { return; }
                p.SetValue(this, v, null);
            }
            else
            {
                if (_Values == null)
                    _Values = new Dictionary<string, object>();
                _Values[key] = value;
            }
        }

        public virtual NSObject ValueForKey(NSString key) { return FromObject(GetKey(key.ToString())); }

        public virtual void SetValueForKey(NSObject value, NSString key)
        {
            SetKey(key.ToString(), value);
            DidChangeValue(key.ToString());
        }

        public virtual void WillChangeValue(string forKey) { }

        public virtual void DidChangeValue(string forKey)
        {
            List<Observation> list;
            if (_Observers == null || !_Observers.TryGetValue(forKey, out list))
                return;
            var value = GetKey(forKey);
            // Options are ignored in this stub and the change dictionary holds only "new", while
            // Cocoa always adds the change kind and sends old, initial and prior values when
            // asked.
            foreach (var o in list.ToArray())
            {
                if (o.Setter != null)
                    o.Setter(value);
                else
                    o.Observer.ObserveValue(new NSString(forKey), this, NSDictionary.FromObjectsAndKeys(new object[] { FromObject(value) ?? new NSNull() }, new object[] { "new" }), o.Context);
            }
        }

        internal void Observe(string key, NSObject observer, NSKeyValueObservingOptions options, IntPtr context, Action<object> setter)
        {
            if (_Observers == null)
                _Observers = new Dictionary<string, List<Observation>>();
            List<Observation> list;
            if (!_Observers.TryGetValue(key, out list))
                _Observers[key] = list = new List<Observation>();
            list.Add(new Observation { Observer = observer, Options = options, Context = context, Setter = setter });
        }

        public void AddObserver(NSObject observer, NSString keyPath, NSKeyValueObservingOptions options, IntPtr context)
        {
            // The key path is taken as one key in this stub, while Cocoa follows each step of the
            // path.
            Observe(keyPath.ToString(), observer, options, context, null);
        }

        public virtual void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context) { }

        internal Dictionary<string, KeyValuePair<NSObject, string>> Bindings = new Dictionary<string, KeyValuePair<NSObject, string>>();

        public virtual void Bind(string binding, NSObject observable, string keyPath, NSDictionary options)
        {
            Bindings[binding] = new KeyValuePair<NSObject, string>(observable, keyPath);
            var first = keyPath.Split('.')[0];
            Action<object> setter = v => BindingChanged(binding, observable, keyPath);
            observable.Observe(first, this, NSKeyValueObservingOptions.New, IntPtr.Zero, setter);
            BindingChanged(binding, observable, keyPath);
        }

        /// <summary>Pushes a bound value into this object (a binding named like a property sets that property).</summary>
        protected internal virtual void BindingChanged(string binding, NSObject observable, string keyPath)
        {
            var p = FindProperty(GetType(), binding, true);
            if (p != null && !keyPath.Contains("."))
                p.SetValue(this, ToType(observable.GetKeyPath(keyPath), p.PropertyType), null);
        }

        #endregion
    }

    /// <summary>A plain .NET object held where an NSObject is expected.</summary>
    public class NSWrapped : NSObject
    {
        public NSWrapped(object value) { Value = value; }
        public object Value { get; private set; }
        public override string ToString() { return Convert.ToString(Value); }
    }

    public class NSNull : NSObject
    {
    }

    public class Selector
    {
        public Selector(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class NSAutoreleasePool : NSObject
    {
    }

    public class NSString : NSObject, IComparable
    {
        readonly string _Value;

        public NSString(string value) { _Value = value ?? string.Empty; }

        public static readonly NSString Empty = new NSString(string.Empty);

        public int Length { get { return _Value.Length; } }

        public static implicit operator NSString(string value) { return value == null ? null : new NSString(value); }

        public static implicit operator string(NSString value) { return value == null ? null : value._Value; }

        public static NSString FromData(NSData data, NSStringEncoding encoding)
        {
            // The encoding argument is ignored in this stub, which always decodes UTF-8, unlike
            // Cocoa, which decodes with the encoding given.
            return new NSString(Encoding.UTF8.GetString(data.Bytes));
        }

        public override string ToString() { return _Value; }

        public override bool Equals(object obj) { return obj is NSString && ((NSString)obj)._Value == _Value; }

        public override int GetHashCode() { return _Value.GetHashCode(); }

        public int CompareTo(object obj) { return string.CompareOrdinal(_Value, Convert.ToString(obj)); }
    }

    public class NSNumber : NSObject
    {
        public NSNumber(object value) { Value = value; }
        public object Value { get; private set; }
        public bool BoolValue { get { return Convert.ToBoolean(Value); } }
        public double DoubleValue { get { return Convert.ToDouble(Value); } }
        public static explicit operator NSNumber(int value) { return new NSNumber(value); }
        public static explicit operator NSNumber(bool value) { return new NSNumber(value); }
        public static explicit operator NSNumber(double value) { return new NSNumber(value); }
        public override string ToString() { return Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture); }
        public override bool Equals(object obj) { return obj is NSNumber && Equals(((NSNumber)obj).Value, Value); }
        public override int GetHashCode() { return Value == null ? 0 : Value.GetHashCode(); }
    }

    public class NSData : NSObject
    {
        public NSData(byte[] bytes) { Bytes = bytes; }
        public byte[] Bytes { get; private set; }
        public uint Length { get { return (uint)Bytes.Length; } }
        public override string ToString() { return Encoding.UTF8.GetString(Bytes); }
    }

    public class NSError : NSObject
    {
        public NSError(string description) { LocalizedDescription = description; }
        public string LocalizedDescription { get; private set; }
        public override string Description { get { return LocalizedDescription; } }
    }

    public class NSNotification : NSObject
    {
        public NSNotification(string name, NSObject obj) { Name = name; Object = obj; }
        public string Name { get; private set; }
        public NSObject Object { get; private set; }
    }

    public class NSArray : NSObject, IEnumerable<NSObject>
    {
        protected readonly List<NSObject> _Items = new List<NSObject>();
        public NSArray() { }
        public NSArray(IEnumerable<NSObject> items) { _Items.AddRange(items); }
        public uint Count { get { return (uint)_Items.Count; } }
        public NSObject this[int index] { get { return _Items[index]; } }
        public static T[] ArrayFromHandle<T>(NSArray array) where T : NSObject { return array._Items.OfType<T>().ToArray(); }
        public IEnumerator<NSObject> GetEnumerator() { return _Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class NSDictionary : NSObject, IEnumerable<KeyValuePair<NSObject, NSObject>>
    {
        protected readonly Dictionary<NSObject, NSObject> _Items = new Dictionary<NSObject, NSObject>();

        public static NSDictionary FromObjectsAndKeys(object[] objects, object[] keys)
        {
            var d = new NSDictionary();
            for (int i = 0; i < keys.Length; i++)
                d._Items[FromObject(keys[i])] = FromObject(objects[i]);
            return d;
        }

        public static NSDictionary FromObjectAndKey(NSObject obj, NSObject key)
        {
            var d = new NSDictionary();
            d._Items[key] = obj;
            return d;
        }

        public uint Count { get { return (uint)_Items.Count; } }


        public NSObject this[NSObject key] { get { return ObjectForKey(key); } }

        public NSObject this[string key] { get { return ObjectForKey(new NSString(key)); } }

        public NSObject ObjectForKey(NSObject key)
        {
            NSObject v;
            return _Items.TryGetValue(key, out v) ? v : null;
        }


        public IEnumerator<KeyValuePair<NSObject, NSObject>> GetEnumerator() { return _Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class NSIndexSet : NSObject, IEnumerable<uint>
    {
        protected readonly SortedSet<uint> _Indexes = new SortedSet<uint>();

        public NSIndexSet() { }
        public NSIndexSet(uint index) { _Indexes.Add(index); }
        public NSIndexSet(int index) { _Indexes.Add((uint)index); }
        public NSIndexSet(IEnumerable<uint> indexes) { foreach (var i in indexes) _Indexes.Add(i); }

        public uint Count { get { return (uint)_Indexes.Count; } }
        public uint FirstIndex { get { return _Indexes.Count == 0 ? uint.MaxValue : _Indexes.Min; } }
        public uint LastIndex { get { return _Indexes.Count == 0 ? uint.MaxValue : _Indexes.Max; } }
        public bool Contains(uint index) { return _Indexes.Contains(index); }
        public bool Contains(int index) { return index >= 0 && _Indexes.Contains((uint)index); }

        public override bool Equals(object obj) { return obj is NSIndexSet && ((NSIndexSet)obj)._Indexes.SetEquals(_Indexes); }
        public override int GetHashCode() { return (int)Count; }

        public IEnumerator<uint> GetEnumerator() { return _Indexes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class NSSortDescriptor : NSObject
    {
        /// <summary>
        /// Key and ascending are dropped in this stub, while Cocoa keeps them on the descriptor.
        /// </summary>
        public NSSortDescriptor(string key, bool ascending) { }
    }

    public class NSUrl : NSObject
    {
        public NSUrl(string url) { AbsoluteString = url; }
        public static NSUrl FromFilename(string path) { return new NSUrl(new Uri(System.IO.Path.GetFullPath(path)).AbsoluteUri); }
        public string AbsoluteString { get; private set; }
        public string Path { get { Uri u; return Uri.TryCreate(AbsoluteString, UriKind.Absolute, out u) ? (u.IsFile ? u.LocalPath : u.AbsolutePath) : AbsoluteString; } }
        /// <summary>
        /// A bare path starting with "/" counts as a file URL in this stub, while Cocoa checks only
        /// for the file scheme.
        /// </summary>
        public bool IsFileUrl { get { return AbsoluteString.StartsWith("file:", StringComparison.OrdinalIgnoreCase) || AbsoluteString.StartsWith("/"); } }
        public override string ToString() { return AbsoluteString; }
    }

    public class NSBundle : NSObject
    {
        static NSBundle _MainBundle;

        public static NSBundle MainBundle { get { return _MainBundle ?? (_MainBundle = new NSBundle()); } }

        /// <summary>
        /// This gives the program's base directory, while Cocoa gives the bundle's Resources
        /// folder.
        /// </summary>
        public string ResourcePath { get { return AppDomain.CurrentDomain.BaseDirectory; } }
    }

    public class NSUserDefaults : NSObject
    {
        static NSUserDefaults _Standard;
        readonly Dictionary<string, string> _Values = new Dictionary<string, string>();
        readonly Dictionary<string, string> _Defaults = new Dictionary<string, string>();
        readonly string _Path;

        NSUserDefaults()
        {
            _Path = Environment.GetEnvironmentVariable("WELLEVIA_DEFAULTS");
            if (string.IsNullOrEmpty(_Path))
                _Path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".wellevia-defaults.xml");
            if (File.Exists(_Path))
                foreach (var e in XDocument.Load(_Path).Root.Elements("entry"))
                    _Values[(string)e.Attribute("key")] = e.Value;
        }

        public static NSUserDefaults StandardUserDefaults { get { return _Standard ?? (_Standard = new NSUserDefaults()); } }

        /// <summary>Raised when a value or a registered default changes: bindings to the defaults controller follow it.</summary>
        internal static event Action Changed = delegate { };

        public void RegisterDefaults(NSDictionary registrationDictionary)
        {
            foreach (var kv in registrationDictionary)
                _Defaults[kv.Key.ToString()] = kv.Value is NSNumber && ((NSNumber)kv.Value).Value is bool ? (((NSNumber)kv.Value).BoolValue ? "1" : "0") : kv.Value.ToString();
            Changed();
        }

        string Get(string key)
        {
            string v;
            return _Values.TryGetValue(key, out v) || _Defaults.TryGetValue(key, out v) ? v : null;
        }

        void Set(string key, string value)
        {
            lock (_Values)
            {
                if (value == null)
                    _Values.Remove(key);
                else
                    _Values[key] = value;
                Synchronize();
            }
            Changed();
        }

        static double Number(string v)
        {
            double d;
            return double.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        public string StringForKey(string key) { return Get(key); }
        public bool BoolForKey(string key) { var v = Get(key); return v == "1" || string.Equals(v, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(v, "yes", StringComparison.OrdinalIgnoreCase); }
        public int IntForKey(string key) { return (int)Number(Get(key)); }
        public float FloatForKey(string key) { return (float)Number(Get(key)); }
        public void SetString(string value, string key) { Set(key, value); }
        public void SetBool(bool value, string key) { Set(key, value ? "1" : "0"); }
        public void SetInt(int value, string key) { Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public void SetFloat(float value, string key) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }

        public bool Synchronize()
        {
            lock (_Values) // one write at a time, whichever thread sets a value
            {
                // written beside the file and moved over it, so that a write cut short leaves the old file whole
                var next = _Path + ".new";
                new XDocument(new XElement("defaults", _Values.Select(kv => new XElement("entry", new XAttribute("key", kv.Key), kv.Value)))).Save(next);
                if (File.Exists(_Path))
                    File.Replace(next, _Path, null);
                else
                    File.Move(next, _Path);
            }
            // This always gives true in this stub, since a failed save throws, while Cocoa returns
            // false when the save fails.
            return true;
        }
    }

    /// <summary>The user defaults seen through bindings ("values.Key").</summary>
    public class NSUserDefaultsController : NSObject
    {
        public NSUserDefaultsController() { NSUserDefaults.Changed += () => DidChangeValue("values"); }
        public NSUserDefaultsController(NSCoder coder) : this() { }

        /// <summary>Read by bindings through the key path "values.Key".</summary>
        public NSObject Values { get { return new DefaultsValues(); } }

        class DefaultsValues : NSObject
        {
            internal override object GetKey(string key)
            {
                var v = NSUserDefaults.StandardUserDefaults.StringForKey(key);
                return v == "1" || v == "0" ? (object)(v == "1") : v;
            }

            internal override void SetKey(string key, object value)
            {
                if (value is bool)
                    NSUserDefaults.StandardUserDefaults.SetBool((bool)value, key);
                else
                    NSUserDefaults.StandardUserDefaults.SetString(value == null ? null : value.ToString(), key);
            }
        }
    }

    public class NSFileHandle : NSObject
    {
        internal Stream Stream;

        public NSData ReadDataToEndOfFile()
        {
            var ms = new MemoryStream();
            if (Stream != null)
                Stream.CopyTo(ms);
            return new NSData(ms.ToArray());
        }
    }

    public class NSPipe : NSObject
    {
        readonly NSFileHandle _ReadHandle = new NSFileHandle();
        public NSFileHandle ReadHandle { get { return _ReadHandle; } }
    }

    public class NSTask : NSObject
    {
        Process _Process;

        public string LaunchPath { get; set; }
        public string[] Arguments { get; set; }
        public NSObject StandardOutput { get; set; }
        public NSObject StandardError { get; set; }
        public NSObject StandardInput { get; set; }

        /// <summary>The program to run: the launch path, else (a Mac path missing here) the program of that name on PATH.</summary>
        static string Resolve(string launchPath)
        {
            if (File.Exists(launchPath))
                return launchPath;
            var name = System.IO.Path.GetFileName(launchPath);
            foreach (var dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(System.IO.Path.PathSeparator))
                if (dir.Length > 0 && File.Exists(System.IO.Path.Combine(dir, name)))
                    return System.IO.Path.Combine(dir, name);
            return launchPath;
        }

        public void Launch()
        {
            var input = StandardInput is NSPipe ? ((NSPipe)StandardInput).ReadHandle.Stream : null;
            // The arguments are joined into one quoted command line in this stub, while NSTask
            // hands each argument to the program unchanged.
            var info = new ProcessStartInfo(Resolve(LaunchPath), string.Join(" ", (Arguments ?? new string[0]).Select(Quote)))
            {
                UseShellExecute = false,
                RedirectStandardOutput = StandardOutput is NSPipe,
                RedirectStandardError = StandardError is NSPipe,
                RedirectStandardInput = input != null,
                WorkingDirectory = Environment.CurrentDirectory
            };
            _Process = Process.Start(info);
            if (input != null)
            {
                var stdin = _Process.StandardInput.BaseStream;
                new System.Threading.Thread(() => { try { input.CopyTo(stdin); } catch (IOException) { } finally { stdin.Close(); } }) { IsBackground = true }.Start();
            }
            if (StandardOutput is NSPipe)
                ((NSPipe)StandardOutput).ReadHandle.Stream = _Process.StandardOutput.BaseStream;
            if (StandardError is NSPipe)
                ((NSPipe)StandardError).ReadHandle.Stream = _Process.StandardError.BaseStream;
        }

        static string Quote(string a)
        {
            return a.Length > 0 && a.IndexOfAny(new[] { ' ', '"', '\t' }) < 0 ? a : "\"" + a.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

    }

    public class NSTimer : NSObject
    {
        internal double Interval;
        internal bool Repeats;
        internal NSAction Action;
        internal DateTime Due;
        public bool IsValid { get; internal set; }

        public static NSTimer CreateRepeatingScheduledTimer(double seconds, NSAction action)
        {
            return Schedule(seconds, action, true);
        }

        public static NSTimer CreateRepeatingScheduledTimer(TimeSpan when, NSAction action)
        {
            return Schedule(when.TotalSeconds, action, true);
        }

        public static NSTimer CreateScheduledTimer(double seconds, NSAction action)
        {
            return Schedule(seconds, action, false);
        }

        public static NSTimer CreateScheduledTimer(TimeSpan when, NSAction action)
        {
            return Schedule(when.TotalSeconds, action, false);
        }

        static NSTimer Schedule(double seconds, NSAction action, bool repeats)
        {
            var t = new NSTimer { Interval = seconds, Repeats = repeats, Action = action, IsValid = true, Due = DateTime.UtcNow.AddSeconds(seconds) };
            MonoMac.AppKit.NSRunLoopQueue.AddTimer(t);
            return t;
        }

        public void Fire() { if (IsValid) Action(); }

        public void Invalidate() { IsValid = false; }
    }
}
