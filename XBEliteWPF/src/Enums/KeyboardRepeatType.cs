/*
 * Lists the key-repeat choices, each with a plain label and a localized text id.
 */
using System.ComponentModel;
using JalraLia.NET.Common.Utils.Attributes;

namespace XBEliteWPF.Enums
{
public enum KeyboardRepeatType
{
  /// <summary>
  /// Values run Fast 0, Native 1, Slow 2, Disabled 3, so None is also 3 and compares equal to
  /// Disabled.
  /// </summary>
  [Description ("Fast")] [LocalizedDescription (11648)] Fast,
  [LocalizedDescription (11649)] [Description ("Keyboard native")] Native,
  [LocalizedDescription (11650)] [Description ("Slow")] Slow,
  [LocalizedDescription (11651)] [Description ("Do not repeat")] Disabled,
  /// <summary>
  /// An older name of Disabled.
  /// </summary>
  None = Disabled,
}
}
