/*
 * Converts a controller state to and from a fixed 64-byte block. When writing, it picks the
 * gamepad, consumer or keyboard-or-mouse view by type code; when reading, it fills all three views
 * from the same bytes.
 */
using BelsaZo;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.Utils.Extensions
{
    public static class REWASD_CONTROLLER_STATE_Extensions
    {
        public static byte[] GetBytes(this REWASD_CONTROLLER_STATE instance, uint type)
        {
            byte[] bytes = new byte[64];
            byte[] view;
            // Types outside 2147483648 to 2147483651 use the gamepad view, 2147483650 and
            // 2147483651 the consumer view, and the other two keyboard-or-mouse. Unused tail bytes
            // stay zero.
            if (type != 2147483648u && type != 2147483649u && type != 2147483650u && type != 2147483651u)
            {
                view = XBUtils.ObjectToByteArray(instance.Gamepad, -1);
                System.Buffer.BlockCopy(view, 0, bytes, 0, view.Length);
            }
            else if (type == 2147483650u || type == 2147483651u)
            {
                view = XBUtils.ObjectToByteArray(instance.Consumer, -1);
                System.Buffer.BlockCopy(view, 0, bytes, 0, view.Length);
            }
            else
            {
                view = XBUtils.ObjectToByteArray(instance.KeyboardOrMouse, -1);
                System.Buffer.BlockCopy(view, 0, bytes, 0, view.Length);
            }
            return bytes;
        }

        /// <summary>
        /// Taking the struct by ref lets callers update a field or array element in place.
        /// </summary>
        public static void FillWithBytes(this ref REWASD_CONTROLLER_STATE instance, byte[] bytes)
        {
            instance.Gamepad = XBUtils.ByteArrayToStructure<REWASD_CONTROLLER_STATE_Gamepad>(bytes);
            instance.KeyboardOrMouse = XBUtils.ByteArrayToStructure<REWASD_CONTROLLER_STATE_KeyboardOrMouse>(bytes);
            instance.Consumer = XBUtils.ByteArrayToStructure<REWASD_CONTROLLER_STATE_Consumer>(bytes);
        }
    }
}
