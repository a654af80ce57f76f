// Stand-in for the maker's shared library (JalraLia.NET.Common): an ObservableCollection that can be
// sorted and that serializes its items.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace JalraLia.NET.Common.Utils.Clases
{
    [Serializable]
    public class SortableObservableCollection<T> : ObservableCollection<T>, ISerializable
    {
        public SortableObservableCollection()
        {
        }

        public SortableObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        protected SortableObservableCollection(SerializationInfo info, StreamingContext context)
        {
            foreach (T item in (T[])info.GetValue("Items", typeof(T[])))
            {
                Add(item);
            }
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Items", this.ToArray());
        }
    }
}
