/*
 * Declares the asynchronous contract to a backing service, covering calls that add, query, change
 * and delete profiles, calls that list and query controllers and set their state, options and
 * power, and reinitialization. Most low-level calls return a ServiceResponseWrapper around a
 * REWASD_ response struct. Helpers such as GetControllersList, GetProfilesList and the
 * pressed-button queries return plain lists or booleans instead. Controllers are addressed by an
 * id and type pair, and profiles by a ushort service profile id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using BelsaZo;

using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;

namespace XBEliteWPF.Services.Interfaces
{
    public interface IXBServiceCommunicator
    {
        /// <summary>
        /// controllerType takes an array of ControllerTypeEnum values alongside the profile;
        /// oldProfileId and flags both default to 0.
        /// </summary>
        Task<ServiceResponseWrapper<REWASD_ADD_PROFILE_RESPONSE>> AddProfile(
            REWASD_CONTROLLER_PROFILE profile,
            ControllerTypeEnum[] controllerType,
            ushort oldProfileId = 0,
            ushort flags = 0);

        Task<ServiceResponseWrapper<REWASD_GET_VERSION_RESPONSE>> GetVersion();
        Task<ServiceResponseWrapper<REWASD_GET_PROFILE_INFO_RESPONSE>> GetProfileInfo();
        Task<ServiceResponseWrapper<REWASD_GET_PROFILE_RESPONSE>> GetProfile(ushort serviceProfileId);
        Task<ServiceResponseWrapper<REWASD_GET_PROFILE_STATE_RESPONSE>> GetProfileState(ushort serviceProfileId);
        Task<ServiceResponseWrapper<REWASD_DEL_PROFILES_RESPONSE>> DeleteAllProfiles();
        Task<ServiceResponseWrapper<REWASD_DEL_PROFILES_RESPONSE>> DeleteProfile(ushort serviceProfileId);
        Task<ServiceResponseWrapper<REWASD_DEL_PROFILES_RESPONSE>> DeleteProfiles(ushort[] serviceProfileIDs);
        Task<ServiceResponseWrapper<REWASD_GET_CONTROLLER_LIST_RESPONSE>> GetControllerList();

        /// <summary>
        /// isPoller defaults to false, so callers that are not polling pass only the controller id
        /// and type.
        /// </summary>
        Task<ServiceResponseWrapper<REWASD_GET_CONTROLLER_STATE_RESPONSE>> GetControllerState
            (ulong id, uint type, bool isPoller = false);

        Task<ServiceResponseWrapper<REWASD_SET_CONTROLLER_STATE_RESPONSE>> SetControllerState(
            REWASD_SET_CONTROLLER_STATE_REQUEST newRequest);

        /// <summary>
        /// These two return plain lists of info and extended profile structs rather than a response
        /// wrapper.
        /// </summary>
        Task<List<REWASD_CONTROLLER_INFO>> GetControllersList();
        Task<List<REWASD_CONTROLLER_PROFILE_EX>> GetProfilesList();

        /// <summary>
        /// Both pressed-button queries take the same id, type and ControllerTypeEnum, but one
        /// returns the button list and the other only a bool.
        /// </summary>
        Task<List<GamepadButtonDescription>> GetControllerPressedButtons(ulong id, uint type, ControllerTypeEnum controllerType);
        Task<bool> IsControllerPressedButton(ulong id, uint type, ControllerTypeEnum controllerType);

        /// <summary>
        /// Only serviceProfileId and type are required: enabled defaults to true, the override and
        /// two debug flags to false, and the variables mask and values to null.
        /// </summary>
        Task<bool> SetProfileActiveState(ushort serviceProfileId, uint[] type, bool enabled = true,
            bool virtualKeepOnDisableOverride = false, bool debugMacroCommands = false,
            bool debugMaskProcessing = false, byte[] profileVariablesMask = null, long[] profileVariables = null);

        Task<Slot> GetProfileSlot(ushort serviceProfileId);

        /// <summary>
        /// setProfileVariables defaults to false.
        /// </summary>
        Task<ServiceResponseWrapper<REWASD_SET_PROFILE_STATE_RESPONSE>> SetProfileState(REWASD_SET_PROFILE_STATE_REQUEST newRequest, uint[] types, bool setProfileVariables = false);
        Task<ServiceResponseWrapper<REWASD_SET_CONTROLLER_OPTIONS_RESPONSE>> SetControllerOptions(REWASD_SET_CONTROLLER_OPTIONS_REQUEST newRequest);
        /// <summary>
        /// Both of these address a controller by id and type and report their outcome as a bool.
        /// </summary>
        Task<bool> DisableControllerBluetoothPowerManagement(ulong id, uint type);
        Task<bool> ControllerPowerDown(ulong id, uint type);
        /// <summary>
        /// rumbleDuration defaults to 300 and amplitude to 50, and the returned Task carries no
        /// result.
        /// </summary>
        Task SendControllerVibration(ulong id, uint type, ushort rumbleDuration = 300, byte amplitude = 50);
        /// <summary>
        /// checkServices defaults to true, the same as ILicensingCommunicator.ReinitService.
        /// </summary>
        Task ReinitService(bool checkServices = true);
        Task SetFileUsersFullAccess(string filePath);
    }
}
