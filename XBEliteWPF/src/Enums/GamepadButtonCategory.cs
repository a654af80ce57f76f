/*
 * Groups gamepad inputs by source: plain buttons, D-pad and paddles, then direction, zone or click
 * for each stick and trigger, and direction or zone for gyro tilt.
 */
namespace XBEliteWPF.Enums
{
public enum GamepadButtonCategory
{
  None,
  Button,
  Dpad,
  LeftStickDirection,
  LeftStickZone,
  LeftStickClick,
  RightStickDirection,
  RightStickZone,
  RightStickClick,
  LeftTriggerDirection,
  LeftTriggerZone,
  LeftTriggerClick,
  RightTriggerDirection,
  RightTriggerZone,
  RightTriggerClick,
  Paddles,
  GyroTiltDirection,
  GyroTiltDirectionZone,
}
}
