/*
 * Gives ObservableCollection<GamepadButton> a named non-generic type, with an empty constructor
 * and one that copies an initial sequence.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using XBEliteWPF.Enums;

namespace XBEliteWPF.Utils.GenericInheritance
{
    public class GamepadButtonsObservableCollection : ObservableCollection<GamepadButton>
    {
        public GamepadButtonsObservableCollection() : base() { }
        public GamepadButtonsObservableCollection(IEnumerable<GamepadButton> addRange) : base(addRange) { }
    }
}
