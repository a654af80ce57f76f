using System;
using System.Collections.Generic;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings;

namespace XBEliteWPF.Utils.XBUtil
{
    public static partial class XBUtils
    {
        /// <summary>
        /// The hotkey that the settings keep for a slot (Config\Slot1Hotkey ... Slot4Hotkey): the
        /// names of its gamepad buttons, separated by ';'. No buttons when nothing is kept.
        /// </summary>
        public static List<AssociatedControllerButton> GetSlotHotkeyCollectionFromRegistry(Slot slot)
        {
            List<AssociatedControllerButton> buttons = new List<AssociatedControllerButton>();
            string value = RegistryHelper.GetString("Config", slot + "Hotkey", "", false);
            foreach (string name in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (Enum.TryParse(name.Trim(), out GamepadButton gamepadButton))
                {
                    buttons.Add(new AssociatedControllerButton { GamepadButton = gamepadButton });
                }
            }
            return buttons;
        }
    }
}
