// Stand-in for the maker's shared library (JalraLia.NET.Common): reads the attributes of enum members
// and properties.
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Attributes;

namespace JalraLia.NET.Common.Utils.ExtensionMethods
{
    public static class AttributeExtensions
    {
        private static T GetAttribute<T>(Enum value) where T : Attribute
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<T>();
        }

        /// <summary>
        /// The [Value] text of the member, or null.
        /// </summary>
        public static string TryGetValue(this Enum value)
        {
            return GetAttribute<ValueAttribute>(value)?.Value;
        }

        /// <summary>
        /// The localized text of the member, else its [Description], else its name.
        /// </summary>
        public static string TryGetDescription(this Enum value)
        {
            LocalizedDescriptionAttribute localized = GetAttribute<LocalizedDescriptionAttribute>(value);
            if (localized != null)
            {
                return DTLocalization.GetString(localized.StringId);
            }
            return GetAttribute<DescriptionAttribute>(value)?.Description ?? value.ToString();
        }

        public static bool HasAttributeDefined(this PropertyInfo property, string name, Type attributeType)
        {
            return property.Name == name && property.GetCustomAttributes(attributeType, true).Any();
        }
    }
}
