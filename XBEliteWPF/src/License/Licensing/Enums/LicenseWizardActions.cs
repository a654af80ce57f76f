/*
 * License wizard pages and steps, from info and welcome pages to entering a serial or email,
 * finishing, or going back.
 */
namespace XBEliteWPF.License.Licensing.Enums
{
public enum LicenseWizardActions
{
  Info,
  LicensePaidUnchecked,
  LicenseTrialUnchecked,
  LicenseErrorWithOffer,
  LicenseTrialWarning,
  LicenseTrialExpired,
  LicenseTryExpired,
  WelcomeNotActivatedPage,
  WelcomeTrialPage,
  EnterSerial,
  Finish,
  UpdateAvailable,
  EnterEmail,
  Close,
  Back,
}
}
