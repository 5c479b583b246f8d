using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using DORNEVAN.Common;

namespace DORNEVAN.Reactive.Ui.ComponentModel
{
    /// <summary>
    /// Base for objects that raise PropertyChanged for their plain properties. T is the deriving
    /// type.
    /// </summary>
    public abstract class ObservableObject<T> : INotifyPropertyChanged
        where T : ObservableObject<T>
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Stores value and raises PropertyChanged for the property the expression names, unless
        /// the field already holds an equal value.
        /// </summary>
        protected void SetPropertyAndNotify<TProperty>(Expression<Func<TProperty>> property, ref TProperty field, TProperty value)
        {
            if (EqualityComparer<TProperty>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            PropertyChanged?.Invoke(this, PropertyChangedEventArgsCache.Instance.Get(property.Body.ExtractMemberExpression().Member.Name));
        }
    }
}
