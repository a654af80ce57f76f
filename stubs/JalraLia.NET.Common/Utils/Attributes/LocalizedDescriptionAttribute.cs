// Stand-in for the maker's shared library (JalraLia.NET.Common): marks an enum member with the id of
// its localized text.
using System;

namespace JalraLia.NET.Common.Utils.Attributes
{
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDescriptionAttribute : Attribute
    {
        public int StringId { get; }

        public LocalizedDescriptionAttribute(int stringId)
        {
            StringId = stringId;
        }

        /// <summary>
        /// Takes a member of the program's own string-id enum.
        /// </summary>
        public LocalizedDescriptionAttribute(object stringId)
        {
            StringId = Convert.ToInt32(stringId);
        }
    }
}
