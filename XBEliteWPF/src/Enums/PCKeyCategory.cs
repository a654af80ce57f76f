/*
 * Classes of mapped PC keys, including blacklisted, mouse, gamepad, touchpad and user commands.
 */
namespace XBEliteWPF.Enums
{
public enum PCKeyCategory
{
  Normal,
  Blacklist,
  MouseAnalog,
  MouseDigital,
  Gamepad,
  GamepadStick,
  RewasdUserCommand,
  CMDUserCommand,
  GamepadTouchpad,
}
}
