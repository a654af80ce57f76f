/*
 * Checks the byte programs one gamepad binding compiles for its activators (turbo, long press,
 * toggle, double press), for zero rumble and for a stick direction, and how the licence data
 * changes the outcome. Each test builds a fresh MainXBBindingCollection, configures one binding,
 * compiles it and compares CompiledPressMacroBytes and CompiledReleaseMacroBytes with expected
 * arrays. The CompileActivators helper fixes every argument except the binding and the licence, so
 * each test varies only what it is about. The turbo and toggle tests compile the same binding
 * twice, and the second compile overwrites the first program. The last test checks which stick
 * curves each controller type is allowed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BelsaZo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.XBEliteService;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.MacroCompilers;
using XBEliteWPF.Utils.XBUtil;
using Xunit;
using VirtualSticks = XBEliteWPF.Infrastructure.KeyBindings.VirtualSticks;

namespace XBEliteWPF.Tests
{
    /// <summary>
    /// The byte code a binding's compile methods emit, and the licence rules they keep.
    /// </summary>
    public class MacroCompilerBindingTests
    {
        /// <summary>
        /// Resolved once from the WPF Key, so every test compares against the same scan-code
        /// object.
        /// </summary>
        private static readonly KeyScanCodeV2 A = KeyScanCodeV2.FindKeyScanCodeByKey(Key.A);
        /// <summary>
        /// The scan code's table index as a byte, the form in which it appears inside the expected
        /// programs.
        /// </summary>
        private static readonly byte IndexA = (byte)KeyScanCodeV2.GetIndex(A);

        /// <summary>
        /// Calls binding.CompileActivators with empty condition and bitmask lists, default mouse,
        /// keyboard and virtual-stick data, and all three feature flags starting false. Only the
        /// rapid-fire flag is handed back. The macro and advanced-mapping flags and the ref lists
        /// stay local and are discarded. The bool returned is the compile's own result.
        /// </summary>
        private static bool CompileActivators(XBBinding binding, LicenseData licenseData, out bool needRapidFireFeature)
        {
            var conditions = new List<MaskItemCondition>();
            // XboxOne is the only controller type the compile is given.
            var types = new List<ControllerTypeEnum> { ControllerTypeEnum.XboxOne };
            var bitmasks = new List<int>();
            bool isCheatsExist = false, needMacroFeature = false, needAdvancedMappingFeature = false;
            needRapidFireFeature = false;
            var maxDeflection = new MaxDeflectionData();
            maxDeflection.InitMaxDeflectionData();
            return binding.CompileActivators(ref conditions, ref types, ref bitmasks, true, false, false, ref isCheatsExist, licenseData, new MouseData(), new KeyboardData(),
                maxDeflection, new VirtualSticks(), ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, false, false, false, 0);
        }

        [Fact]
        public void TurboRepeatsTheKeyWhileHeldAndWithoutTheLicenceHoldsIt()
        {
            // A fresh collection per test, so no binding state carries over from another test.
            var binding = new MainXBBindingCollection()[GamepadButton.BUTTON_1];
            binding.SingleActivator.MappedKey = A;
            binding.SingleActivator.SetIsTurboLocal(true);
            binding.SingleActivator.TurboDelay = 50;

            // With turbo unlocked, the compile succeeds without asking for the rapid-fire feature,
            // and both programs name A by its index.
            Assert.True(CompileActivators(binding, new LicenseData(isTurboFeatureUnlocked: true), out bool needRapidFire));
            Assert.False(needRapidFire);
            Assert.Equal(new byte[] { 2, IndexA, 4, 5, 0, 3, IndexA, 4, 5, 0, 11, 0xF3, 0xFF }, binding.CompiledPressMacroBytes);
            Assert.Equal(new byte[] { 7, 3, IndexA, 1 }, binding.CompiledReleaseMacroBytes);

            // Recompiling the same binding with no feature unlocked still returns true but sets
            // needRapidFire. The press program shrinks to {2, IndexA}, the same bytes the toggle
            // test expects when unlicensed. The release program is not checked after this second
            // compile.
            Assert.True(CompileActivators(binding, new LicenseData(), out needRapidFire));
            Assert.True(needRapidFire);
            Assert.Equal(new byte[] { 2, IndexA }, binding.CompiledPressMacroBytes);
        }

        [Fact]
        public void ALongPressFiresItsKeyAndAShorterOneTapsTheSingleKey()
        {
            // C is the long-press key, while A stays on the single activator.
            var c = KeyScanCodeV2.FindKeyScanCodeByKey(Key.C);
            byte indexC = (byte)KeyScanCodeV2.GetIndex(c);
            var binding = new MainXBBindingCollection()[GamepadButton.BUTTON_1];
            binding.SingleActivator.MappedKey = A;
            // The long activator is registered on the same button, with its button, its type and C
            // given and null in the other slots.
            binding.ActivatorXBBindingDictionary[ActivatorType.Long] =
                new Infrastructure.KeyBindings.ActivatorXB.ActivatorXBBinding(GamepadButton.BUTTON_1, ActivatorType.Long, null, c, null);

            // The rapid-fire flag is discarded here, so only the two programs are checked.
            Assert.True(CompileActivators(binding, new LicenseData(), out _));

            // indexC appears in the press program, while IndexA appears only in the release
            // program, next to indexC, which fits the test name's split between a long press and a
            // short tap.
            Assert.Equal(new byte[] { 4, 30, 0, 2, indexC }, binding.CompiledPressMacroBytes);
            Assert.Equal(new byte[] { 7, 17, 48, 123, 48, 30, 0, 7, 0, 2, IndexA, 4, 10, 0, 3, IndexA, 3, indexC, 1 }, binding.CompiledReleaseMacroBytes);
        }

        [Fact]
        public void AToggleAlternatesPressAndReleaseAndWithoutTheLicenceHolds()
        {
            var binding = new MainXBBindingCollection()[GamepadButton.BUTTON_1];
            binding.SingleActivator.MappedKey = A;
            binding.SingleActivator.SetIsToggleLocal(true);

            // With toggle unlocked, the alternation lives entirely in the press program, and the
            // release program is the single byte 0.
            Assert.True(CompileActivators(binding, new LicenseData(isToggleFeatureUnlocked: true), out bool needRapidFire));
            Assert.False(needRapidFire);
            Assert.Equal(new byte[] { 127, 30, 1, 0, 9, 0, 113, 30, 1, 0, 2, IndexA, 11, 6, 0, 113, 30, 0, 0, 3, IndexA }, binding.CompiledPressMacroBytes);
            Assert.Equal(new byte[] { 0 }, binding.CompiledReleaseMacroBytes);

            // Without the toggle licence the result matches the unlicensed turbo case:
            // needRapidFire is set and the press program is {2, IndexA}.
            Assert.True(CompileActivators(binding, new LicenseData(), out needRapidFire));
            Assert.True(needRapidFire);
            Assert.Equal(new byte[] { 2, IndexA }, binding.CompiledPressMacroBytes);
        }

        [Fact]
        public void ASecondPressWithinTheWaitFiresTheDoubleKeyAndOnePressTapsTheSingleKey()
        {
            var c = KeyScanCodeV2.FindKeyScanCodeByKey(Key.C);
            byte indexC = (byte)KeyScanCodeV2.GetIndex(c);
            var binding = new MainXBBindingCollection()[GamepadButton.BUTTON_1];
            binding.SingleActivator.MappedKey = A;
            // A double activator on C is added beside the single activator on A.
            binding.ActivatorXBBindingDictionary[ActivatorType.Double] =
                new Infrastructure.KeyBindings.ActivatorXB.ActivatorXBBinding(GamepadButton.BUTTON_1, ActivatorType.Double, null, c, null);

            Assert.True(CompileActivators(binding, new LicenseData(), out _));

            // indexC appears in both programs, and IndexA appears only in the release program.
            Assert.Equal(new byte[] { 10, 18, 2, 125, 2, 30, 0, 4, 0, 113, 0, 0, 0, 115, 0, 1, 0, 125, 0, 2, 0, 2, 0, 2, indexC }, binding.CompiledPressMacroBytes);
            Assert.Equal(new byte[] { 125, 0, 2, 0, 7, 0, 3, indexC, 113, 0, 0, 0, 0, 4, 30, 0, 113, 0, 0, 0, 2, IndexA, 4, 10, 0, 3, IndexA, 0 },
                binding.CompiledReleaseMacroBytes);
        }

        [Fact]
        public void ZeroRumbleStopsTheActivatorsMotors()
        {
            var binding = new MainXBBindingCollection()[GamepadButton.BUTTON_1];
            binding.SingleActivator.SetIsRumbleLocal(true, false, true, false);
            binding.SingleActivator.RumbleLeftMotorSpeed = 80;
            // Unlike the CompileActivators helper, the controller type list here starts empty.
            var conditions = new List<MaskItemCondition>();
            var types = new List<ControllerTypeEnum>();
            var bitmasks = new List<int>();
            bool needMacroFeature = false, needRapidFireFeature = false, needAdvancedMappingFeature = false;

            // CompileZeroRumble takes the same kind of ref lists and feature flags as
            // CompileActivators, followed by its own flags and a trailing 0.
            Assert.True(binding.CompileZeroRumble(ref conditions, ref types, ref bitmasks, true, new VirtualSticks(), ref needMacroFeature, ref needRapidFireFeature,
                ref needAdvancedMappingFeature, true, true, false, false, false, 0));
            // The value 80 set above does not appear in the expected bytes; per the test name, the
            // program stops the activator's motors.
            Assert.Equal(new byte[] { 46, 0xFF, 0x7F, 1, 0, 48, 0xFF, 0x7F, 1, 0, 0 }, binding.CompiledPressMacroBytes);
        }

        [Fact]
        public void AStickDirectionDrivesTheVirtualDirectionItIsMappedTo()
        {
            // A direction of the physical left stick, mapped to a direction of the virtual right
            // stick.
            var binding = new MainXBBindingCollection()[GamepadButton.BTN_LEFT_THUMBSTICK_LEFT];
            binding.SingleActivator.MappedKey = KeyScanCodeV2.GamepadButtonRightStickLeft;
            var curve = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
            // The curve is passed by ref, so the default shape is written into this local.
            XBUtils.SetStickCurveDeflectionDefault(ref curve);
            // The mapped key's table index as a ushort, the form MacroCompiler's direction
            // builders take.
            ushort mapped = (ushort)KeyScanCodeV2.GetIndex(KeyScanCodeV2.GamepadButtonRightStickLeft);

            // The expected bytes come from MacroCompiler's own press and release builders, given
            // the same bitmask 1, curve and index. This checks that the binding routes its button
            // and mapping to those builders, not the byte layout itself.
            Assert.True(binding.CompileStickDirectionToVirtualDirection(1, false, curve, "", "", 0));
            Assert.Equal(MacroCompiler.CompileDirectionToVirtualDirectionPressBytes(1, false, mapped, GamepadButton.BTN_LEFT_THUMBSTICK_LEFT, curve), binding.CompiledPressMacroBytes);
            Assert.Equal(MacroCompiler.CompileDirectionToVirtualDirectionReleaseBytes(false, mapped, GamepadButton.BTN_LEFT_THUMBSTICK_LEFT), binding.CompiledReleaseMacroBytes);

            binding.SingleActivator.MappedKey = A;
            // Once the direction is mapped to a keyboard key, the same call returns false.
            Assert.False(binding.CompileStickDirectionToVirtualDirection(1, false, curve, "", "", 0));
        }

        [Fact]
        public void APresetCurveIsAllowedOnAnEliteWithoutTheLicenceAndACurveOfItsOwnIsNot()
        {
            var group = new MainXBBindingCollection().LeftStickDirectionalGroup;
            // The group's sensitivity becomes the Deflection of a ThumbstickSensitivity built from
            // the Delay preset constants.
            group.Sensitivity = new ThumbstickSensitivity("Delay", null, Constants.StickDeflectionDelayPoint1TravelDistance, Constants.StickDeflectionDelayPoint1NewValue,
                Constants.StickDeflectionDelayPoint2TravelDistance, Constants.StickDeflectionDelayPoint2NewValue).Deflection;

            // A preset curve counts as neither default nor custom. With the last argument false,
            // it is allowed on an Elite but not on a Dualshock 4 over USB.
            Assert.False(group.Sensitivity.IsDefault());
            Assert.False(group.Sensitivity.IsCustom());
            Assert.True(group.IsSensitivityAllowedForController(ControllerTypeEnum.XboxElite, false));
            Assert.False(group.IsSensitivityAllowedForController(ControllerTypeEnum.SonyDualshock4USB, false));

            // Changing one horizontal point's NewValue is enough to turn the preset into a custom
            // curve.
            group.Sensitivity.HorizontalPoint[3].NewValue = 20000;

            Assert.True(group.Sensitivity.IsCustom());
            // After that edit the Elite is refused unless the last argument is true.
            Assert.False(group.IsSensitivityAllowedForController(ControllerTypeEnum.XboxElite, false));
            Assert.True(group.IsSensitivityAllowedForController(ControllerTypeEnum.XboxElite, true));
        }
    }
}
