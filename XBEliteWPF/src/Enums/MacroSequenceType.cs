using System.ComponentModel;

namespace XBEliteWPF.Enums
{
/// <summary>
/// Onetime is 1, HoldUntilRelease the default 0.
/// </summary>
public enum MacroSequenceType
{
  [Description ("Hold until release")] HoldUntilRelease,
  [Description ("Execute at once")] Onetime,
  /// <summary>
  /// Older names of the one-time mode, kept for the code that still uses them.
  /// </summary>
  Sequence = Onetime,
  Repeat = Onetime,
}
}
