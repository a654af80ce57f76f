/*
 * Keeps at most one shift modifier in edit mode: setting CurrentEditItem clears the flag on the
 * previous item and sets it on the new one.
 */
using System;
using JalraLia.NET.Common.Utils.Clases;
using XBEliteWPF.Enums;

namespace XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators
{
    /// <summary>
    /// The shift modifiers of a config by number. CurrentEditItem is the one being edited, if any.
    /// </summary>
    [Serializable]
    public class ShiftModificatorDictionary : ObservableDictionary<ShiftModificatorNum, ShiftModificator>
    {
        private ShiftModificator _currentEditItem;

        public ShiftModificator CurrentEditItem
        {
            get { return _currentEditItem; }
            set
            {
                // The same instance again changes nothing, so its edit flag is not cleared and set
                // again.
                if (ReferenceEquals(_currentEditItem, value))
                {
                    return;
                }
                // A null old or new item is skipped, so assigning null just ends the editing of
                // the current one.
                if (_currentEditItem != null)
                {
                    _currentEditItem.IsEditMode = false;
                }
                _currentEditItem = value;
                if (_currentEditItem != null)
                {
                    _currentEditItem.IsEditMode = true;
                }
            }
        }
    }
}
