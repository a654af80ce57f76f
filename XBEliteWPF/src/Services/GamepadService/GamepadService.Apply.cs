using System.Linq;
using System.Threading.Tasks;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.MacroCompilers;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.Services
{
    public partial class GamepadService
    {
        /// <summary>
        /// Applies a config to a slot of the given controllers: compiles it into a controller
        /// profile with the features the licence unlocks (its first compile sends the usage
        /// statistics, when the user's setting allows them), hands the profile to the service and
        /// enables it. A config that needs a locked feature is applied only when the licence
        /// service activates it. The service's profile id, or 0 when the config is not applied.
        /// </summary>
        public async Task<ushort> ApplyConfigToSlot(IConfigFileService configFileService, string configPath, Slot slot,
            ControllerProfileInfoCollection[] controllerInfos, bool showGuiMessages = true)
        {
            ILicensingService licensingService = App.LicensingService;
            REWASD_CONTROLLER_PROFILE profile;
            if (!CompileConfigForSlot(configFileService, configPath, slot, controllerInfos, licensingService, showGuiMessages, true, out profile,
                    out bool needMacroFeature, out bool needAdvancedMappingFeature, out bool needRapidFireFeature))
            {
                return 0;
            }

            if (needMacroFeature || needAdvancedMappingFeature || needRapidFireFeature)
            {
                if (!await licensingService.TryActivateFeatureOnApplyConfig(needMacroFeature, needAdvancedMappingFeature, needRapidFireFeature))
                {
                    Tracer.TraceWrite("GamepadService: ApplyConfigToSlot: the config needs features the licence does not unlock");
                    return 0;
                }
                if (!CompileConfigForSlot(configFileService, configPath, slot, controllerInfos, licensingService, false, false, out profile, out _, out _, out _))
                {
                    return 0;
                }
            }

            ServiceResponseWrapper<REWASD_ADD_PROFILE_RESPONSE> added = await App.XBServiceCommunicator.AddProfile(profile, controllerInfos.GetControllerTypes());
            if (!added.IsResponseValid || added.ServiceResponse.Header.Status != (uint)REWASD_ERROR.REWASD_ERROR_OK || added.ServiceResponse.ProfileId == 0)
            {
                Tracer.TraceWrite("GamepadService: ApplyConfigToSlot: AddProfile failed");
                return 0;
            }

            ushort profileId = added.ServiceResponse.ProfileId;
            if (!await App.XBServiceCommunicator.SetProfileActiveState(profileId, profile.Type))
            {
                Tracer.TraceWrite("GamepadService: ApplyConfigToSlot: SetProfileActiveState failed");
                return 0;
            }
            return profileId;
        }

        /// <summary>
        /// The controller profile of the config for the slot: the controllers' types and ids at
        /// the positions the compiler gives them, the slot in the GUI context, then the compile,
        /// whose macros start at MacroStartIndex, after the control entries of the macro table.
        /// </summary>
        private static bool CompileConfigForSlot(IConfigFileService configFileService, string configPath, Slot slot, ControllerProfileInfoCollection[] controllerInfos,
            ILicensingService licensingService, bool showGuiMessages, bool sendStatistics, out REWASD_CONTROLLER_PROFILE profile, out bool needMacroFeature,
            out bool needAdvancedMappingFeature, out bool needRapidFireFeature)
        {
            profile = REWASD_CONTROLLER_PROFILE.CreateBlankInstance();
            int position = 0;
            foreach (ControllerProfileInfo info in controllerInfos.SelectMany(x => x.ControllerProfileInfos)
                         .Where(x => x != null && x.ControllerType != ControllerTypeEnum.Unknown).Take(profile.Type.Length))
            {
                profile.Type[position] = info.ControllerType.ConvertEnumToPhysicalType();
                profile.Id[position] = info.Id;
                position++;
            }
            profile.GuiContext = (ulong)slot << 8;

            LicenseData licenseData = new LicenseData(isMacroFeatureUnlocked: licensingService.IsMacroFeatureUnlocked,
                isTurboFeatureUnlocked: licensingService.IsTurboFeatureUnlocked, isToggleFeatureUnlocked: licensingService.IsToggleFeatureUnlocked,
                isAdvancedMappingFeatureUnlocked: licensingService.IsAdvancedMappingFeatureUnlocked, isSlotFeatureUnlocked: licensingService.IsSlotFeatureUnlocked);

            uint macroCounter = 0;
            bool isCompiled = MacroCompiler.CompileConfigToControllerProfileSlot(ref configFileService, ref profile, ref macroCounter, slot, configPath,
                out needMacroFeature, out needAdvancedMappingFeature, out needRapidFireFeature, out uint totalMacroSizeError, out _, Constants.MacroStartIndex, licenseData,
                out bool shouldCancelApply, out _, sendStatistics, controllerInfos, null, showGuiMessages);
            if (!isCompiled)
            {
                Tracer.TraceWrite($"GamepadService: the config did not compile (macro size error {totalMacroSizeError}, cancelled {shouldCancelApply})");
            }
            return isCompiled;
        }
    }
}
