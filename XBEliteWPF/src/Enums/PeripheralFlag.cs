/*
 * Single-bit peripheral kinds; each PeripheralType value is a sum of these bits.
 */
namespace XBEliteWPF.Enums
{
public enum PeripheralFlag
{
  Invalid = 0,
  Keyboard = 1,
  Mouse = 2,
  Consumer = 4,
  System = 8,
}
}
