/*
 * Passes activation data to native code in declared field order, with serial and email held as
 * fixed inline UTF-16 buffers.
 */
using System.Runtime.InteropServices;
using XBEliteWPF.License.Licensing.Enums;

namespace XBEliteWPF.License.Licensing.ComStructures
{
[StructLayout (LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct ActivationLicenseInfo
{
  public LicenseType licenseType;
  /// <summary>
  /// SizeConst counts characters including the terminator, so at most 32 characters fit.
  /// </summary>
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 33)]
  public string serial;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 256)]
  public string email;
}
}
