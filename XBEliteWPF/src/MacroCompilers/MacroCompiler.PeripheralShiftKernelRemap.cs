/*
 * Builds, for one keyboard, mouse, system or consumer peripheral, the unmap bitmaps stored in a
 * controller profile's remap slots, and works out virtual-stick max deflections per shift layer.
 * PreparePeripheralHardwareProfileMap fills five slots for one controller index: slot 0 comes from
 * the main bindings, and slots 1–4 start as copies of that result before
 * PreparePeripheralShiftKernelRemap edits each one for its shift collection. Each scan code owns
 * one bit in a byte array. Unmapping a key sets its bit, and a virtual remap in a shift clears the
 * bit that shift inherited from the main layer. The ref flags gather across calls and report
 * whether any layer unmaps or changes hardware keys. PeriferalGenerateMaxDeflections is separate:
 * it layers main, profile-wide shift and setting-wide shift stick values for a single key.
 */
using JalraLia.NET.Common.Utils;
using BelsaZo;
using System;
using System.Linq;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ControllerBindings;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Edits one shift layer's remap, which already holds a copy of the main layer's bits.
        /// Unmapped bindings set bits, and virtually mapped bindings clear bits inherited from
        /// main. The ref flags are only ever raised here, never reset, so the caller sees whether
        /// any shift so far did either. featureFlags belongs to this layer alone and only gets bit
        /// 4u added.
        /// </summary>
        private static void PreparePeripheralShiftKernelRemap(byte controllerIndex, byte modeIndex, ref JALRALIA_KERNEL_REMAP newKernelRemap, BaseXBBindingCollection bindings, ControllerProfileInfo controllerProfileInfo, ref bool unmappingShiftPresent, ref bool hardwareShiftPresent, ref bool skippedAdvancedMapping, ref uint featureFlags, bool isAdvancedMappingFeatureUnlocked, string traceWriteTag)
        {
            // Each binding is checked against every category block below on its own, with no else
            // chain. One binding can therefore touch the bitmap more than once, for example on a
            // PS/2 standard keyboard.
            foreach (ControllerBinding controllerBinding in bindings.ControllerBindings)
            {
                // Only valid codes in the keyboard or mouse-digital categories take part. Other
                // bindings leave this layer's bitmap untouched.
                if (!KeyScanCodeV2.IsValid(controllerBinding.XBBinding.KeyScanCode) || !controllerBinding.XBBinding.KeyScanCode.IsCategoryAllKeyboardTypesOrMouseDigital)
                {
                    continue;
                }

                int scanCode = KeyScanCodeV2.GetIndex(controllerBinding.XBBinding.KeyScanCode);

                // Codes are 1-based, so code n lives at bit (n-1)%8 of byte (n-1)/8. Example: code
                // 0x1C (28) gives byte 27/8 = 3 and mask 1<<3 = 0x08. Code 250 gives byte 31 and
                // mask 0x02.
                byte mapOffset = (byte)(((scanCode - 1) / 8));
                byte mapBitMask = (byte)(1 << ((scanCode - 1) % 8));

                // An unmap sets bits with OR, so unmapping the same key twice, or a key the main
                // layer already unmapped, leaves the bitmap unchanged.
                if (Equals(controllerBinding.XBBinding.RemapedTo, GamepadButtonDescription.Unmapped))
                {
                    // A standard-keyboard key is honoured only on a standard-keyboard device, and
                    // only if IsKeyboardUnmapValid accepts it. Rejected codes are only traced and
                    // leave the bitmap alone.
                    if (controllerProfileInfo.ControllerType.IsKeyboardStandart() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardStandart)
                    {
                        // The scanCode <= 0xFF bound keeps the byte index at 31 or below.
                        // IsKeyboardUnmapValid then drops the codes that may not be unmapped.
                        if (scanCode <= 0xFF && IsKeyboardUnmapValid(scanCode))
                        {
                            // The tagged trace is written only when a tag is supplied. The
                            // invalid-code traces in the else branches are written whether or not
                            // a tag is given.
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                Tracer.TraceWriteTag(traceWriteTag,
                                    $"    Unmap                             [Shift {modeIndex}]  " +
                                    $"Unmap     -> Peripheral [" +
                                    $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{scanCode:X2} - " +
                                    controllerBinding.XBBinding.KeyScanCode.Description + "]");
                            }

                            newKernelRemap.KeyboardOrMouse.UnmappedKeys[mapOffset] |= mapBitMask;
                            unmappingShiftPresent = true;
                        }
                        else
                        {
                            Tracer.TraceWrite($"PreparePeripheralShiftKernelRemap: invalid scan code 0x{scanCode:X} for keyboard unmapping!\n");
                        }
                    }

                    // Mouse-digital codes are accepted only in the range 248–252. In the bitmap
                    // that is bit 7 of byte 30 and bits 0–3 of byte 31.
                    if (controllerProfileInfo.ControllerType.IsMouse() && controllerBinding.XBBinding.KeyScanCode.IsCategoryMouseDigital)
                    {
                        if (scanCode >= 248 && scanCode <= 252)
                        {
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                Tracer.TraceWriteTag(traceWriteTag,
                                    $"    Unmap                             [Shift {modeIndex}]  " +
                                    $"Unmap     -> Peripheral [" +
                                    $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{scanCode:X2} - " +
                                    controllerBinding.XBBinding.KeyScanCode.Description + "]");
                            }

                            newKernelRemap.KeyboardOrMouse.UnmappedKeys[mapOffset] |= mapBitMask;
                            unmappingShiftPresent = true;

                            // Unmapping code 250, traced as the mouse wheel, also sets the bits
                            // for codes 244–247, which are bits 3–6 of byte 30. Without them the
                            // wheel would be only partly unmapped.
                            if (scanCode == 250)
                            {
                                if (!string.IsNullOrEmpty(traceWriteTag))
                                {
                                    Tracer.TraceWriteTag(traceWriteTag,
                                        $"    Unmap                             [Shift {modeIndex}]  " +
                                        $"Unmap     -> Peripheral [" +
                                        $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}]" +
                                        " Mouse wheel unmapped");
                                }

                                for (byte offset = 244; offset <= 247; ++offset)
                                {
                                    // Same 1-based byte/bit formula as for the binding's own code.
                                    // For example, offset 244 gives byte 243/8 = 30 and bit 243%8
                                    // = 3.
                                    byte wheelMapOffset = (byte)((offset - 1) / 8);
                                    byte wheelMapBitMask = (byte)(1 << ((offset - 1) % 8));
                                    newKernelRemap.KeyboardOrMouse.UnmappedKeys[wheelMapOffset] |= wheelMapBitMask;
                                }
                            }
                        }
                        else
                        {
                            Tracer.TraceWrite($"PreparePeripheralShiftKernelRemap: invalid scan code 0x{scanCode:X} for mouse unmapping!\n");
                        }
                    }

                    // System keys on a system device are checked with the same keyboard unmap
                    // rules. They are stored in the keyboard/mouse bitmap, not the consumer one.
                    if (controllerProfileInfo.ControllerType.IsSystem() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardSystem)
                    {
                        if (scanCode <= 0xFF && IsKeyboardUnmapValid(scanCode))
                        {
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                Tracer.TraceWriteTag(traceWriteTag,
                                    $"    Unmap                             [Shift {modeIndex}]  " +
                                    $"Unmap     -> Peripheral [" +
                                    $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{scanCode:X2} - " +
                                    controllerBinding.XBBinding.KeyScanCode.Description + "]");
                            }

                            newKernelRemap.KeyboardOrMouse.UnmappedKeys[mapOffset] |= mapBitMask;
                            unmappingShiftPresent = true;
                        }
                        else
                        {
                            Tracer.TraceWrite($"PreparePeripheralShiftKernelRemap: invalid scan code 0x{scanCode:X} for system unmapping!\n");
                        }
                    }

                    // Consumer keys on a consumer device use the separate Consumer.UnmappedButtons
                    // bitmap, and only the 0xFF bound is checked, not IsKeyboardUnmapValid.
                    if (controllerProfileInfo.ControllerType.IsConsumer() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardConsumer)
                    {
                        if (scanCode <= 0xFF)
                        {
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                Tracer.TraceWriteTag(traceWriteTag,
                                    $"    Unmap                             [Shift {modeIndex}]  " +
                                    $"Unmap     -> Peripheral [" +
                                    $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{scanCode:X2} - " +
                                    controllerBinding.XBBinding.KeyScanCode.Description + "]");
                            }

                            newKernelRemap.Consumer.UnmappedButtons[mapOffset] |= mapBitMask;
                            unmappingShiftPresent = true;
                        }
                        else
                        {
                            Tracer.TraceWrite($"PreparePeripheralShiftKernelRemap: invalid scan code 0x{scanCode:X} for consumer unmapping!\n");
                        }
                    }

                    // On a PS/2 standard keyboard, system and consumer keys go into the
                    // keyboard/mouse bitmap with keyboard validation, not into the consumer
                    // bitmap. This block can run alongside the ones above when the device type
                    // matches several checks.
                    if ((controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardSystem) ||
                        (controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardConsumer))
                    {
                        if (scanCode <= 0xFF && IsKeyboardUnmapValid(scanCode))
                        {
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                Tracer.TraceWriteTag(traceWriteTag,
                                    $"    Unmap                             [Shift {modeIndex}]  " +
                                    $"Unmap     -> Peripheral [" +
                                    $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{scanCode:X2} - " +
                                    controllerBinding.XBBinding.KeyScanCode.Description + "]");
                            }

                            newKernelRemap.KeyboardOrMouse.UnmappedKeys[mapOffset] |= mapBitMask;
                            unmappingShiftPresent = true;
                        }
                        else
                        {
                            Tracer.TraceWrite($"PreparePeripheralShiftKernelRemap: invalid scan code 0x{scanCode:X} for PS/2 system or consumer unmapping!\n");
                        }
                    }
                }
                else
                {
                    // A binding that is virtually mapped in this shift must reach the software
                    // side, so any unmap bit this layer inherited from main is cleared. The second
                    // half of the test always holds in this else branch.
                    if (controllerBinding.XBBinding.IsAnyActivatorVirtualMappingPresent && !Equals(controllerBinding.XBBinding.RemapedTo, GamepadButtonDescription.Unmapped))
                    {
                        if (controllerProfileInfo.ControllerType.IsKeyboardStandart() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardStandart)
                        {
                            if (scanCode <= 0xFF && IsKeyboardUnmapValid(scanCode))
                            {
                                // The bit is flipped with XOR only after checking it is set, so
                                // the net effect is a clear. hardwareShiftPresent is raised only
                                // when an inherited bit was actually removed.
                                if (Convert.ToBoolean(newKernelRemap.KeyboardOrMouse.UnmappedKeys[mapOffset] & mapBitMask))
                                {
                                    newKernelRemap.KeyboardOrMouse.UnmappedKeys[mapOffset] ^= mapBitMask;
                                    hardwareShiftPresent = true;
                                }
                            }
                        }

                        if (controllerProfileInfo.ControllerType.IsMouse() && controllerBinding.XBBinding.KeyScanCode.IsCategoryMouseDigital)
                        {
                            // The same 248–252 range applies here as in the unmap branch.
                            if (scanCode >= 248 && scanCode <= 252)
                            {
                                if (Convert.ToBoolean(newKernelRemap.KeyboardOrMouse.UnmappedKeys[mapOffset] & mapBitMask))
                                {
                                    newKernelRemap.KeyboardOrMouse.UnmappedKeys[mapOffset] ^= mapBitMask;
                                    hardwareShiftPresent = true;

                                    // Re-enabling code 250 also clears the four extra bits for
                                    // codes 244–247, one by one. This mirrors what the unmap
                                    // branch set.
                                    if (scanCode == 250)
                                    {
                                        for (byte offset = 244; offset <= 247; ++offset)
                                        {
                                            byte wheelMapOffset = (byte)((offset - 1) / 8);
                                            byte wheelMapBitMask = (byte)(1 << ((offset - 1) % 8));

                                            if (Convert.ToBoolean(newKernelRemap.KeyboardOrMouse.UnmappedKeys[wheelMapOffset] & wheelMapBitMask))
                                            {
                                                newKernelRemap.KeyboardOrMouse.UnmappedKeys[wheelMapOffset] ^= wheelMapBitMask;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Unlike the unmap branch, this system-key block checks only the 0xFF
                        // bound and not IsKeyboardUnmapValid before clearing a bit.
                        if (controllerProfileInfo.ControllerType.IsSystem() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardSystem)
                        {
                            if (scanCode <= 0xFF)
                            {
                                if (Convert.ToBoolean(newKernelRemap.KeyboardOrMouse.UnmappedKeys[mapOffset] & mapBitMask))
                                {
                                    newKernelRemap.KeyboardOrMouse.UnmappedKeys[mapOffset] ^= mapBitMask;
                                    hardwareShiftPresent = true;
                                }
                            }
                        }

                        // Consumer keys clear their bit in the consumer bitmap, matching the
                        // bitmap the unmap branch wrote to.
                        if (controllerProfileInfo.ControllerType.IsConsumer() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardConsumer)
                        {
                            if (scanCode <= 0xFF)
                            {
                                if (Convert.ToBoolean(newKernelRemap.Consumer.UnmappedButtons[mapOffset] & mapBitMask))
                                {
                                    newKernelRemap.Consumer.UnmappedButtons[mapOffset] ^= mapBitMask;
                                    hardwareShiftPresent = true;
                                }
                            }
                        }

                        if ((controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardSystem) ||
                            (controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardConsumer))
                        {
                            if (scanCode <= 0xFF && IsKeyboardUnmapValid(scanCode))
                            {
                                if (Convert.ToBoolean(newKernelRemap.KeyboardOrMouse.UnmappedKeys[mapOffset] & mapBitMask))
                                {
                                    newKernelRemap.KeyboardOrMouse.UnmappedKeys[mapOffset] ^= mapBitMask;
                                    hardwareShiftPresent = true;
                                }
                            }
                        }
                    }
                }
            }

            // The mouse movement group is handled once per layer, after all bindings. Its four
            // codes, 240–243, are byte 29 bit 7 and byte 30 bits 0–2.
            if (controllerProfileInfo.ControllerType.IsMouse())
            {
                if (bindings.MouseDirectionalGroup.IsUnmapped)
                {
                    // Unmapping the movement axes is gated by the feature lock. When locked,
                    // nothing is written and only skippedAdvancedMapping is raised, so the caller
                    // can report it.
                    if (isAdvancedMappingFeatureUnlocked)
                    {
                        // Marks this layer's feature flags. The code sets this bit only in this
                        // branch.
                        featureFlags |= 4u;

                        if (!string.IsNullOrEmpty(traceWriteTag))
                        {
                            Tracer.TraceWriteTag(traceWriteTag,
                                $"    Unmap                             [Shift {modeIndex}]  " +
                                $"Unmap     -> Peripheral [" +
                                $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}]" +
                                " MouseX axis unmapped");

                            Tracer.TraceWriteTag(traceWriteTag,
                                $"    Unmap                             [Shift {modeIndex}]  " +
                                $"Unmap     -> Peripheral [" +
                                $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}]" +
                                " MouseY axis unmapped");
                        }

                        for (byte offset = 240; offset <= 243; ++offset)
                        {
                            byte mapOffset = (byte)((offset - 1) / 8);
                            byte mapBitMask = (byte)(1 << ((offset - 1) % 8));
                            newKernelRemap.KeyboardOrMouse.UnmappedKeys[mapOffset] |= mapBitMask;
                        }

                        // Raised once for the whole axis group, not per axis bit.
                        unmappingShiftPresent = true;
                    }
                    else
                    {
                        skippedAdvancedMapping = true;
                    }
                }
                else
                {
                    // When the shift leaves movement mapped, any axis bits inherited from an
                    // unmapped main layer are cleared, which counts as a hardware change for this
                    // shift.
                    for (byte offset = 240; offset <= 243; ++offset)
                    {
                        byte mapOffset = (byte)((offset - 1) / 8);
                        byte mapBitMask = (byte)(1 << ((offset - 1) % 8));

                        if (Convert.ToBoolean(newKernelRemap.KeyboardOrMouse.UnmappedKeys[mapOffset] & mapBitMask))
                        {
                            newKernelRemap.KeyboardOrMouse.UnmappedKeys[mapOffset] ^= mapBitMask;
                            hardwareShiftPresent = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds all five remap slots of one controller index in the profile. The guard rejects
        /// a null collection, an unknown or non-peripheral type, and an index of 15 or more, and
        /// returns with nothing written. unmappingPresent and skippedAdvancedMapping are only ever
        /// raised, so a caller can pass in flags shared across controllers.
        /// </summary>
        private static void PreparePeripheralHardwareProfileMap(ref MainXBBindingCollection bindingCollection, ref REWASD_CONTROLLER_PROFILE controllerProfile, ControllerProfileInfo controllerProfileInfo, byte controllerIndex, ref bool unmappingPresent, ref bool skippedAdvancedMapping, bool isAdvancedMappingFeatureUnlocked, string traceWriteTag)
        {
            ControllerTypeEnum type = controllerProfileInfo.ControllerType;

            if (bindingCollection == null || type == ControllerTypeEnum.Unknown || controllerIndex >= 15 ||
                !controllerProfileInfo.ControllerType.IsAnyKeyboardTypesOrMouse())
            {
                if (!string.IsNullOrEmpty(traceWriteTag))
                {
                    Tracer.TraceWriteTag(traceWriteTag, "PreparePeripheralHardwareProfileMap: invalid parameters");
                }

                Tracer.TraceWrite("PreparePeripheralHardwareProfileMap: invalid parameters");
                return;
            }

            // This instance is first used as the blank template for all slots, then filled with
            // the main layer. It is copied into slots with DeepClone so that each slot holds its
            // own arrays.
            JALRALIA_KERNEL_REMAP newKernelRemap = JALRALIA_KERNEL_REMAP.CreateBlankInstance();

            // Slots 0–4 are reset to blank first. Without this, slots from an earlier profile
            // would survive when the main layer ends up with no bits set.
            controllerProfile.Remap[controllerIndex, 0] = newKernelRemap.DeepClone(type);

            for (int i = 1; i <= 4; ++i)
            {
                controllerProfile.Remap[controllerIndex, i] = newKernelRemap.DeepClone(type);
            }

            // Fills the main remap in place and writes its feature bits to FeatureFlags[0].
            PreparePeripheralKernelRemap(controllerIndex, ref newKernelRemap, bindingCollection, controllerProfileInfo,
                ref unmappingPresent, ref skippedAdvancedMapping, ref controllerProfile.FeatureFlags[0], isAdvancedMappingFeatureUnlocked, traceWriteTag);

            // Only a main layer with at least one bit set is copied into slots 0–4. This gives
            // every shift the main unmaps as its starting point, which the shift pass then adds to
            // or clears.
            if (IsPeripheralHardwareMappingPresent(ref newKernelRemap))
            {
                controllerProfile.Remap[controllerIndex, 0] = newKernelRemap.DeepClone(type);

                for (int i = 1; i <= 4; ++i)
                {
                    controllerProfile.Remap[controllerIndex, i] = newKernelRemap.DeepClone(type);
                }
            }

            // Shared across all shift iterations and never reset. Once one shift clears an
            // inherited bit, every later shift also takes the write-back path below.
            bool unmappingShiftPresent = false;
            bool hardwareShiftPresent = false;

            for (int i = 0; i < bindingCollection.ShiftXBBindingCollections.Count; ++i)
            {
                // Only four shift slots exist, so any extra shift collections are ignored.
                if (i >= 4)
                    break;

                // Edits a copy so the slot changes only if the test below decides to keep the
                // result.
                JALRALIA_KERNEL_REMAP newShiftKernelRemap = controllerProfile.Remap[controllerIndex, i + 1].DeepClone(type);

                PreparePeripheralShiftKernelRemap(controllerIndex, (byte)(i + 1), ref newShiftKernelRemap, bindingCollection.ShiftXBBindingCollections[i], controllerProfileInfo,
                    ref unmappingShiftPresent, ref hardwareShiftPresent, ref skippedAdvancedMapping, ref controllerProfile.FeatureFlags[i + 1], isAdvancedMappingFeatureUnlocked, traceWriteTag);

                // The result is stored when the shift has any bit set, when some shift so far
                // cleared an inherited bit, or when the shift's bit presence differs from main's.
                // Example: main unmaps key A, and shift 1 remaps A virtually. The shift bitmap
                // becomes empty, the presence differs, and the cleared slot is written.
                if (IsPeripheralHardwareMappingPresent(ref newShiftKernelRemap) || hardwareShiftPresent ||
                    IsPeripheralHardwareMappingPresent(ref newShiftKernelRemap) != IsPeripheralHardwareMappingPresent(ref newKernelRemap))
                {
                    controllerProfile.Remap[controllerIndex, i + 1] = newShiftKernelRemap.DeepClone(type);
                }
            }

            // The main-layer flag also reports shift unmaps, so one flag covers all five layers.
            unmappingPresent |= unmappingShiftPresent;
        }

        /// <summary>
        /// True when any byte of either bitmap, keyboard/mouse or consumer, is non-zero. This is
        /// the only test for whether a layer changes hardware.
        /// </summary>
        private static bool IsPeripheralHardwareMappingPresent(ref JALRALIA_KERNEL_REMAP newKernelRemap)
        {
            return newKernelRemap.KeyboardOrMouse.UnmappedKeys.Any(x => x != 0) ||
                   newKernelRemap.Consumer.UnmappedButtons.Any(x => x != 0);
        }

        /// <summary>
        /// Rejects codes of 238 and above and a fixed list of single codes. Every other value up to
        /// 237 passes, including negative ones, since no lower bound is checked.
        /// </summary>
        private static bool IsKeyboardScanCodeValid(int scanCode)
        {
            if (scanCode >= 238 ||
                 scanCode == 0x00 ||
                 scanCode == 0x60 ||
                 scanCode == 0x61 ||
                 scanCode == 0x71 ||
                 scanCode == 0x72 ||
                 scanCode == 0x7A ||
                 scanCode == 0x7C ||
                 scanCode == 0x7F ||
                 scanCode == 0x80 ||
                 scanCode == 0xE0 ||
                 scanCode == 0xE1
                )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds seven more rejected codes on top of IsKeyboardScanCodeValid. A code must pass both
        /// checks to be set or cleared in the keyboard bitmaps.
        /// </summary>
        public static bool IsKeyboardUnmapValid(int scanCode)
        {
            if (IsKeyboardScanCodeValid(scanCode) && scanCode != 0x1C &&
                                                  scanCode != 0x9D &&
                                                  scanCode != 0xAA &&
                                                  scanCode != 0xB6 &&
                                                  scanCode != 0xB8 &&
                                                  scanCode != 0xCF &&
                                                  scanCode != 0xD3
                )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the virtual left and right stick max deflection for the main layer and shifts 1–4
        /// of one key. It starts from 32768 and overrides only where a virtual mapping or a
        /// non-default shift value applies. A null collection returns the 32768 defaults. The loop
        /// indexes all four shift collections, so it expects at least four.
        /// </summary>
        private static MaxDeflectionData PeriferalGenerateMaxDeflections(ref MainXBBindingCollection bindingCollection,
            KeyScanCodeV2 keyScanCode, byte currentShift = 0)
        {
            MaxDeflectionData maxDeflectionData = new MaxDeflectionData();

            // 32768 is the starting value, and later code treats it as the "not set" value for
            // shift collection sticks.
            maxDeflectionData.InitMaxDeflectionData(32768);

            if (bindingCollection == null)
            {
                return maxDeflectionData;
            }

            ControllerBinding controllerBinding = null;

            // Only the first main binding with this scan code is used. Main deflection comes from
            // the collection's sticks only if that binding is virtually mapped and sticks exist.
            if (bindingCollection.ControllerBindings.Any(x => x.XBBinding.KeyScanCode == keyScanCode))
            {
                controllerBinding = bindingCollection.ControllerBindings.First(x => x.XBBinding.KeyScanCode == keyScanCode);

                if (controllerBinding.XBBinding.IsAnyActivatorVirtualMappingPresent &&
                    bindingCollection.VirtualSticks != null)
                {
                    maxDeflectionData.VirtualLeftStickMaxDeflectionMain = (ushort)bindingCollection.VirtualSticks.VirtualLeftStick.MaxDeflection;
                    maxDeflectionData.VirtualRightStickMaxDeflectionMain = (ushort)bindingCollection.VirtualSticks.VirtualRightStick.MaxDeflection;
                }
            }

            for (int shiftIndex = 1; shiftIndex <= 4; ++shiftIndex)
            {
                ControllerBinding shiftBinding = null;

                if (bindingCollection.ShiftXBBindingCollections[shiftIndex - 1].ControllerBindings.Any(x => x.XBBinding.KeyScanCode == keyScanCode))
                {
                    shiftBinding = bindingCollection.ShiftXBBindingCollections[shiftIndex - 1].ControllerBindings.First(x => x.XBBinding.KeyScanCode == keyScanCode);
                }

                // Main layer is default settings. Profile-wide shift mapping overrides main.
                // Setting-wide shift mapping extends profile-wide shift mapping.
                ushort maxDeflectionLeft = maxDeflectionData.VirtualLeftStickMaxDeflectionMain;
                // Each shift starts from the current main values. These can have been replaced by
                // an earlier shift in the currentShift branch below, so the order of shifts 1→4
                // matters.
                ushort maxDeflectionRight = maxDeflectionData.VirtualRightStickMaxDeflectionMain;

                if (controllerBinding != null)
                {
                    // Profile-wide shift mapping only if there is no setting-wide shift mapping
                    if (shiftBinding == null || !shiftBinding.XBBinding.IsAnyActivatorVirtualMappingPresent)
                    {
                        // A null VirtualSticks keeps the main value. Only non-default values
                        // override the main value.
                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex - 1].VirtualSticks != null &&
                            bindingCollection.ShiftXBBindingCollections[shiftIndex - 1].VirtualSticks.VirtualLeftStick.MaxDeflection != 32768)
                        {
                            // Example: main left is 30000, and shift 2's left stick is 20000.
                            // Shift 2 gets 20000, while a shift whose stick is still 32768 keeps
                            // 30000.
                            maxDeflectionLeft = (ushort)bindingCollection.ShiftXBBindingCollections[shiftIndex - 1].VirtualSticks.VirtualLeftStick.MaxDeflection;
                        }

                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex - 1].VirtualSticks != null &&
                            bindingCollection.ShiftXBBindingCollections[shiftIndex - 1].VirtualSticks.VirtualRightStick.MaxDeflection != 32768)
                        {
                            maxDeflectionRight = (ushort)bindingCollection.ShiftXBBindingCollections[shiftIndex - 1].VirtualSticks.VirtualRightStick.MaxDeflection;
                        }
                    }
                }

                // Setting-wide shift mapping
                if (shiftBinding != null && shiftBinding.XBBinding.IsAnyActivatorVirtualMappingPresent)
                {
                    // A setting-wide shift mapping takes the shift collection's stick values
                    // outright, even if they equal 32768.
                    maxDeflectionLeft = (ushort)bindingCollection.ShiftXBBindingCollections[shiftIndex - 1].VirtualSticks.VirtualLeftStick.MaxDeflection;
                    maxDeflectionRight = (ushort)bindingCollection.ShiftXBBindingCollections[shiftIndex - 1].VirtualSticks.VirtualRightStick.MaxDeflection;

                    // When a shift is active and main does not map this key virtually, the shift's
                    // values also replace the main values. Example: currentShift = 2, main
                    // unmapped, and shift 1 maps with left 20000. Main becomes 20000, so shifts
                    // 2–4 start from 20000 unless they override it.
                    if (currentShift > 0)
                    {
                        if (controllerBinding == null || !controllerBinding.XBBinding.IsAnyActivatorVirtualMappingPresent)
                        {
                            maxDeflectionData.VirtualLeftStickMaxDeflectionMain = maxDeflectionLeft;
                            maxDeflectionData.VirtualRightStickMaxDeflectionMain = maxDeflectionRight;
                        }
                    }
                }

                // Populate current layer with calculated data
                switch ((ModeType)shiftIndex)
                {
                    case ModeType.Mode1:
                        maxDeflectionData.VirtualLeftStickMaxDeflectionShift1 = maxDeflectionLeft;
                        maxDeflectionData.VirtualRightStickMaxDeflectionShift1 = maxDeflectionRight;
                        break;

                    case ModeType.Mode2:
                        maxDeflectionData.VirtualLeftStickMaxDeflectionShift2 = maxDeflectionLeft;
                        maxDeflectionData.VirtualRightStickMaxDeflectionShift2 = maxDeflectionRight;
                        break;

                    case ModeType.Mode3:
                        maxDeflectionData.VirtualLeftStickMaxDeflectionShift3 = maxDeflectionLeft;
                        maxDeflectionData.VirtualRightStickMaxDeflectionShift3 = maxDeflectionRight;
                        break;

                    case ModeType.Mode4:
                        maxDeflectionData.VirtualLeftStickMaxDeflectionShift4 = maxDeflectionLeft;
                        maxDeflectionData.VirtualRightStickMaxDeflectionShift4 = maxDeflectionRight;
                        break;
                }
            }

            // Returns the main and all four shift pairs. The main fields may reflect a shift's
            // values when currentShift is above zero.
            return maxDeflectionData;
        }
    }
}
