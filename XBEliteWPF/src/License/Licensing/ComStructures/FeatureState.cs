/*
 * One feature's license state in a fixed native layout; its 64-character id buffer keeps the
 * struct size constant, so arrays of it marshal inline.
 */
using System.Runtime.InteropServices;
using XBEliteWPF.License.Licensing.Enums;

namespace XBEliteWPF.License.Licensing.ComStructures
{
[StructLayout (LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct FeatureState
{
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 64)]
  public string pszFeatureId;
  public FeatureLicenseStatus licenseStatus;
  public int TrialDaysLeft;
}
}
