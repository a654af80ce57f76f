/*
 * Exercises the four default shift modificators built by XBUtils. The tests check their keys and
 * back-references, how assigning a gamepad button or a key scan code sets a shift and decides its
 * kind and id, and how the edit and remove commands update both the shift and its dictionary's
 * current edit item. Each test builds its own collection, so no state passes between them.
 */
using System.Linq;
using System.Windows.Input;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.XBUtil;
using Xunit;

namespace XBEliteWPF.Tests
{
    public class ShiftModificatorTests
    {
        [Fact]
        public void DefaultShiftsAreFourAndNoneIsSet()
        {
            ShiftModificatorDictionary shifts = XBUtils.CreateDefaultShiftModificatorsCollection();

            Assert.Equal(new[] { ShiftModificatorNum.Shift1, ShiftModificatorNum.Shift2, ShiftModificatorNum.Shift3, ShiftModificatorNum.Shift4 }, shifts.Keys.ToArray());
            Assert.All(shifts, pair => Assert.Equal(pair.Key, pair.Value.ShiftModificatorNum));
            // Each shift keeps a reference to the very dictionary that holds it, and the edit test
            // checks the current edit item on that dictionary.
            Assert.All(shifts, pair => Assert.Same(shifts, pair.Value.HostCollection));
            Assert.DoesNotContain(shifts, pair => pair.Value.IsSet);
        }

        [Fact]
        public void AShiftIsSetByAButtonOrAKeyAndStoresItsId()
        {
            ShiftModificatorDictionary shifts = XBUtils.CreateDefaultShiftModificatorsCollection();
            ShiftModificator gamepadShift = shifts[ShiftModificatorNum.Shift1];
            ShiftModificator keyShift = shifts[ShiftModificatorNum.Shift2];
            ShiftModificator mouseShift = shifts[ShiftModificatorNum.Shift3];

            gamepadShift.GamepadButton = GamepadButton.BUTTON_5;
            keyShift.KeyScanCode = KeyScanCodeV2.FindKeyScanCodeByKey(Key.LeftCtrl);
            // A mouse button is assigned through the same key scan code property as a keyboard
            // key.
            mouseShift.KeyScanCode = KeyScanCodeV2.MouseButtonLeft;

            Assert.True(gamepadShift.IsGamepad && !gamepadShift.IsKeyScanCode);
            Assert.Equal((long)GamepadButton.BUTTON_5, gamepadShift.GetButtonId());
            Assert.True(keyShift.IsKeyScanCode && !keyShift.IsMouseButton);
            // For a key the id is its scan code, expected to be 0x1D for the left Control key.
            Assert.Equal(0x1D, keyShift.GetButtonId());
            Assert.True(mouseShift.IsMouseButton);
            // The mouse shift counts as a key scan code shift too, so two of the four match.
            Assert.Equal(2, shifts.Count(x => x.Value.IsKeyScanCode));
        }

        [Fact]
        public void RemovingTheEditedShiftClearsItAndEndsTheEdit()
        {
            ShiftModificatorDictionary shifts = XBUtils.CreateDefaultShiftModificatorsCollection();
            ShiftModificator shift = shifts[ShiftModificatorNum.Shift4];
            shift.GamepadButton = GamepadButton.BTN_DPAD_UP;
            shift.IsToggle = true;
            int changes = 0;
            // The handler is attached after the button was set, so only the change made by removal
            // is counted.
            shift.ControllerButtonChanged += (sender, e) => changes++;

            shift.EditCommand.Execute();
            Assert.Same(shift, shifts.CurrentEditItem);
            Assert.True(shift.IsEditMode);

            shift.RemoveCommand.Execute();

            Assert.False(shift.IsSet);
            Assert.False(shift.IsToggle);
            Assert.Null(shifts.CurrentEditItem);
            Assert.False(shift.IsEditMode);
            Assert.Equal(1, changes);
        }
    }
}
