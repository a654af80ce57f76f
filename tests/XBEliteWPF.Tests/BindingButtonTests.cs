/*
 * Checks how XBUtils and GamepadButtonDescription turn the app's GamepadButton values into
 * JALRALIA_GAMEPAD_BUTTON codes, and codes back into buttons, for a given physical controller type
 * or virtual gamepad type. A button may have a code on one controller and none on another, and
 * optional arguments can switch a button to another code. A 64-bit pressed state is decoded into
 * descriptions by bit position. The tests compare results with fixed enum members, so the lookups
 * have to agree with the shared description table.
 */
using System.Linq;
using BelsaZo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Utils.XBUtil;
using Xunit;

namespace XBEliteWPF.Tests
{
    public class BindingButtonTests
    {
        [Theory]
        [InlineData(ControllerTypeEnum.XboxOne)]
        [InlineData(ControllerTypeEnum.XboxElite2)]
        [InlineData(ControllerTypeEnum.SonyDualshock4USB)]
        [InlineData(ControllerTypeEnum.NintendoSwitchPro)]
        [InlineData(ControllerTypeEnum.Mouse)]
        public void EachButtonCodeLeadsBackToItsButton(ControllerTypeEnum controllerType)
        {
            // Buttons that have no code on this controller give -1 and are skipped, so only
            // buttons with a code need a way back.
            foreach (GamepadButtonDescription description in GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS)
            {
                int index = XBUtils.GetGamepadButtonIndex(description.Button, controllerType);
                if (index == -1)
                {
                    continue;
                }
                // Assert.Same requires the very instance held in GAMEPAD_BUTTON_DESCRIPTIONS, not
                // just an equal description.
                Assert.Same(description, XBUtils.GetGamepadButton((JALRALIA_GAMEPAD_BUTTON)index, controllerType));
            }
        }

        [Fact]
        public void ButtonCodesFollowTheControllerAndTheMode()
        {
            // The upper-left paddle has a code on the Elite controller but none on the Xbox One.
            Assert.Equal((int)JALRALIA_GAMEPAD_BUTTON.JalraLiaXboxButtonLUP, XBUtils.GetGamepadButtonIndex(GamepadButton.BTN_LEFT_UPPER_PADDLE, ControllerTypeEnum.XboxElite));
            Assert.False(XBUtils.IsGamepadButtonIndexValid(GamepadButton.BTN_LEFT_UPPER_PADDLE, ControllerTypeEnum.XboxOne));
            // With the third argument true, gyro tilt up on a Bluetooth DualShock 4 gets the
            // gamepad tilt code, which differs from the code given without it. An Xbox 360
            // controller has no code for gyro tilt at all.
            Assert.Equal((int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadTiltUp, XBUtils.GetGamepadButtonIndex(GamepadButton.BTN_GYRO_TILT_UP, ControllerTypeEnum.SonyDualshock4BT, true));
            Assert.NotEqual(XBUtils.GetGamepadButtonIndex(GamepadButton.BTN_GYRO_TILT_UP, ControllerTypeEnum.SonyDualshock4BT, true),
                XBUtils.GetGamepadButtonIndex(GamepadButton.BTN_GYRO_TILT_UP, ControllerTypeEnum.SonyDualshock4BT));
            Assert.False(XBUtils.IsGamepadButtonIndexValid(GamepadButton.BTN_GYRO_TILT_UP, ControllerTypeEnum.Xbox360));
            // With the fourth argument true, the Xbox 360 left trigger gets the digital trigger
            // code.
            Assert.Equal((int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftTriggerDigital, XBUtils.GetGamepadButtonIndex(GamepadButton.BTN_LEFT_TRIGGER, ControllerTypeEnum.Xbox360, false, true));
            // A keyboard has no gamepad button codes, so even BUTTON_1 gives -1.
            Assert.Equal(-1, XBUtils.GetGamepadButtonIndex(GamepadButton.BUTTON_1, ControllerTypeEnum.Keyboard));
        }

        [Fact]
        public void PressedButtonsComeOnceEachInBitOrder()
        {
            // Bits 0, 12 and 36 are set. The Xbox One yields two buttons, in bit order, and
            // nothing for bit 12. The Elite also yields the upper-left paddle, between the other
            // two.
            ulong state = (1UL << 36) | (1UL << 0) | (1UL << 12);

            var xboxOne = GamepadButtonDescription.GetPressedButtons(state, ControllerTypeEnum.XboxOne);
            var elite = GamepadButtonDescription.GetPressedButtons(state, ControllerTypeEnum.XboxElite);

            Assert.Equal(new[] { GamepadButton.BUTTON_1, GamepadButton.BTN_LEFT_THUMBSTICK_UP }, xboxOne.Select(x => x.Button).ToArray());
            Assert.Equal(new[] { GamepadButton.BUTTON_1, GamepadButton.BTN_LEFT_UPPER_PADDLE, GamepadButton.BTN_LEFT_THUMBSTICK_UP }, elite.Select(x => x.Button).ToArray());
            // The same bits decode to no buttons on a keyboard.
            Assert.Empty(GamepadButtonDescription.GetPressedButtons(state, ControllerTypeEnum.Keyboard));
        }

        [Fact]
        public void VirtualGamepadsHaveOnlyTheirOwnButtons()
        {
            // GetVirtualGamepadButton returns byte.MaxValue when the virtual pad lacks the button.
            // BUTTON_12 has no code on a virtual Xbox 360 pad but is the touchpad on a virtual
            // DualShock 4.
            Assert.Equal((byte)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickRight, XBUtils.GetVirtualGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, VirtualGamepadType.Xbox360));
            Assert.Equal(byte.MaxValue, XBUtils.GetVirtualGamepadButton(GamepadButton.BUTTON_12, VirtualGamepadType.Xbox360));
            Assert.Equal((byte)JALRALIA_GAMEPAD_BUTTON.JalraLiaDualshockButtonTouchPad, XBUtils.GetVirtualGamepadButton(GamepadButton.BUTTON_12, VirtualGamepadType.SonyDualshock4));
            // Neither the upper-left paddle nor the thumbstick "low" direction is valid on a
            // virtual Xbox 360 pad.
            Assert.False(XBUtils.IsVirtualGamepadButtonValid(GamepadButton.BTN_LEFT_UPPER_PADDLE, VirtualGamepadType.Xbox360));
            Assert.False(XBUtils.IsVirtualGamepadButtonValid(GamepadButton.BTN_LEFT_THUMBSTICK_LOW, VirtualGamepadType.Xbox360));
        }
    }
}
