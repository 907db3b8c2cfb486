// Stand-in for DevExpress (not served here): DevExpress.Mvvm.BindableBase.
// Touches no WPF type, so the tests run it without a WPF runtime.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace DevExpress.Mvvm
{
    /// <summary>Property store keyed by property name, with change notification.</summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected T GetProperty<T>(Expression<Func<T>> expression)
        {
            return values.TryGetValue(NameOf(expression), out var value) ? (T)value : default;
        }

        protected bool SetProperty<T>(Expression<Func<T>> expression, T value)
        {
            return SetProperty(expression, value, null);
        }

        /// <summary>An equal value changes nothing: no notification, no callback.</summary>
        protected bool SetProperty<T>(Expression<Func<T>> expression, T value, Action changedCallback)
        {
            if (EqualityComparer<T>.Default.Equals(GetProperty(expression), value))
                return false;

            var name = NameOf(expression);
            values[name] = value;
            RaisePropertyChanged(name);
            changedCallback?.Invoke();
            return true;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static string NameOf<T>(Expression<Func<T>> expression)
        {
            return ((MemberExpression)expression.Body).Member.Name;
        }
    }
}
