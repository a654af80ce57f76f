using System.Linq;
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
        public void ACollectionMakesABindingOnFirstUseAndFindsItAfter()
        {
            MainXBBindingCollection collection = new MainXBBindingCollection();

            Assert.Null(collection.TryGetValue(GamepadButton.BUTTON_1));
            XBBinding binding = collection[GamepadButton.BUTTON_1];

            Assert.Same(binding, collection.TryGetValue(GamepadButton.BUTTON_1));
            Assert.Same(collection, binding.HostCollection);
            Assert.Equal(GamepadButton.BUTTON_1, binding.GamepadButton);
            Assert.False(binding.IsRemapedOrUnmapped);
            Assert.False(binding.IsAnyActivatorVirtualMappingPresent);
            Assert.Equal(new[] { GamepadButton.BUTTON_1 }, collection.Select(x => x.Key).ToArray());
            Assert.Equal(4, collection.ShiftXBBindingCollections.Count);
            Assert.True(collection.ShiftXBBindingCollections.All(x => x.IsShiftCollection && x.ParentCollection == collection));
        }

        [Fact]
        public void RemapAndActivatorMappingShowOnTheBinding()
        {
            MainXBBindingCollection collection = new MainXBBindingCollection();
            XBBinding binding = collection[GamepadButton.BUTTON_2];

            binding.RemapedTo = GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BUTTON_3);
            Assert.True(binding.IsRemaped);
            binding.SingleActivator.MappedKey = KeyScanCodeV2.LWin;

            Assert.True(binding.IsAnyActivatorVirtualMappingPresent);
            Assert.False(binding.IsAnyNonSingleActivatorVirtualMappingPresent);
            Assert.True(binding.SingleActivator.IsOneKeyVirtualMappingPresent);
            Assert.Equal(0xDB, binding.SingleActivator.MappedKeyBytes);
            Assert.True(collection.HasVirtualMapping);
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
            Assert.True(collection[GamepadButton.BTN_LEFT_THUMBSTICK_LEFT].IsUnmapped);
            Assert.False(collection.RightStickDirectionalGroup.IsUnmapped);
        }

        [Fact]
        public void ADeviceSetFindsOrAddsItsDevicesByFamilyAndNumber()
        {
            MainXBBindingCollectionWrapperCollection wrappers = new MainXBBindingCollectionWrapperCollection();

            Assert.Null(wrappers.FindKeyboardCollection(1));
            MainXBBindingCollectionWrapper keyboard = wrappers.FindKeyboardCollection(1, true);

            Assert.Same(keyboard, wrappers.FindKeyboardCollection(1));
            Assert.True(wrappers.IsKeyboardCollectionExist(1));
            Assert.False(wrappers.IsGamepadCollectionExist(1));
            Assert.Same(keyboard, keyboard.MainXBBindingCollection.HostWrapper);
            Assert.Empty(wrappers.GetGamepadCollections());
        }
    }
}
