// Stand-in for the maker's shared library (JalraLia.NET.Common): extension methods on sequences.
using System;
using System.Collections.Generic;

namespace JalraLia.NET.Common.Utils.ExtensionMethods
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }
    }
}
