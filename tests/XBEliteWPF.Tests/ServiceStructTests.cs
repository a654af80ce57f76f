/*
 * Checks that the managed structures sent to and from the service marshal to the byte sizes and
 * member offsets listed in ServiceStructSizes, and that a profile written to bytes reads back the
 * same. Plain structures are compared whole with Marshal.SizeOf. Structures holding a union are
 * checked by the offset where the union starts and by the length GetBytes produces for one device
 * type. The second test fills a blank profile, serializes it with one controller type per remap
 * row, and parses the bytes into a fresh instance. It then compares selected fields, including
 * which union view survives.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using BelsaZo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.XBEliteService;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;
using Xunit;

namespace XBEliteWPF.Tests
{
    public class ServiceStructTests
    {
        /// <summary>
        /// Looks a size up by the bare type name only, so the namespace of the type plays no part
        /// in which entry is found.
        /// </summary>
        private static int Size(Type t) => ServiceStructSizes.GetServiceStructSize(t.Name);

        [Fact]
        public void LayoutsGiveTheSizesAndOffsetsTheServiceExpects()
        {
            // Structures without a union marshal to exactly their size on the pipe.
            Type[] plain =
            {
                typeof(REWASD_REQUEST_HEADER), typeof(REWASD_RESPONSE_HEADER),
                typeof(JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT), typeof(JALRALIA_GAMEPAD_STICK_DEFLECTION),
                typeof(JALRALIA_KERNEL_REMAP_Gamepad), typeof(JALRALIA_KERNEL_REMAP_KeyboardOrMouse), typeof(JALRALIA_KERNEL_REMAP_Consumer),
                typeof(REWASD_BUTTON_MASK), typeof(REWASD_BUTTON_MACRO),
                typeof(REWASD_CONTROLLER_STATE_Gamepad), typeof(REWASD_CONTROLLER_STATE_KeyboardOrMouse), typeof(REWASD_CONTROLLER_STATE_Consumer),
                typeof(REWASD_GET_VERSION_REQUEST), typeof(REWASD_GET_VERSION_RESPONSE),
                typeof(REWASD_LICENSE_CONTROL_REQUEST), typeof(REWASD_LICENSE_CONTROL_RESPONSE),
                typeof(REWASD_CONTROLLER_PROFILE_INFO), typeof(REWASD_GET_PROFILE_INFO_REQUEST), typeof(REWASD_GET_PROFILE_INFO_RESPONSE),
                typeof(REWASD_GET_PROFILE_REQUEST), typeof(REWASD_ADD_PROFILE_RESPONSE),
                typeof(REWASD_DEL_PROFILES_REQUEST), typeof(REWASD_DEL_PROFILES_RESPONSE),
                typeof(REWASD_CONTROLLER_INFO), typeof(REWASD_GET_CONTROLLER_LIST_REQUEST), typeof(REWASD_GET_CONTROLLER_LIST_RESPONSE),
                typeof(REWASD_GET_CONTROLLER_STATE_REQUEST), typeof(REWASD_SET_CONTROLLER_STATE_RESPONSE),
                typeof(REWASD_SET_CONTROLLER_OPTIONS_REQUEST), typeof(REWASD_SET_CONTROLLER_OPTIONS_RESPONSE),
                typeof(REWASD_SET_VIBRATION_REQUEST), typeof(REWASD_SET_VIBRATION_RESPONSE),
                typeof(REWASD_SET_LED_REQUEST), typeof(REWASD_SET_LED_RESPONSE),
                typeof(REWASD_GET_PROFILE_STATE_REQUEST),
                typeof(REWASD_SET_PROFILE_STATE_REQUEST), typeof(REWASD_SET_PROFILE_STATE_RESPONSE),
            };
            foreach (Type t in plain)
            {
                // Each listed name must give a positive size from the lookup before its size is
                // compared with the marshalled one.
                Assert.True(Size(t) > 0, t.Name);
                // Pairing the name with each side makes a failing assertion show which structure
                // differs, not only the two numbers.
                Assert.Equal((t.Name, Size(t)), (t.Name, Marshal.SizeOf(t)));
            }

            // Structures with a union: the fields before it, then the union by device type.
            Assert.Equal(ServiceStructSizes.REWASD_ADD_PROFILE_REQUEST_SIZE_without_profile_SIZE, (int)Marshal.OffsetOf<REWASD_ADD_PROFILE_REQUEST>("Profile"));
            // This offset is a literal: the Profile member of the get-profile response must start
            // 16 bytes in.
            Assert.Equal(16, (int)Marshal.OffsetOf<REWASD_GET_PROFILE_RESPONSE>("Profile"));
            Assert.Equal(ServiceStructSizes.REWASD_GET_CONTROLLER_STATE_RESPONSE_without_union_SIZE, (int)Marshal.OffsetOf<REWASD_GET_CONTROLLER_STATE_RESPONSE>("State"));
            Assert.Equal(ServiceStructSizes.REWASD_SET_CONTROLLER_STATE_REQUEST_without_union_SIZE, (int)Marshal.OffsetOf<REWASD_SET_CONTROLLER_STATE_REQUEST>("State"));
            Assert.Equal(ServiceStructSizes.REWASD_GET_PROFILE_STATE_RESPONSE_without_union_SIZE, (int)Marshal.OffsetOf<REWASD_GET_PROFILE_STATE_RESPONSE>("State"));
            // The union's length comes from GetBytes for a single device type, here a mouse, and
            // must still equal the whole union size constant.
            Assert.Equal(ServiceStructSizes.REWASD_CONTROLLER_STATE_SIZE, REWASD_CONTROLLER_STATE.CreateBlankInstance().GetBytes((uint)PhysicalType.Mouse).Length);
            Assert.Equal(ServiceStructSizes.JALRALIA_KERNEL_REMAP_SIZE, JALRALIA_KERNEL_REMAP.CreateBlankInstance().GetBytes((uint)PhysicalType.Keyboard).Length);

            REWASD_CONTROLLER_PROFILE profile = REWASD_CONTROLLER_PROFILE.CreateBlankInstance();
            // A profile serialized with only one controller type listed must still come out at the
            // full profile size.
            Assert.Equal(ServiceStructSizes.REWASD_CONTROLLER_PROFILE_SIZE, profile.GetBytes(new[] { ControllerTypeEnum.XboxOne }).Length);
            // Remap is the union inside the profile, so its offset equals the profile size without
            // the union.
            Assert.Equal(ServiceStructSizes.REWASD_CONTROLLER_PROFILE_without_union_SIZE, (int)Marshal.OffsetOf<REWASD_CONTROLLER_PROFILE>("Remap"));
            // The add-profile request is its leading part followed by one whole profile, with
            // nothing between or after them.
            Assert.Equal(ServiceStructSizes.REWASD_ADD_PROFILE_REQUEST_SIZE, ServiceStructSizes.REWASD_ADD_PROFILE_REQUEST_SIZE_without_profile_SIZE + ServiceStructSizes.REWASD_CONTROLLER_PROFILE_SIZE);

            // Every profile member the sizes list names sits at its offset and spans its size.
            string[] fields = typeof(REWASD_CONTROLLER_PROFILE).GetFields().Where(f => !f.IsStatic).Select(f => f.Name).ToArray();
            // Only constants whose names begin with the offset prefix are checked, and the rest of
            // each name must be a profile field, or Marshal.OffsetOf throws and the test fails.
            foreach (var constant in typeof(ServiceStructSizes).GetFields().Where(f => f.Name.StartsWith("REWASD_CONTROLLER_PROFILE_OFFSET_")))
            {
                string name = constant.Name.Substring("REWASD_CONTROLLER_PROFILE_OFFSET_".Length);
                int offset = (int)Marshal.OffsetOf<REWASD_CONTROLLER_PROFILE>(name);
                int index = Array.IndexOf(fields, name);
                // A member's span ends where the next instance field in reflection order begins,
                // or at the profile size for the last field; a member at offset 8 followed by one
                // at 24 must have a listed member size of 16.
                int end = index + 1 < fields.Length ? (int)Marshal.OffsetOf<REWASD_CONTROLLER_PROFILE>(fields[index + 1]) : ServiceStructSizes.REWASD_CONTROLLER_PROFILE_SIZE;
                Assert.Equal((name, (int)constant.GetRawConstantValue()), (name, offset));
                Assert.Equal((name, ServiceStructSizes.GetServiceStructMemberSize("REWASD_CONTROLLER_PROFILE", name)), (name, end - offset));
            }
        }

        [Fact]
        public void ProfileBytesReadBackWithTheRemapViewOfEachControllerType()
        {
            // Each write below lands in a different part of the profile: a header field, a
            // two-dimensional threshold array, the macro buffer and two remap union entries.
            REWASD_CONTROLLER_PROFILE profile = REWASD_CONTROLLER_PROFILE.CreateBlankInstance();
            profile.Id[0] = 0x1234;
            // The three assertions at the end expect Slot3, wrapper id 5 and a slot-manager
            // profile to be read back from this value after the round trip.
            profile.GuiContext = 0x0000000500000201;
            profile.LeftTriggerThresholds[1, 2] = 777;
            profile.Macros[5] = 9;
            profile.Remap[0, 1].Gamepad.Buttons[3] = 7;
            profile.Remap[1, 0].KeyboardOrMouse.UnmappedKeys[2] = 0x40;
            profile.Remap[1, 0].Gamepad.Buttons[0] = 99;

            // One controller type is given per first remap index, so, as the assertions below
            // expect, row 0 is written through its Xbox One gamepad view and row 1 through its
            // keyboard view.
            byte[] bytes = profile.GetBytes(new[] { ControllerTypeEnum.XboxOne, ControllerTypeEnum.Keyboard });
            // Parsing into a fresh blank instance means every value checked below came from the
            // bytes, not from the object that was written.
            REWASD_CONTROLLER_PROFILE read = REWASD_CONTROLLER_PROFILE.CreateBlankInstance().FillWithBytes(bytes);

            Assert.Equal(0x1234UL, read.Id[0]);
            Assert.Equal(777, read.LeftTriggerThresholds[1, 2]);
            Assert.Equal(9, read.Macros[5]);
            Assert.Equal(7, read.Remap[0, 1].Gamepad.Buttons[3]);
            // The keyboard's union holds its keyboard view; the gamepad view written there is not sent.
            Assert.Equal(0x40, read.Remap[1, 0].KeyboardOrMouse.UnmappedKeys[2]);
            // The gamepad view shares its bytes with the keyboard view, so after the round trip it
            // shows what the keyboard bytes hold there; the test only requires that to differ from
            // 99.
            Assert.NotEqual(99, read.Remap[1, 0].Gamepad.Buttons[0]);
            Assert.Equal(Slot.Slot3, read.GetSlot());
            Assert.Equal(5u, read.GetSlotWrapperId());
            Assert.True(read.IsSlotManagerProfile());
        }
    }
}
