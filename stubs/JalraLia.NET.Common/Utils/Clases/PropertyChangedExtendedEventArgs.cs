// Stand-in for the maker's shared library (JalraLia.NET.Common): a property change that carries the
// old and new values.
using System;
using System.ComponentModel;

namespace JalraLia.NET.Common.Utils.Clases
{
    public delegate void PropertyChangedExtendedEventHandler(object sender, PropertyChangedExtendedEventArgs e);

    public class PropertyChangedExtendedEventArgs : PropertyChangedEventArgs
    {
        public Type PropertyType { get; }

        public object OldValue { get; }

        public object NewValue { get; }

        public PropertyChangedExtendedEventArgs(string propertyName, Type propertyType, object oldValue, object newValue) : base(propertyName)
        {
            PropertyType = propertyType;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
