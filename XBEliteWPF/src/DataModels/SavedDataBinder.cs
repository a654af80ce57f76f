using JalraLia.NET.Common.Utils.Clases;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace XBEliteWPF.DataModels
{
    /// <summary>
    /// The saved data files are open to every local user, so their loads build only the types
    /// that the saved data holds: this program's and its shared library's own, enums, primitives
    /// and strings, the framework's lists, dictionaries and observable collections of them, and
    /// their default comparers. A file naming any other type fails to load.
    /// </summary>
    public class SavedDataBinder : SerializationBinder
    {
        private static readonly Type[] SavedCollections = { typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>), typeof(ObservableCollection<>) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type == null || !IsSavedDataType(type))
            {
                throw new SerializationException("Saved data may not hold " + typeName);
            }
            return type;
        }

        private static bool IsSavedDataType(Type type)
        {
            if (type.IsArray)
            {
                return IsSavedDataType(type.GetElementType());
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)
                || type.Assembly == typeof(SavedDataBinder).Assembly || type.Assembly == typeof(SortableObservableCollection<>).Assembly)
            {
                return type.GetGenericArguments().All(IsSavedDataType);
            }
            if (!type.IsGenericType || !type.GetGenericArguments().All(IsSavedDataType))
            {
                return false;
            }
            Type definition = type.GetGenericTypeDefinition();
            return SavedCollections.Contains(definition) || SavedCollections.Contains(definition.DeclaringType)
                || type.GetGenericArguments().Length == 1 && type == typeof(EqualityComparer<>).MakeGenericType(type.GetGenericArguments()).GetProperty("Default").GetValue(null).GetType();
        }
    }
}
