/*
 * Caches the licence held by an outside licensing service and turns it into per-feature flags.
 * Every request goes through LicenseRequest, which packs a sub-code and an optional UTF-16
 * argument, sends it through the communicator and reads the reply as a struct. CheckLicenseAsync
 * sets IsValidLicense. RefreshLicensingPropertiesAsync then fetches the licence info and
 * recomputes the paid, serial and feature flags from it, and the activate and trial calls refresh
 * the same way. The first check to finish, whether it succeeds or not, completes the task that
 * WaitForLicenseChecked returns.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using XBEliteWPF.License.Licensing.ComStructures;
using XBEliteWPF.License.Licensing.Enums;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.Services
{
    /// <summary>
    /// The licence check. The service holds the licence and answers license-control requests: the
    /// first payload byte is the sub-code, a feature id follows in UTF-16 with a terminating NUL,
    /// and the reply buffer holds a LicenseCheckResult or a LicenseInfo. A licence counts as valid
    /// only when the service answered a check with success; any other answer, or none, leaves it
    /// invalid, and then every feature stays locked.
    /// </summary>
    public class LicensingService : ILicensingService
    {
        public delegate void LicenseChangedDelegate(LicenseCheckResult licenseCheckResult);

        public const byte LICENSE_CONTROL_CHECK_LICENSE = 0x01;
        public const byte LICENSE_CONTROL_GET_LICENSE_INFO = 0x02;
        public const byte LICENSE_CONTROL_ACTIVATE_FEATURE = 0x03;
        public const byte LICENSE_CONTROL_TRY_FEATURE = 0x04;

        /// <summary>
        /// These ids are compared with == against each feature state's pszFeatureId, so they must
        /// match the service's ids exactly, including case.
        /// </summary>
        public const string SLOT_FEATURE_ID = "Slots";
        public const string MACRO_FEATURE_ID = "Macro";
        public const string ADVANCED_MAPPING_FEATURE_ID = "AdvancedMapping";
        public const string RAPID_FIRE_FEATURE_ID = "RapidFire";

        private readonly ILicensingCommunicator _licensingCommunicator;
        /// <summary>
        /// This is completed once, by the first check to end. TrySetResult ignores later checks, so
        /// awaiting WaitForLicenseChecked never waits for a recheck.
        /// </summary>
        private readonly TaskCompletionSource<bool> _licenseChecked = new TaskCompletionSource<bool>();
        private LicenseCheckResult _lastCheckResult;
        /// <summary>
        /// This is overwritten by every LicenseRequest, not only by licence checks.
        /// </summary>
        private bool _lastRequestAnswered;
        private LicenseInfo _licenseInfo;

        public event LicenseChangedDelegate OnLicenseChangedCompleted;

        /// <summary>
        /// Only CheckLicenseAsync sets this. The activate and trial calls refresh the feature flags
        /// but leave this flag as the last check set it.
        /// </summary>
        public bool IsValidLicense { get; private set; }
        public bool IsSlotFeatureUnlocked { get; private set; }
        public bool IsMacroFeatureUnlocked { get; private set; }
        public bool IsAdvancedMappingFeatureUnlocked { get; private set; }
        public bool IsTurboFeatureUnlocked { get; private set; }
        public bool IsToggleFeatureUnlocked { get; private set; }
        public bool IsPaidUser { get; private set; }
        public string Serial { get; private set; }

        /// <summary>
        /// The licence is checked each time the communicator has connected to the service.
        /// </summary>
        public LicensingService(ILicensingCommunicator licensingCommunicator)
        {
            _licensingCommunicator = licensingCommunicator;
            _licensingCommunicator.LicensingCommunicatorInited += () =>
            {
                CheckLicenseAsync();
            };
        }

        public Task WaitForLicenseChecked()
        {
            return _licenseChecked.Task;
        }

        public void CheckLicenseSync(bool force = false, int? customWaitDialogShowDelay = null)
        {
            // The async work runs on a pool thread, so its continuations do not need the calling
            // thread, which Wait blocks.
            Task.Run(() => CheckLicenseAsync(force, customWaitDialogShowDelay)).Wait();
        }

        public async Task CheckLicenseAsync(bool force = false, int? customWaitDialogShowDelay = null)
        {
            try
            {
                // With force the argument is "1". That gives the payload 01 31 00 00 00: the
                // sub-code, the UTF-16 character and its two-byte NUL.
                LicenseCheckResult? result = await LicenseRequest<LicenseCheckResult>(LICENSE_CONTROL_CHECK_LICENSE, force ? "1" : "0");
                _lastCheckResult = result ?? new LicenseCheckResult { Result = _lastRequestAnswered ? LicenseCheckingResultEnum.lcrFailed : LicenseCheckingResultEnum.lcrConnectionError };
                IsValidLicense = result.HasValue && result.Value.IsSuccessResult != 0 && result.Value.Result == LicenseCheckingResultEnum.lcrSuccess;
                Tracer.TraceWrite("LicensingService: licence check " + _lastCheckResult.Result);
                await RefreshLicensingPropertiesAsync();
            }
            finally
            {
                // This runs in finally, so waiters are released even when the request throws. The
                // event below is raised only when no exception occurred.
                _licenseChecked.TrySetResult(true);
            }
            OnLicenseChangedCompleted?.Invoke(_lastCheckResult);
        }

        public void RefreshLicensingProperties()
        {
            Task.Run(() => RefreshLicensingPropertiesAsync()).Wait();
        }

        private async Task RefreshLicensingPropertiesAsync()
        {
            // The info is fetched only for a valid licence. Otherwise the default struct has no
            // feature states and no serial, so every flag below comes out false.
            _licenseInfo = IsValidLicense ? await GetLicenseInfo() : default(LicenseInfo);
            // Both paid and subscription licences count as paid.
            IsPaidUser = IsValidLicense && (_licenseInfo.License == LicenseType.ltPaid || _licenseInfo.License == LicenseType.ltSubscription);
            Serial = IsValidLicense ? _licenseInfo.Serial : null;
            IsSlotFeatureUnlocked = IsFeatureUnlocked(SLOT_FEATURE_ID);
            IsMacroFeatureUnlocked = IsFeatureUnlocked(MACRO_FEATURE_ID);
            IsAdvancedMappingFeatureUnlocked = IsFeatureUnlocked(ADVANCED_MAPPING_FEATURE_ID);
            IsTurboFeatureUnlocked = IsFeatureUnlocked(RAPID_FIRE_FEATURE_ID);
            // Turbo and toggle both read the rapid-fire feature, so these two flags always hold
            // the same value.
            IsToggleFeatureUnlocked = IsFeatureUnlocked(RAPID_FIRE_FEATURE_ID);
        }

        private bool IsFeatureUnlocked(string featureId)
        {
            if (!IsValidLicense || _licenseInfo.FeaturesStates == null)
            {
                return false;
            }
            // Only the first FeaturesCount entries count, capped at the array length. For example,
            // a count of 5 with 3 entries checks 3. A feature is unlocked in trial as well as in
            // paid state.
            return _licenseInfo.FeaturesStates.Take(Math.Min(_licenseInfo.FeaturesCount, _licenseInfo.FeaturesStates.Length))
                .Any(fs => fs.pszFeatureId == featureId && (fs.licenseStatus == FeatureLicenseStatus.flsTrial || fs.licenseStatus == FeatureLicenseStatus.flsPaid));
        }

        public async Task<LicenseInfo> GetLicenseInfo()
        {
            LicenseInfo? info = await LicenseRequest<LicenseInfo>(LICENSE_CONTROL_GET_LICENSE_INFO, null);
            return info ?? default(LicenseInfo);
        }

        public async Task<bool> TryFeature(string guid)
        {
            LicenseCheckResult? result = await LicenseRequest<LicenseCheckResult>(LICENSE_CONTROL_TRY_FEATURE, guid);
            await RefreshLicensingPropertiesAsync();
            // The flags are refreshed whether or not the trial succeeded. The return value is only
            // the reply's success flag.
            return result.HasValue && result.Value.IsSuccessResult != 0;
        }

        public async Task<LicenseCheckResult> ActivateFeatureAsync(string featureGuid)
        {
            LicenseCheckResult? result = await LicenseRequest<LicenseCheckResult>(LICENSE_CONTROL_ACTIVATE_FEATURE, featureGuid);
            await RefreshLicensingPropertiesAsync();
            if (result.HasValue)
            {
                return result.Value;
            }
            // With no reply at all, callers still get a result, marked lcrFailed.
            LicenseCheckResult failed = default(LicenseCheckResult);
            failed.Result = LicenseCheckingResultEnum.lcrFailed;
            return failed;
        }

        /// <summary>
        /// True when every feature the config needs is unlocked, activating the locked ones first.
        /// </summary>
        public async Task<bool> TryActivateFeatureOnApplyConfig(bool needMacroFeature, bool needAdvancedMappingFeature, bool needRapidFireFeature)
        {
            if (needMacroFeature && !IsMacroFeatureUnlocked)
            {
                await ActivateFeatureAsync(MACRO_FEATURE_ID);
            }
            if (needAdvancedMappingFeature && !IsAdvancedMappingFeatureUnlocked)
            {
                await ActivateFeatureAsync(ADVANCED_MAPPING_FEATURE_ID);
            }
            if (needRapidFireFeature && !(IsTurboFeatureUnlocked && IsToggleFeatureUnlocked))
            {
                await ActivateFeatureAsync(RAPID_FIRE_FEATURE_ID);
            }
            // ActivateFeatureAsync refreshed the flags, so these checks see the result of the
            // activations above. For example, a needed macro feature whose activation failed gives
            // false.
            return (!needMacroFeature || IsMacroFeatureUnlocked) &&
                   (!needAdvancedMappingFeature || IsAdvancedMappingFeatureUnlocked) &&
                   (!needRapidFireFeature || (IsTurboFeatureUnlocked && IsToggleFeatureUnlocked));
        }

        public async Task CheckForUpdate()
        {
            // The check is forced, and it refreshes _lastCheckResult, whose update fields are read
            // next.
            await CheckLicenseAsync(true);
            if (_lastCheckResult.NewVersionAvailable != 0)
            {
                Tracer.TraceWrite("LicensingService: a new version is available: " + _lastCheckResult.UpdateURL);
            }
        }

        /// <summary>
        /// The licence wizard's screens are not in this source: the service's last message is
        /// shown instead.
        /// </summary>
        public void ShowLicenseDialog()
        {
            // When the service sent no message text, the result code's enum name is shown.
            DTMessageBox.Show(string.IsNullOrEmpty(_lastCheckResult.Message) ? _lastCheckResult.Result.ToString() : _lastCheckResult.Message);
        }

        /// <summary>
        /// No partner (reseller) data ships with this source, so there is nothing to set up.
        /// </summary>
        public void InitPartner()
        {
        }

        /// <summary>
        /// Sends one license-control request and reads its reply buffer as T; null when the service
        /// refuses or does not answer. Whether any reply came (one with a header) is kept for the
        /// licence check's result.
        /// </summary>
        private async Task<T?> LicenseRequest<T>(byte subCode, string argument) where T : struct
        {
            // The sub-code is always the first byte. A null argument sends that one byte alone.
            byte[] payload = new byte[] { subCode };
            if (argument != null)
            {
                payload = payload.Concat(Encoding.Unicode.GetBytes(argument + '\0')).ToArray();
            }
            // The reply is expected to be exactly the marshalled size of T.
            var response = await _licensingCommunicator.LicenseControl(payload, (uint)payload.Length, (uint)Marshal.SizeOf<T>());
            // A header of size zero means the service sent nothing back.
            _lastRequestAnswered = response.ServiceResponse.Header.Size != 0;
            if (!response.IsResponseValid)
            {
                return null;
            }
            // The reply buffer is read as T from its start.
            return XBUtils.ByteArrayToStructure<T>(response.ServiceResponse.Buffer);
        }
    }
}
