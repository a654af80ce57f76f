/*
 * One controller state snapshot: a 64-bit buttons value, two unsigned trigger values and four
 * signed stick axes.
 */
namespace XBEliteWPF.Infrastructure.XBEliteService
{
public struct REWASD_GET_CONTROLLER_STATE
{
  public ulong Buttons;
  public ushort LeftTrigger;
  public ushort RightTrigger;
  public short LeftThumbstickX;
  public short LeftThumbstickY;
  public short RightThumbstickX;
  public short RightThumbstickY;
}
}
