/*
 * Gathers statistics about the macros of bindings and lists the controller types at a profile's
 * positions. PopulateMacroInfo adds to a MacroInfo passed by reference, so calling it for several
 * bindings in turn builds up maxima and counts across all of them. GetControllerTypes fills a
 * fixed array of 15 positions from the device groups, in the order they are given.
 */
using System.Linq;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using static XBEliteWPF.Services.GamepadService;

namespace XBEliteWPF.Utils.XBUtil
{
    public static partial class XBUtils
    {
        /// <summary>
        /// Adds what the binding's macros are like to the applied config's macro info: the longest
        /// macro of each kind (by macro sequence type, turbo, toggle) and of each activator type,
        /// and the number of long-press macros.
        /// </summary>
        public static void PopulateMacroInfo(ref MacroInfo macroInfo, XBBinding binding)
        {
            // Activators with no macro items are skipped and change nothing, not even
            // IsMacroPresent.
            foreach (ActivatorXBBinding activator in binding.ActivatorXBBindingDictionary.Values.Where(x => x.MacroSequence.Count > 0))
            {
                // A macro's length is its number of items, not its running time.
                int length = activator.MacroSequence.Count;
                macroInfo.IsMacroPresent = true;

                string name = activator.MacroSequence.MacroSequenceType.ToString();
                // Entries are keyed by the name of the sequence type, and an entry is created the
                // first time its type is seen, so each type has at most one entry however many
                // bindings are added.
                MacroInfo.MacroTypeInfo typeInfo = macroInfo.MacroTypes.FirstOrDefault(x => x.Name == name);
                if (typeInfo == null)
                {
                    typeInfo = new MacroInfo.MacroTypeInfo(name);
                    macroInfo.MacroTypes.Add(typeInfo);
                }
                // Toggle and turbo are not exclusive: a macro that is both updates both maxima,
                // and it also updates one of the three maxima below.
                if (activator.IsToggle)
                {
                    typeInfo.MaxToggleLength = System.Math.Max(typeInfo.MaxToggleLength, length);
                }
                if (activator.IsTurbo)
                {
                    typeInfo.MaxTurboLength = System.Math.Max(typeInfo.MaxTurboLength, length);
                }
                // Exactly one of hold-until-release, repeat and one-time is updated, and hold
                // takes precedence; for example, RepeatCount 3 without hold counts as repeat,
                // while RepeatCount 1 or 0 counts as one-time.
                if (activator.MacroSequence.IsHoldUntilRelease)
                {
                    typeInfo.MaxHoldUntilReleaseLength = System.Math.Max(typeInfo.MaxHoldUntilReleaseLength, length);
                }
                else if (activator.MacroSequence.RepeatCount > 1)
                {
                    typeInfo.MaxRepeatLength = System.Math.Max(typeInfo.MaxRepeatLength, length);
                }
                else
                {
                    typeInfo.MaxOnetimeLength = System.Math.Max(typeInfo.MaxOnetimeLength, length);
                }

                // Activator types not listed here update no activator maximum.
                switch (activator.ActivatorType)
                {
                    case ActivatorType.Long:
                        macroInfo.LongActivatorMaxLength = System.Math.Max(macroInfo.LongActivatorMaxLength, length);
                        // LongMacroAmount counts every long-press macro, while the other activator
                        // fields keep only maxima.
                        macroInfo.LongMacroAmount++;
                        break;
                    case ActivatorType.Double:
                        macroInfo.DoubleActivatorMaxLength = System.Math.Max(macroInfo.DoubleActivatorMaxLength, length);
                        break;
                    case ActivatorType.Triple:
                        macroInfo.TripleActivatorMaxLength = System.Math.Max(macroInfo.TripleActivatorMaxLength, length);
                        break;
                    case ActivatorType.Start:
                        macroInfo.StartActivatorMaxLength = System.Math.Max(macroInfo.StartActivatorMaxLength, length);
                        break;
                    case ActivatorType.Release:
                        macroInfo.ReleaseActivatorMaxLength = System.Math.Max(macroInfo.ReleaseActivatorMaxLength, length);
                        break;
                }
            }
        }

        /// <summary>
        /// The types of the controllers at the profile's 15 positions, in the order the compiler
        /// gives them positions: each device group's known controllers after the other's, the
        /// rest Unknown.
        /// </summary>
        public static ControllerTypeEnum[] GetControllerTypes(this ControllerProfileInfoCollection[] controllerInfos)
        {
            ControllerTypeEnum[] types = new ControllerTypeEnum[15];
            int position = 0;
            foreach (ControllerProfileInfoCollection collection in controllerInfos)
            {
                // Null entries and Unknown controllers take no position, so known controllers are
                // packed to the front; for example, [Xbox360, Unknown, SonyDualshock4USB] followed
                // by [Xbox360] fills positions 0 to 2 with Xbox360, SonyDualshock4USB and Xbox360.
                foreach (ControllerProfileInfo info in collection.ControllerProfileInfos.Where(x => x != null && x.ControllerType != ControllerTypeEnum.Unknown))
                {
                    // Controllers past the fifteenth are dropped instead of overflowing the array.
                    if (position < types.Length)
                    {
                        types[position++] = info.ControllerType;
                    }
                }
            }
            // Positions that were not filled keep the array's default value.
            return types;
        }
    }
}
