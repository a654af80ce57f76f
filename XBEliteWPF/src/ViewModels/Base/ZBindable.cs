/*
 * Tracks unsaved edits of a serializable view model: a SetProperty call that really changes a
 * value sets IsChanged, and ApplyChanges clears it again.
 */
using System;
using System.Runtime.CompilerServices;
using JalraLia.NET.Common.ViewModel.BindableBase;

namespace XBEliteWPF.ViewModels.Base
{
    /// <summary>
    /// Serializable view-model base: SetProperty marks the object changed, ApplyChanges accepts the
    /// changes.
    /// </summary>
    [Serializable]
    public abstract class ZBindable : ZBindableBase
    {
        /// <summary>
        /// The flag is not serialized, so a deserialized copy starts as unchanged.
        /// </summary>
        [NonSerialized]
        private bool _isChanged;

        public virtual bool IsChanged
        {
            get { return _isChanged; }
            // The base SetProperty is called here, not this class's override, because the override
            // would set the flag back to true, and ApplyChanges could never clear it.
            set { base.SetProperty(ref _isChanged, value); }
        }

        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (!base.SetProperty(ref storage, value, propertyName))
            {
                return false;
            }
            IsChanged = true;
            return true;
        }

        public void ApplyChanges()
        {
            IsChanged = false;
        }
    }
}
