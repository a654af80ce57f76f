using System.ComponentModel;

namespace XBEliteWPF.Enums
{
/// <summary>
/// Low, Med and High map to 0, 1 and 2.
/// </summary>
public enum Zone
{
  [Description ("Low")] Low,
  [Description ("Med")] Med,
  [Description ("High")] High,
}
}
