/*
 * Gives profile data classes reflection-based custom serialization. The deserializing constructor
 * copies each stored entry into the public property of the same name and then calls ApplyChanges.
 * GetObjectData writes each writable public property of the runtime type unless
 * HasAttributeDefined reports NonSerializedAttribute. Extension methods keep extra typed values as
 * strings in AdditionalParameters and convert them back with TypeDescriptor.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using XBEliteWPF.ViewModels.Base;
using System.Reflection;
using System.Collections.Generic;
using JalraLia.NET.Common.Utils.ExtensionMethods;

namespace XBEliteWPF.DataModels.GamepadActiveProfiles
{
    [Serializable]
    public class BaseSerializable : ZBindable, ISerializable
    {
        public Dictionary<string, string> AdditionalParameters { get; set; } = new Dictionary<string, string>();

        public BaseSerializable() { }

        /// <summary>
        /// Entries with no matching public property are skipped, so unknown names load without
        /// error; ApplyChanges runs only after every property has been set.
        /// </summary>
        protected BaseSerializable(SerializationInfo info, StreamingContext context) : this()
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                SerializationEntry entry = enumerator.Current;

                var prop = GetType().GetProperty(entry.Name);
                if (prop == null) { continue; }

                prop.SetValue(this, info.GetValue(prop.Name, prop.PropertyType));
            }
            ApplyChanges();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // info.ObjectType is the runtime type, so derived-class properties are included;
            // read-only properties are left out because the constructor could not set them back.
            foreach (var pInfo in info.ObjectType.GetProperties())
            {
                if (pInfo.HasAttributeDefined(pInfo.Name, typeof(NonSerializedAttribute)) == false && pInfo.CanWrite) { info.AddValue(pInfo.Name, pInfo.GetValue(this)); }
            }
        }
    }

    public static class BaseSerializableExitensions
    {
        public static T GetAdditionalParametersMember<T>(this BaseSerializable zis, string propertyName)
        {
            // A missing key yields default(T), e.g. 0 for int.
            if (!zis.AdditionalParameters.ContainsKey(propertyName))
            {
                return default(T);
            }
            try
            {
                var tc = TypeDescriptor.GetConverter(typeof(T));
                if (tc != null) return (T)tc.ConvertFromString(zis.AdditionalParameters[propertyName]);
                return default(T);
            }
            catch (NotSupportedException)
            {
                return default(T);
            }
        }

        public static void SetAdditionalParametersMember<T>(this BaseSerializable zis, string propertyName, T value)
        {
            // Overwrites any existing entry; reading it back needs ToString output that T's
            // converter can parse.
            zis.AdditionalParameters[propertyName] = value.ToString();
        }
    }
}
