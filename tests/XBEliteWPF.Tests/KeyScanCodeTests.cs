/*
 * Checks the KeyScanCodeV2 table, whose entries are addressed by an index. A WPF Key, an index or
 * a gamepad button each lead to the same shared entry instance, and an entry leads back to its
 * index or button. Predicates on an index split the table into keyboard keys, mouse buttons, mouse
 * axes and virtual gamepad directions. The last test checks which entries count as valid keys and
 * which count as keyboard or mouse buttons.
 */
using System.Windows.Input;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using Xunit;

namespace XBEliteWPF.Tests
{
    public class KeyScanCodeTests
    {
        /// <summary>
        /// Indexes are scan codes from set one. Keys that carry the E0 prefix in set one appear
        /// with 0x80 added: Right Ctrl is 0x1D + 0x80 = 0x9D, and Delete is 0x53 + 0x80 = 0xD3.
        /// </summary>
        [Theory]
        [InlineData(Key.Escape, 0x01)]
        [InlineData(Key.A, 0x1E)]
        [InlineData(Key.RightCtrl, 0x9D)]
        [InlineData(Key.Delete, 0xD3)]
        [InlineData(Key.LWin, 0xDB)]
        [InlineData(Key.VolumeMute, 0xA0)]
        public void KeysFindTheirSetOneScanCodeAndBack(Key key, int index)
        {
            KeyScanCodeV2 keyScanCode = KeyScanCodeV2.FindKeyScanCodeByKey(key);

            Assert.Equal(index, KeyScanCodeV2.GetIndex(keyScanCode));
            // Assert.Same requires the index lookup to return the very entry found by key, not a
            // copy.
            Assert.Same(keyScanCode, KeyScanCodeV2.GetKeyScanCodeByIndex(index));
            Assert.True(KeyScanCodeV2.IsMappedKeyByteKeyboard(index));
        }

        [Fact]
        public void MouseCodesSitWhereTheCompilerAndConfigFilesLookForThem()
        {
            // Config files store mouse button n as index 248 + n - 1; the compiler reads 240..247
            // as mouse movement and wheel.
            Assert.Equal(248, KeyScanCodeV2.GetIndex(KeyScanCodeV2.MouseButtonLeft));
            // The left mouse button is a digital mouse entry. It is neither an analog mouse index
            // nor a keyboard index.
            Assert.True(KeyScanCodeV2.MouseButtonLeft.IsCategoryMouseDigital);
            Assert.True(KeyScanCodeV2.IsMappedKeyByteMouseAnalog(KeyScanCodeV2.GetIndex(KeyScanCodeV2.MouseXLeft)));
            Assert.False(KeyScanCodeV2.IsMappedKeyByteMouseAnalog(KeyScanCodeV2.GetIndex(KeyScanCodeV2.MouseButtonLeft)));
            // MouseYDown is in the vertical analog range, and MouseXRight is not.
            Assert.True(KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(KeyScanCodeV2.GetIndex(KeyScanCodeV2.MouseYDown)));
            Assert.False(KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(KeyScanCodeV2.GetIndex(KeyScanCodeV2.MouseXRight)));
            Assert.False(KeyScanCodeV2.IsMappedKeyByteKeyboard(KeyScanCodeV2.GetIndex(KeyScanCodeV2.MouseButtonLeft)));
        }

        [Fact]
        public void GamepadButtonsFindTheirEntryAndBack()
        {
            KeyScanCodeV2 stickUp = KeyScanCodeV2.FindKeyScanCodeByGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_UP);
            int index = KeyScanCodeV2.GetIndex(stickUp);

            Assert.Same(KeyScanCodeV2.GamepadButtonLeftStickUp, stickUp);
            Assert.Equal(GamepadButton.BTN_LEFT_THUMBSTICK_UP, KeyScanCodeV2.FindGamepadButtonByKeyScanCode(stickUp));
            // The left stick up entry counts as a left-stick direction only, not a right-stick
            // one.
            Assert.True(KeyScanCodeV2.IsMappedVirtualGamepadLeftStickDirection(index));
            Assert.False(KeyScanCodeV2.IsMappedVirtualGamepadRightStickDirection(index));
            // The right trigger's entry counts as a virtual gamepad direction but not as a stick
            // direction. BUTTON_1's entry counts as neither.
            Assert.True(KeyScanCodeV2.IsMappedVirtualGamepadDirection(KeyScanCodeV2.GetIndex(KeyScanCodeV2.GamepadButtonTriggerRight)));
            Assert.False(KeyScanCodeV2.IsMappedVirtualGamepadStickDirection(KeyScanCodeV2.GetIndex(KeyScanCodeV2.GamepadButtonTriggerRight)));
            Assert.False(KeyScanCodeV2.IsMappedVirtualGamepadDirection(KeyScanCodeV2.GetIndex(KeyScanCodeV2.FindKeyScanCodeByGamepadButton(GamepadButton.BUTTON_1))));
            // A keyboard key has no gamepad button, so it gives BTN_NOT_SELECTED. A paddle has no
            // entry in the table, so it gives NoMap.
            Assert.Equal(GamepadButton.BTN_NOT_SELECTED, KeyScanCodeV2.FindGamepadButtonByKeyScanCode(KeyScanCodeV2.LWin));
            Assert.Same(KeyScanCodeV2.NoMap, KeyScanCodeV2.FindKeyScanCodeByGamepadButton(GamepadButton.BTN_LEFT_UPPER_PADDLE));
        }

        [Fact]
        public void OnlyRealKeysAreValidAndOnlyKeyboardAndMouseButtonsArePeripheral()
        {
            // NoMap, NoInheritance and null are not valid keys. Index 0 and the index one past the
            // table's end are both rejected.
            Assert.False(KeyScanCodeV2.IsValid(KeyScanCodeV2.NoMap));
            Assert.False(KeyScanCodeV2.IsValid(KeyScanCodeV2.NoInheritance));
            Assert.False(KeyScanCodeV2.IsValid(null));
            Assert.False(KeyScanCodeV2.IsValidIndex(0));
            Assert.False(KeyScanCodeV2.IsValidIndex(KeyScanCodeV2.SCAN_CODE_TABLE.Length));
            // Keyboard keys and mouse buttons count as peripheral. Mouse axes and gamepad entries
            // do not.
            Assert.True(KeyScanCodeV2.IsPeripheralValid(KeyScanCodeV2.LWin));
            Assert.True(KeyScanCodeV2.IsPeripheralValid(KeyScanCodeV2.MouseButtonLeft));
            Assert.False(KeyScanCodeV2.IsPeripheralValid(KeyScanCodeV2.MouseXLeft));
            Assert.False(KeyScanCodeV2.IsPeripheralValid(KeyScanCodeV2.GamepadButtonLeftStickUp));
            Assert.Same(KeyScanCodeV2.NoMap, KeyScanCodeV2.FindKeyScanCodeByKey(Key.None));
        }
    }
}
