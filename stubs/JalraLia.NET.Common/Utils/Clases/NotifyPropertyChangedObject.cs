// Stand-in for the maker's shared library (JalraLia.NET.Common): a base class that raises PropertyChanged.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalraLia.NET.Common.Utils.Clases
{
    [Serializable]
    public abstract class NotifyPropertyChangedObject : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
