using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using XBEliteWPF.Enums;

namespace XBEliteWPF.Infrastructure.KeyBindings.MacroBinding
{
    /// <summary>
    /// The macro of one activator of one button: its items in play order and how it plays.
    /// </summary>
    [Serializable]
    public class MacroSequence : ObservableCollection<BaseMacro>
    {
        public GamepadButton GamepadButton { get; set; }

        public MacroSequenceType MacroSequenceType { get; set; }

        public ActivatorType ActivatorType { get; set; }

        public int RepeatCount { get; set; } = 1;

        /// <summary>
        /// Milliseconds between two plays of a repeated macro.
        /// </summary>
        public int RepeatInterval { get; set; }

        /// <summary>
        /// Milliseconds between two keys of the macro.
        /// </summary>
        public int KeyDelay { get; set; } = 10;

        public int TurboDelay { get; set; }

        /// <summary>
        /// While true, changes to the items raise no CollectionChanged.
        /// </summary>
        public bool SupressOnCollectionChanged { get; set; }

        public MacroSequence(GamepadButton gamepadButton, MacroSequenceType macroSequenceType, ActivatorType activatorType)
        {
            GamepadButton = gamepadButton;
            MacroSequenceType = macroSequenceType;
            ActivatorType = activatorType;
        }

        public bool IsSingleActivator
        {
            get { return ActivatorType == ActivatorType.Single; }
        }

        public bool IsOnetime
        {
            get { return MacroSequenceType == MacroSequenceType.Onetime; }
        }

        public bool IsHoldUntilRelease
        {
            get { return MacroSequenceType == MacroSequenceType.HoldUntilRelease; }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (SupressOnCollectionChanged)
            {
                return;
            }
            base.OnCollectionChanged(e);
        }

        /// <summary>
        /// A key, mouse button or gamepad button of a press item, as one comparable value; null for
        /// other items.
        /// </summary>
        private static object GetPressedKey(BaseMacro macro, out MacroKeyType macroKeyType)
        {
            if (macro is MacroKeyBinding keyBinding)
            {
                macroKeyType = keyBinding.MacroKeyType;
                return keyBinding.KeyScanCode;
            }
            if (macro is MacroGamepadBinding gamepadBinding)
            {
                macroKeyType = gamepadBinding.MacroKeyType;
                return gamepadBinding.GamepadButtonDescription?.Button;
            }
            macroKeyType = MacroKeyType.InvalidType;
            return null;
        }

        /// <summary>
        /// Makes every press item paired: an up with no key down before it is dropped, and each key
        /// still down at the end gets its up appended, the last pressed released first.
        /// </summary>
        public void FixMacroSequenceKeys()
        {
            List<BaseMacro> pressed = new List<BaseMacro>();
            foreach (BaseMacro macro in this.ToList())
            {
                object key = GetPressedKey(macro, out MacroKeyType macroKeyType);
                if (key == null)
                {
                    continue;
                }
                if (macroKeyType == MacroKeyType.Down)
                {
                    pressed.Add(macro);
                }
                else if (macroKeyType == MacroKeyType.Up)
                {
                    BaseMacro down = pressed.LastOrDefault(x => Equals(GetPressedKey(x, out _), key));
                    if (down == null)
                    {
                        Remove(macro);
                    }
                    else
                    {
                        pressed.Remove(down);
                    }
                }
            }
            for (int i = pressed.Count - 1; i >= 0; i--)
            {
                if (pressed[i] is MacroKeyBinding keyBinding)
                {
                    Add(new MacroKeyBinding(this, keyBinding.KeyScanCode, MacroKeyType.Up));
                }
                else if (pressed[i] is MacroGamepadBinding gamepadBinding)
                {
                    Add(new MacroGamepadBinding(this, gamepadBinding.GamepadButtonDescription, MacroKeyType.Up, gamepadBinding.GamepadIndex));
                }
            }
        }

        /// <summary>
        /// A macro is valid when it does something (an item other than pauses and breaks) and each
        /// key it presses down it releases later, and releases none it did not press. An empty
        /// macro is valid only when allowed.
        /// </summary>
        public bool IsMacroSequenceValid(bool allowEmpty)
        {
            if (Count == 0)
            {
                return allowEmpty;
            }
            if (this.All(x => x.IsPause || x.IsBreak))
            {
                return false;
            }
            List<object> pressed = new List<object>();
            foreach (BaseMacro macro in this)
            {
                object key = GetPressedKey(macro, out MacroKeyType macroKeyType);
                if (key == null || macroKeyType == MacroKeyType.SingleDown)
                {
                    continue;
                }
                if (macroKeyType == MacroKeyType.Down)
                {
                    pressed.Add(key);
                }
                else if (macroKeyType == MacroKeyType.Up && !pressed.Remove(key))
                {
                    return false;
                }
                else if (macroKeyType == MacroKeyType.InvalidType)
                {
                    return false;
                }
            }
            return pressed.Count == 0;
        }
    }
}
