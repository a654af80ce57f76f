/*
 * Four input sources, left, right, mouse and gyro, labelled by name.
 */
using System.ComponentModel;

namespace XBEliteWPF.Enums
{
public enum Stick
{
  [Description ("Left")] Left,
  [Description ("Right")] Right,
  [Description ("Mouse")] Mouse,
  [Description ("Gyro")] Gyro,
}
}
