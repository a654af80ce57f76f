/*
 * Sorts scan codes by source: keyboard pages, digital or analog mouse, gamepad, or reserved.
 */
namespace XBEliteWPF.Enums
{
public enum KeyScanCodeCategory
{
  Empty,
  GuiReserved,
  KeyboardStandart,
  KeyboardConsumer,
  KeyboardSystem,
  MouseDigital,
  MouseAnalog,
  Gamepad,
}
}
