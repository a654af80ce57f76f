/*
 * Serializes and parses request and response structs by splitting each into a fixed header,
 * marshaled directly, and nested controller state or profile data, which their own FillWithBytes
 * or GetBytes extensions handle.
 */
using BelsaZo;
using System.Linq;
using System.Runtime.InteropServices;
using XBEliteWPF.Enums;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.Utils.Extensions
{
    public static class REWASD_REQUEST_RESPONSE_Extensions
    {
        public static REWASD_GET_CONTROLLER_STATE_RESPONSE FillWithBytes(this REWASD_GET_CONTROLLER_STATE_RESPONSE instance, byte[] bytes)
        {
            // The zeroed full-size buffer receives only the 16 header bytes, so marshaling yields
            // the header while the state is rebuilt separately below.
            byte[] byteArray = new byte[Marshal.SizeOf<REWASD_GET_CONTROLLER_STATE_RESPONSE>()];

            System.Array.Copy(bytes, byteArray, 16);

            REWASD_GET_CONTROLLER_STATE_RESPONSE response = XBUtils.ByteArrayToStructure<REWASD_GET_CONTROLLER_STATE_RESPONSE>(byteArray);
            response.State = new REWASD_CONTROLLER_STATE();
            // The state follows the header at bytes 16 through 79.
            response.State.FillWithBytes(bytes.Skip(16).Take(64).ToArray());
            return response;
        }

        public static REWASD_GET_PROFILE_RESPONSE FillWithBytes(this REWASD_GET_PROFILE_RESPONSE instance, byte[] bytes)
        {
            int offset = 16;
            byte[] byteArray = new byte[Marshal.SizeOf<REWASD_GET_PROFILE_RESPONSE>()];
            System.Array.Copy(bytes, byteArray, offset);
            REWASD_GET_PROFILE_RESPONSE response = XBUtils.ByteArrayToStructure<REWASD_GET_PROFILE_RESPONSE>(byteArray);
            response.Profile = REWASD_CONTROLLER_PROFILE.CreateBlankInstance();
            // Everything after the 16-byte header goes to the profile's own parser.
            response.Profile = response.Profile.FillWithBytes(bytes.Skip(offset).ToArray());
            return response;
        }

        public static REWASD_GET_PROFILE_STATE_RESPONSE FillWithBytes(this REWASD_GET_PROFILE_STATE_RESPONSE instance, byte[] bytes)
        {
            // Layout: a 2272-byte header, then 16 controller states of 64 bytes each, so a full
            // reply is 2272 + 16 * 64 = 3296 bytes.
            int headerSize = 2272;
            byte[] byteArray = new byte[Marshal.SizeOf<REWASD_GET_PROFILE_STATE_RESPONSE>()];
            System.Array.Copy(bytes, byteArray, headerSize);
            REWASD_GET_PROFILE_STATE_RESPONSE response = XBUtils.ByteArrayToStructure<REWASD_GET_PROFILE_STATE_RESPONSE>(byteArray);
            byte[] stateBytes = bytes.Skip(headerSize).ToArray();
            response.State = GeneratorUtils.CreateInitializedArray<REWASD_CONTROLLER_STATE>(16);
            int stateOffset = 0;
            for (int i = 0; i < 16; i++)
            {
                // The ref extension writes into the array element itself; state i starts at byte
                // 64 * i of stateBytes.
                response.State[i].FillWithBytes(stateBytes.Skip(stateOffset).Take(64).ToArray());
                stateOffset += 64;
            }
            return response;
        }

        public static byte[] GetBytes(this REWASD_ADD_PROFILE_REQUEST instance, ControllerTypeEnum[] controllerTypes)
        {
            // Keeps only the 16-byte header and appends the profile encoded for the given
            // controller types.
            byte[] header = XBUtils.ObjectToByteArray(instance, -1).Take(16).ToArray();
            byte[] profileBytes = instance.Profile.GetBytes(controllerTypes);
            return header.Concat(profileBytes).ToArray();
        }

        public static byte[] GetBytes(this REWASD_SET_PROFILE_STATE_REQUEST instance, uint[] types)
        {
            // The request goes out as its first 2094 serialized bytes.
            return XBUtils.ObjectToByteArray(instance, -1).Take(2094).ToArray();
        }

        public static byte[] GetBytes(this REWASD_SET_CONTROLLER_STATE_REQUEST instance, uint type)
        {
            // A 32-byte header plus the 64-byte state block gives a 96-byte request.
            byte[] header = XBUtils.ObjectToByteArray(instance, -1).Take(32).ToArray();
            byte[] stateBytes = instance.State.GetBytes(type);
            return header.Concat(stateBytes).ToArray();
        }
    }
}
