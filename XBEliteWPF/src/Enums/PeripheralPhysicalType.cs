/*
 * Physical device kind, where Unknown is zero and so is the default value.
 */
namespace XBEliteWPF.Enums
{
public enum PeripheralPhysicalType
{
  Unknown,
  Keyboard,
  Mouse,
}
}
