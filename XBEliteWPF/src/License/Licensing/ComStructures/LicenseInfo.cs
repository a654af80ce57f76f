/*
 * Account and installation license data read from native code in declared field order, with each
 * string a fixed UTF-16 buffer whose size includes the terminator. Changing the order or any size
 * moves every later field.
 */
using System.Runtime.InteropServices;
using XBEliteWPF.License.Licensing.Enums;

namespace XBEliteWPF.License.Licensing.ComStructures
{
[StructLayout (LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct LicenseInfo
{
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 33)]
  public string Serial;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 129)]
  public string InstallationName;
  public LicenseType License;
  public LicenseType InitialLicense;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 65)]
  public string HardwareId;
  public int TrialDaysLeft;
  public int VerifiedLicense;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 256)]
  public string Email;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 11)]
  public string Expires;
  public SubscriptionType Subscription;
  public int SubscriptionDaysLeft;
  public int IsEmailConfirmed;
  public int IsLifetime;
  public int FeaturesCount;
  /// <summary>
  /// Always 50 inline entries; FeaturesCount is a separate field and does not resize it.
  /// </summary>
  [MarshalAs (UnmanagedType.ByValArray, SizeConst = 50)]
  public FeatureState[] FeaturesStates;
}
}
