using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Cirrious.MvvmCross.ViewModels;

namespace Mellatra.Core.ViewModels
{
    public static class NotifyPropertyChangedExtensions
    {
        /// <summary>
        /// Sets the backing field and raises PropertyChanged for the property, only when the value differs.
        /// </summary>
        public static void RaiseAndSetIfChanged<T>(this MvxNotifyPropertyChanged source, ref T field, T value, Expression<Func<T>> property)
        {
            // Uses the default equality for T, so null equals null. Reference types without an
            // Equals override count as equal only when they are the same instance.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            field = value;
            source.RaisePropertyChanged(property);
        }
    }
}
