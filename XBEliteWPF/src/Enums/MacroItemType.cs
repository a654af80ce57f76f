/*
 * Kinds of macro step, from key and gamepad input to pauses, rumble and breaks.
 */
namespace XBEliteWPF.Enums
{
public enum MacroItemType
{
  Key,
  Gamepad,
  GamepadStickAxis,
  GamepadTouchSwipe,
  GamepadTouchZoom,
  Pause,
  Rumble,
  Break,
  InvalidType,
}
}
