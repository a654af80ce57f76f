/*
 * Declares the licensing contract, made of read-only flags for validity, paid status and
 * per-feature unlocks, a serial string, and async operations that check the license, try or
 * activate features and fetch LicenseInfo. OnLicenseChangedCompleted is the event offered to
 * subscribers, and WaitForLicenseChecked returns a Task that callers can await.
 */
using System.Threading.Tasks;

using XBEliteWPF.License.Licensing.ComStructures;

namespace XBEliteWPF.Services.Interfaces
{
    public interface ILicensingService
    {
        event LicensingService.LicenseChangedDelegate OnLicenseChangedCompleted;

        bool IsValidLicense { get; }
        bool IsSlotFeatureUnlocked { get; }
        bool IsMacroFeatureUnlocked { get; }
        bool IsAdvancedMappingFeatureUnlocked { get; }
        bool IsTurboFeatureUnlocked { get; }
        bool IsToggleFeatureUnlocked { get; }
        bool IsPaidUser { get; }
        string Serial { get; }

        void RefreshLicensingProperties();
        void ShowLicenseDialog();

        Task CheckForUpdate();

        /// <summary>
        /// Takes the same optional parameters as CheckLicenseAsync below: force defaults to false
        /// and customWaitDialogShowDelay to null.
        /// </summary>
        void CheckLicenseSync(bool force = false, int? customWaitDialogShowDelay = null);

        Task CheckLicenseAsync(bool force = false, int? customWaitDialogShowDelay = null);

        Task<bool> TryFeature(string guid);

        /// <summary>
        /// Unlike TryFeature, which yields only a bool, this returns a LicenseCheckResult for the
        /// given feature GUID.
        /// </summary>
        Task<LicenseCheckResult> ActivateFeatureAsync(string featureGuid);

        Task WaitForLicenseChecked();

        Task<LicenseInfo> GetLicenseInfo();

        void InitPartner();

        /// <summary>
        /// Takes one flag for each feature a config needs (macro, advanced mapping, rapid fire) and
        /// yields a single bool.
        /// </summary>
        Task<bool> TryActivateFeatureOnApplyConfig(bool needMacroFeature, bool needAdvancedMappingFeature, bool needRapidFireFeature);
    }
}
