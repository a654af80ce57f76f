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
}
}
