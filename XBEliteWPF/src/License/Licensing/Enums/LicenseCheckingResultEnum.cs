/*
 * Result codes of a license check, numbered 0 to 24 with lcrSuccess as 0. LicenseCheckResult
 * carries one as its first field, and the value is passed as a plain number, so renumbering a
 * member changes which name a given native code maps to.
 */
namespace XBEliteWPF.License.Licensing.Enums
{
public enum LicenseCheckingResultEnum
{
  lcrSuccess = 0,
  lcrFailed = 1,
  lcrInvalidLicense = 2,
  lcrRequestEmail = 3,
  lcrTryLater = 4,
  lcrTrialExpired = 5,
  lcrConnectionError = 6,
  lcrUncheckedWarning = 7,
  lcrUncheckedTimeout = 8,
  lcrSystemIdChanged = 9,
  lcrOnAnotherSystemId = 10, // 0x0000000A
  lcrNetServiceUnsupportedVersion = 11, // 0x0000000B
  lcrApplicationIsCorrupted = 12, // 0x0000000C
  lcrNetServiceConnectionError = 13, // 0x0000000D
  lcrTrialWarning = 14, // 0x0000000E
  lcrNotActivated = 15, // 0x0000000F
  lcrUpdatePeriodRanOut = 16, // 0x00000010
  lcrDataFileSavingError = 17, // 0x00000011
  lcrSerialIsOld = 18, // 0x00000012
  lcrEmptyMultilicenseInstances = 19, // 0x00000013
  lcrSubscriptionAuthError = 20, // 0x00000014
  lcrUserAlreadyExists = 21, // 0x00000015
  lcrSubscriptionExpired = 22, // 0x00000016
  lcrSubscriptionDifferentOwner = 23, // 0x00000017
  lcrBlockedUser = 24, // 0x00000018
}
}
