/*
 * Four user-triggered commands, from wireless gamepad power-off to gyro tilt toggles.
 */
namespace XBEliteWPF.Enums
{
public enum RewasdUserServiceCommand
{
  TurnWirelessGamepadOff,
  TiltReset,
  GyroSwitch,
  GyroTiltToggleOnOff,
}
}
