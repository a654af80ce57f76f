using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace XBEliteWPF.Utils.XBUtil
{
    public static partial class XBUtils
    {
        /// <summary>
        /// The longest path Windows file calls take.
        /// </summary>
        public const int MAX_PATH = 260;

        /// <summary>
        /// The file name, trimmed at its end so that the folder, the name and the longest ending
        /// still make a path of at most MAX_PATH characters.
        /// </summary>
        public static string NormalizeToMaxPathTrimFilename(string directory, string fileName, string ending)
        {
            int maxFileNameLength = MAX_PATH - 1 - (directory.Length + 1) - ending.Length;
            if (fileName.Length > maxFileNameLength)
            {
                fileName = fileName.Substring(0, Math.Max(maxFileNameLength, 1));
            }
            return fileName;
        }

        /// <summary>
        /// Sorts the collection in place by the items' own order.
        /// </summary>
        public static void SortObservableCollection<T>(ObservableCollection<T> collection) where T : IComparable
        {
            T[] sorted = collection.OrderBy(x => x).ToArray();
            for (int i = 0; i < sorted.Length; i++)
            {
                int index = collection.IndexOf(sorted[i]);
                if (index != i)
                {
                    collection.Move(index, i);
                }
            }
        }
    }
}
