// Stand-in for the maker's shared library (JalraLia.NET.Common): an ObservableCollection that can be
// sorted and that serializes its items. The items are added back once the whole graph is read,
// when they are complete.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace JalraLia.NET.Common.Utils.Clases
{
    [Serializable]
    public class SortableObservableCollection<T> : ObservableCollection<T>, ISerializable, IDeserializationCallback
    {
        [NonSerialized]
        private T[] _deserializedItems;

        public SortableObservableCollection()
        {
        }

        public SortableObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        protected SortableObservableCollection(SerializationInfo info, StreamingContext context)
        {
            _deserializedItems = (T[])info.GetValue("Items", typeof(T[]));
        }

        public virtual void OnDeserialization(object sender)
        {
            if (_deserializedItems == null)
            {
                return;
            }
            foreach (T item in _deserializedItems)
            {
                Add(item);
            }
            _deserializedItems = null;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Items", this.ToArray());
        }
    }
}
