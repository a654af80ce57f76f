namespace XBEliteWPF.Enums
{
/// <summary>
/// Down and Up are halves of a press; SingleDown is separate.
/// </summary>
public enum MacroKeyType
{
  Down,
  Up,
  SingleDown,
  InvalidType,
  /// <summary>
  /// An older name of Down.
  /// </summary>
  AllDown = Down,
}
}
