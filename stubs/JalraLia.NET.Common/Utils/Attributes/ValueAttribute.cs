// Stand-in for the maker's shared library (JalraLia.NET.Common): attaches a text value to an enum member.
using System;

namespace JalraLia.NET.Common.Utils.Attributes
{
    [AttributeUsage(AttributeTargets.All)]
    public class ValueAttribute : Attribute
    {
        public string Value { get; }

        public ValueAttribute(string value)
        {
            Value = value;
        }
    }
}
