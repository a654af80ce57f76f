/*
 * Two virtual gamepad types to emulate, numbered 0 and 1, each with a label and a localized text
 * id.
 */
using System.ComponentModel;
using JalraLia.NET.Common.Utils.Attributes;

namespace XBEliteWPF.Enums
{
public enum VirtualGamepadType
{
  [Description ("Virtual Xbox 360")] [LocalizedDescription (11278)] Xbox360,
  [Description ("Virtual DualShock 4")] [LocalizedDescription (11279)] SonyDualshock4,
}
}
