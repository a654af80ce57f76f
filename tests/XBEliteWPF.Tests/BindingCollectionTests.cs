/*
 * Checks what an XBBinding reports once its remap target or its single activator's key is set. It
 * also checks that those flags reach the owning MainXBBindingCollection. The second test unmaps
 * one stick's directional group, then checks that the group and its own direction bindings are
 * unmapped while the other stick's group is untouched.
 */
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using Xunit;

namespace XBEliteWPF.Tests
{
    public class BindingCollectionTests
    {
        [Fact]
        public void RemapAndActivatorMappingShowOnTheBinding()
        {
            MainXBBindingCollection collection = new MainXBBindingCollection();
            XBBinding binding = collection[GamepadButton.BUTTON_2];

            // Setting RemapedTo to another button's description is enough to mark the binding as
            // remapped.
            binding.RemapedTo = GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BUTTON_3);
            Assert.True(binding.IsRemaped);
            binding.SingleActivator.MappedKey = KeyScanCodeV2.LWin;

            Assert.True(binding.IsAnyActivatorVirtualMappingPresent);
            Assert.False(binding.IsAnyNonSingleActivatorVirtualMappingPresent);
            Assert.True(binding.SingleActivator.IsOneKeyVirtualMappingPresent);
            // MappedKeyBytes gives the key's table index, 0xDB for the left Windows key, as
            // KeyScanCodeTests also expects.
            Assert.Equal(0xDB, binding.SingleActivator.MappedKeyBytes);
            Assert.True(collection.HasVirtualMapping);
            // NoInheritance still counts as a virtual mapping, but not as a one-key mapping.
            binding.SingleActivator.MappedKey = KeyScanCodeV2.NoInheritance;
            Assert.True(binding.SingleActivator.IsVirtualMappingPresent);
            Assert.False(binding.SingleActivator.IsOneKeyVirtualMappingPresent);
        }

        [Fact]
        public void UnmappingAStickUnmapsItsFourDirections()
        {
            MainXBBindingCollection collection = new MainXBBindingCollection();

            collection.LeftStickDirectionalGroup.Unmap();

            Assert.True(collection.LeftStickDirectionalGroup.IsUnmapped);
            // The left-stick-left binding is one of the four directions the group's Unmap reaches.
            Assert.True(collection[GamepadButton.BTN_LEFT_THUMBSTICK_LEFT].IsUnmapped);
            Assert.False(collection.RightStickDirectionalGroup.IsUnmapped);
        }
    }
}
