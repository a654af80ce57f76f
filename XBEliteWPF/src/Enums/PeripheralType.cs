/*
 * Names every combination of the bits 1, 2, 4 and 8 from 0 to 15, each being the sum of its parts:
 * MouseConsumerSystem is 2+4+8 = 14. The Invalid names are the ones with neither the Keyboard nor
 * the Mouse bit set.
 */
namespace XBEliteWPF.Enums
{
public enum PeripheralType
{
  Invalid = 0,
  Keyboard = 1,
  Mouse = 2,
  KeyboardMouse = 3,
  KeyboardConsumer = 5,
  InvalidConsumer = 4,
  MouseConsumer = 6,
  KeyboardMouseConsumer = 7,
  InvalidSystem = 8,
  KeyboardSystem = 9,
  MouseSystem = 10, // 0x0000000A
  KeyboardMouseSystem = 11, // 0x0000000B
  InvalidConsumerSystem = 12, // 0x0000000C
  KeyboardConsumerSystem = 13, // 0x0000000D
  MouseConsumerSystem = 14, // 0x0000000E
  KeyboardMouseConsumerSystem = 15, // 0x0000000F
}
}
