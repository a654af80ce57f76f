using System.Linq;
using System.Runtime.InteropServices;
using BelsaZo;
using XBEliteWPF.Enums;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.Utils.Extensions
{
    public static class REWASD_CONTROLLER_PROFILE_Extensions
    {
        /// <summary>
        /// Bytes of the profile before its remap unions.
        /// </summary>
        public const int PROFILE_WITHOUT_UNION_SIZE = 200800;

        public const int KERNEL_REMAP_SIZE = 128;

        /// <summary>
        /// The profile as the service reads it: the fields before Remap, then each remap union
        /// written with the view that controllerTypes gives its controller (missing entries count
        /// as Unknown, a gamepad).
        /// </summary>
        public static byte[] GetBytes(this REWASD_CONTROLLER_PROFILE instance, ControllerTypeEnum[] controllerTypes)
        {
            byte[] bytes = new byte[PROFILE_WITHOUT_UNION_SIZE + JALRALIA_KERNEL_REMAP_TABLE.Controllers * JALRALIA_KERNEL_REMAP_TABLE.Modes * KERNEL_REMAP_SIZE];
            byte[] fields = XBUtils.ObjectToByteArray(instance, PROFILE_WITHOUT_UNION_SIZE);
            System.Buffer.BlockCopy(fields, 0, bytes, 0, PROFILE_WITHOUT_UNION_SIZE);
            int offset = PROFILE_WITHOUT_UNION_SIZE;
            for (int c = 0; c < JALRALIA_KERNEL_REMAP_TABLE.Controllers; c++)
            {
                ControllerTypeEnum controllerType = controllerTypes != null && c < controllerTypes.Length ? controllerTypes[c] : ControllerTypeEnum.Unknown;
                for (int m = 0; m < JALRALIA_KERNEL_REMAP_TABLE.Modes; m++)
                {
                    byte[] remap = instance.Remap[c, m].GetBytes(controllerType.ConvertEnumToPhysicalType());
                    System.Buffer.BlockCopy(remap, 0, bytes, offset, remap.Length);
                    offset += KERNEL_REMAP_SIZE;
                }
            }
            return bytes;
        }

        /// <summary>
        /// Reads a profile written by GetBytes. All views of each remap union are read from the
        /// same bytes.
        /// </summary>
        public static REWASD_CONTROLLER_PROFILE FillWithBytes(this REWASD_CONTROLLER_PROFILE instance, byte[] bytes)
        {
            byte[] fields = new byte[Marshal.SizeOf<REWASD_CONTROLLER_PROFILE>()];
            System.Buffer.BlockCopy(bytes, 0, fields, 0, System.Math.Min(bytes.Length, PROFILE_WITHOUT_UNION_SIZE));
            REWASD_CONTROLLER_PROFILE profile = XBUtils.ByteArrayToStructure<REWASD_CONTROLLER_PROFILE>(fields);
            profile.Remap = REWASD_CONTROLLER_PROFILE.CreateBlankInstance().Remap;
            int offset = PROFILE_WITHOUT_UNION_SIZE;
            for (int c = 0; c < JALRALIA_KERNEL_REMAP_TABLE.Controllers; c++)
            {
                for (int m = 0; m < JALRALIA_KERNEL_REMAP_TABLE.Modes; m++)
                {
                    profile.Remap[c, m].FillWithBytes(bytes.Skip(offset).Take(KERNEL_REMAP_SIZE).ToArray());
                    offset += KERNEL_REMAP_SIZE;
                }
            }
            return profile;
        }

        /// <summary>
        /// The same GuiContext fields as REWASD_GET_PROFILE_STATE_RESPONSE_Extension reads.
        /// </summary>
        public static uint GetSlotWrapperId(this REWASD_CONTROLLER_PROFILE instance)
        {
            return (uint)((instance.GuiContext >> 32) & 0xFFFFFFFF);
        }

        public static Slot GetSlot(this REWASD_CONTROLLER_PROFILE instance)
        {
            var value = (int)((instance.GuiContext >> 8) & 0xFF);
            if (value < System.Enum.GetNames(typeof(Slot)).Length)
            {
                return (Slot)value;
            }
            else
            {
                return Slot.Slot1;
            }
        }

        public static bool IsSlotManagerProfile(this REWASD_CONTROLLER_PROFILE instance)
        {
            return System.Convert.ToBoolean(instance.GuiContext & 0x1);
        }

        /// <summary>
        /// The 128 bytes of the union: the keyboard/mouse view for keyboards and mice, the
        /// consumer view for consumer and system devices, else the gamepad view (the same rule as
        /// REWASD_CONTROLLER_STATE_Extensions.GetBytes).
        /// </summary>
        public static byte[] GetBytes(this JALRALIA_KERNEL_REMAP instance, uint type)
        {
            byte[] bytes = new byte[KERNEL_REMAP_SIZE];
            byte[] view;
            if (type != 2147483648u && type != 2147483649u && type != 2147483650u && type != 2147483651u)
            {
                view = XBUtils.ObjectToByteArray(instance.Gamepad, -1);
            }
            else if (type == 2147483650u || type == 2147483651u)
            {
                view = XBUtils.ObjectToByteArray(instance.Consumer, -1);
            }
            else
            {
                view = XBUtils.ObjectToByteArray(instance.KeyboardOrMouse, -1);
            }
            System.Buffer.BlockCopy(view, 0, bytes, 0, view.Length);
            return bytes;
        }

        public static void FillWithBytes(this ref JALRALIA_KERNEL_REMAP instance, byte[] bytes)
        {
            instance.Gamepad = XBUtils.ByteArrayToStructure<JALRALIA_KERNEL_REMAP_Gamepad>(bytes);
            instance.KeyboardOrMouse = XBUtils.ByteArrayToStructure<JALRALIA_KERNEL_REMAP_KeyboardOrMouse>(bytes);
            instance.Consumer = XBUtils.ByteArrayToStructure<JALRALIA_KERNEL_REMAP_Consumer>(bytes);
        }

        /// <summary>
        /// A copy that shares no array with the original, holding the view of the given type.
        /// </summary>
        public static JALRALIA_KERNEL_REMAP DeepClone(this JALRALIA_KERNEL_REMAP instance, ControllerTypeEnum type)
        {
            JALRALIA_KERNEL_REMAP clone = JALRALIA_KERNEL_REMAP.CreateBlankInstance();
            clone.FillWithBytes(instance.GetBytes(type.ConvertEnumToPhysicalType()));
            return clone;
        }
    }
}
