/*
 * Names five modes numbered 0 to 4; ModeMax equals Mode4, and TotalModes is the count, 5.
 */
namespace XBEliteWPF.Enums
{
public enum ModeType
{
  Mode0,
  Mode1,
  Mode2,
  Mode3,
  Mode4,
  ModeMax = Mode4, // 0x00000004
  TotalModes = 5,
}
}
