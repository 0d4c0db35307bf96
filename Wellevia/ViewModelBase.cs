using System;
using System.ComponentModel;
using System.Linq.Expressions;
using MonoMac.Foundation;

namespace Wellevia
{
    public abstract class ViewModelBase : NSObject, INotifyPropertyChanged
    {
        public ViewModelBase() : base()
        {
        }

        public ViewModelBase(IntPtr handle) : base(handle)
        {
        }

        // Backing fields
        private bool _IsEnabled = true;
        private bool _IsSelected;
        private bool _IsDisposed;

        // Properties
        [Export("IsEnabled")]
        public virtual bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                // Setting the current value returns early, so no notification fires for a no-op.
                if (value == _IsEnabled)
                    return;

                _IsEnabled = value;

                OnPropertyChanged(() => IsEnabled);
            }
        }
        [Export("IsSelected")]
        public virtual bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                if (value == _IsSelected)
                    return;

                _IsSelected = value;

                OnPropertyChanged(() => IsSelected);
            }
        }

        // Events
        public event PropertyChangedEventHandler PropertyChanged;

        // Methods
        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            // Only a plain member access such as () => IsEnabled yields a MemberExpression. Method
            // calls or conversions are rejected.
            var member = property.Body as MemberExpression;

            if (member == null)
                Throw.ArgumentException<Expression<Func<T>>>("The expression must name a property.", () => property);

            // Key-value observers (bindings) know the property by its exported name
            var export = (ExportAttribute)Attribute.GetCustomAttribute(member.Member, typeof(ExportAttribute));
            string key = export != null && !string.IsNullOrEmpty(export.Selector) ? export.Selector : member.Member.Name;

            // With [Export("isEnabled")] on IsEnabled, observers of "isEnabled" get their own pair
            // here, then "IsEnabled" is notified below. Equal names notify once.
            if (key != member.Member.Name)
            {
                WillChangeValue(key);
                DidChangeValue(key);
            }

            OnPropertyChanged(member.Member.Name);
        }
        protected void OnPropertyChanged(string propertyName)
        {
            // Tell key-value observers (bindings) and .NET listeners
            WillChangeValue(propertyName);
            DidChangeValue(propertyName);

            // The local copy keeps an unsubscribe between the null check and the call from leaving
            // a null handler.
            var handler = PropertyChanged;

            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        protected virtual void OnDispose()
        {
            // Drops all subscribers so the view-model no longer calls them after disposal.
            PropertyChanged = null;
        }
        protected override void Dispose(bool disposing)
        {
            // OnDispose runs at most once and only on explicit disposal. The base is always
            // called.
            if (disposing && !_IsDisposed)
            {
                _IsDisposed = true;
                OnDispose();
            }

            base.Dispose(disposing);
        }
    }
}
