/*
 * The full answer of a license check, laid out field by field to match a native struct, with every
 * string a fixed inline UTF-16 buffer. Reordering, removing or resizing any field shifts the
 * offsets of all later fields, so the two sides must change together. Its tail repeats the account
 * data of LicenseInfo and ends with the same 50-entry feature table.
 */
using System.Runtime.InteropServices;
using XBEliteWPF.License.Licensing.Enums;

namespace XBEliteWPF.License.Licensing.ComStructures
{
[StructLayout (LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct LicenseCheckResult
{
  public LicenseCheckingResultEnum Result;
  public int IsSuccessResult;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 2048)]
  public string Message;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 256)]
  public string URL;
  public int NewVersionAvailable;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 256)]
  public string UpdateURL;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 8192)]
  public string UpdateNotes;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 33)]
  public string PaidSerial;
  public int PaidMajorVersion;
  public int TrialDaysLeft;
  public ServerMessageType MessageType;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 32)]
  public string MessageOpenLinkBtnText;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 32)]
  public string MessageCloseBtnText;
  public int MessageHideCloseBtn;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 8192)]
  public string OfferText;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 1024)]
  public string OfferLink;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 256)]
  public string OfferButtonText;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 256)]
  public string AdditionalURL;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 256)]
  public string AdditionalURLText;
  public int ConfigurationInstances;
  public int IsInstanceActivated;
  public int IsInstanceMajorUpgraded;
  public int IsProlonged;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 256)]
  public string Email;
  [MarshalAs (UnmanagedType.ByValTStr, SizeConst = 11)]
  public string Expires;
  public SubscriptionType Subscription;
  /// <summary>
  /// These two private fields are never read here, yet they keep their four bytes each in the
  /// layout; dropping them would misalign FeaturesCount and the feature array.
  /// </summary>
  private int SubscriptionDaysLeft;
  private int IsEmailConfirmed;
  public int FeaturesCount;
  /// <summary>
  /// ByValArray always marshals exactly 50 inline FeatureState entries, whatever FeaturesCount
  /// holds.
  /// </summary>
  [MarshalAs (UnmanagedType.ByValArray, SizeConst = 50)]
  public FeatureState[] FeaturesStates;
}
}
