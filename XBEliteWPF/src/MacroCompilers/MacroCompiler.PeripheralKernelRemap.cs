/*
 * Builds the per-controller unmapping bitmaps of a kernel remap structure from a binding
 * collection, so that physical keyboard, mouse, system and consumer inputs can be suppressed at
 * the driver level. PreparePeripheralKernelRemap walks every controller binding, sets bits for
 * keys explicitly mapped to Unmapped, and hands keys hidden behind virtual activators to
 * UnmapKeyScanCode. Both methods share the same bit layout and per-category range checks, and only
 * ever OR bits into the caller's structure through a ref parameter. Mouse axes are handled last
 * and depend on an unlocked feature, reporting through featureFlags and skippedAdvancedMapping.
 */
using System.Windows;
using JalraLia.NET.Common.Utils;
using reWASDUACHelper;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.MacroCompilers;

public static partial class MacroCompiler
{
	/// <summary>
	/// Accumulates into newKernelRemap and the ref flags; bits and flags are only ever set, never
	/// cleared, so whatever the caller passed in is kept and repeated calls add up.
	/// </summary>
	private static void PreparePeripheralKernelRemap(byte controllerIndex, ref BelsaZo.JALRALIA_KERNEL_REMAP newKernelRemap, MainXBBindingCollection bindings, DataModels.ControllerProfileInfo.ControllerProfileInfo controllerProfileInfo, ref bool unmappingPresent, ref bool skippedAdvancedMapping, ref uint featureFlags, bool isAdvancedMappingFeatureUnlocked, string traceWriteTag)
	{
		foreach (Infrastructure.KeyBindings.ControllerBindings.ControllerBinding controllerBinding in bindings.ControllerBindings)
		{
			// Only bindings with a real scan code in a keyboard or digital mouse category reach
			// either unmapping path; NoMap and other categories are skipped entirely.
			if (!ReferenceEquals(controllerBinding.XBBinding.KeyScanCode, KeyScanCodeV2.NoMap) && controllerBinding.XBBinding.KeyScanCode.IsCategoryAllKeyboardTypesOrMouseDigital)
			{
				// For a keyboard-type controller, a key that stays mapped to something but is also
				// used by a non-single-activator virtual mapping has its physical key suppressed.
				// The single activator must either have no virtual mapping or carry the auto-map
				// flag. This path does not set unmappingPresent.
				if (controllerProfileInfo.ControllerType.IsAnyKeyboardTypes() && (!controllerBinding.XBBinding.SingleActivator.IsVirtualMappingPresent || controllerBinding.XBBinding.SingleActivator.AutoMapFlagForCompiler) && !Equals(controllerBinding.XBBinding.RemapedTo, GamepadButtonDescription.Unmapped) && controllerBinding.XBBinding.IsAnyNonSingleActivatorVirtualMappingPresent && IsKeyboardUnmapValid(KeyScanCodeV2.GetIndex(controllerBinding.XBBinding.KeyScanCode)))
				{
					UnmapKeyScanCode(controllerIndex, controllerBinding.XBBinding.KeyScanCode, ref newKernelRemap, controllerProfileInfo, traceWriteTag, "    Unmap      [hidden - activators]  [Main   ]  ");
				}
				// Explicit unmapping: each category block below is a separate if, not else-if, so
				// one scan code can set bits in more than one block when several conditions match.
				if (Equals(controllerBinding.XBBinding.RemapedTo, GamepadButtonDescription.Unmapped) && KeyScanCodeV2.IsValid(controllerBinding.XBBinding.KeyScanCode))
				{
					int index = KeyScanCodeV2.GetIndex(controllerBinding.XBBinding.KeyScanCode);
					// Index n maps to bit (n-1) of a flat bitmap: index 1 is byte 0 mask 0x01,
					// index 8 is byte 0 mask 0x80, index 9 is byte 1 mask 0x01, and index 250 is
					// byte 31 mask 0x02.
					byte byteIndex = (byte)((index - 1) / 8);
					byte bitMask = (byte)(1 << (index - 1) % 8);
					if (controllerProfileInfo.ControllerType.IsKeyboardStandart() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardStandart)
					{
						// Out-of-range or rejected codes only produce an untagged trace line and
						// leave the bitmap unchanged.
						if (index <= 255 && IsKeyboardUnmapValid(index))
						{
							// Tagged tracing happens only when a tag was supplied; the error
							// traces in the else branches are written regardless.
							if (!string.IsNullOrEmpty(traceWriteTag))
							{
								Tracer.TraceWriteTag(traceWriteTag, "    Unmap                             [Main   ]  Unmap     -> Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - " + controllerBinding.XBBinding.KeyScanCode.Description + "]");
							}
							newKernelRemap.KeyboardOrMouse.UnmappedKeys[(int)byteIndex] |= bitMask;
							unmappingPresent = true;
						}
						else
						{
							Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X2} for keyboard unmapping!\n");
						}
					}
					// Mouse digital inputs are accepted only in the index window 248–252; other
					// mouse codes are rejected here.
					if (controllerProfileInfo.ControllerType.IsMouse() && controllerBinding.XBBinding.KeyScanCode.IsCategoryMouseDigital)
					{
						if (index >= 248L && index <= 252L)
						{
							if (!string.IsNullOrEmpty(traceWriteTag))
							{
								Tracer.TraceWriteTag(traceWriteTag, "    Unmap                             [Main   ]  Unmap     -> Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - " + controllerBinding.XBBinding.KeyScanCode.Description + "]");
							}
							newKernelRemap.KeyboardOrMouse.UnmappedKeys[(int)byteIndex] |= bitMask;
							unmappingPresent = true;
							// Index 250 also unmaps the four wheel indices 244–247, which all land
							// in byte 30 with masks 0x08 through 0x40.
							if (index == 250L)
							{
								if (!string.IsNullOrEmpty(traceWriteTag))
								{
									Tracer.TraceWriteTag(traceWriteTag, "    Unmap                             [Main   ]  Unmap     -> Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}]" + " Mouse wheel unmapped");
								}
								// The loop counter is a byte, but it stops at 247, so it cannot
								// wrap past 255.
								for (byte wheelKey = 244; wheelKey <= 247; wheelKey++)
								{
									byte wheelByteIndex = (byte)((wheelKey - 1) / 8);
									byte wheelBitMask = (byte)(1 << (wheelKey - 1) % 8);
									newKernelRemap.KeyboardOrMouse.UnmappedKeys[(int)wheelByteIndex] |= wheelBitMask;
								}
							}
						}
						else
						{
							Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X2} for mouse unmapping!\n");
						}
					}
					if (controllerProfileInfo.ControllerType.IsSystem() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardSystem)
					{
						if (index <= 255 && IsKeyboardUnmapValid(index))
						{
							if (!string.IsNullOrEmpty(traceWriteTag))
							{
								Tracer.TraceWriteTag(traceWriteTag, "    Unmap                             [Main   ]  Unmap     -> Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - " + controllerBinding.XBBinding.KeyScanCode.Description + "]");
							}
							newKernelRemap.KeyboardOrMouse.UnmappedKeys[(int)byteIndex] |= bitMask;
							unmappingPresent = true;
						}
						else
						{
							Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X2} for system unmapping!\n");
						}
					}
					if (controllerProfileInfo.ControllerType.IsConsumer() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardConsumer)
					{
						// Consumer buttons use their own bitmap, Consumer.UnmappedButtons, and
						// skip the IsKeyboardUnmapValid check that the keyboard and system paths
						// apply.
						if (index <= 255)
						{
							if (!string.IsNullOrEmpty(traceWriteTag))
							{
								Tracer.TraceWriteTag(traceWriteTag, "    Unmap                             [Main   ]  Unmap     -> Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - " + controllerBinding.XBBinding.KeyScanCode.Description + "]");
							}
							newKernelRemap.Consumer.UnmappedButtons[(int)byteIndex] |= bitMask;
							unmappingPresent = true;
						}
						else
						{
							Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X2} for consumer unmapping!\n");
						}
					}
					// On a PS/2 standard keyboard, system and consumer codes arrive through the
					// keyboard bitmap, so they are written to KeyboardOrMouse.UnmappedKeys rather
					// than the consumer array.
					if ((controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardSystem) || (controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardConsumer))
					{
						if (index <= 255 && IsKeyboardUnmapValid(index))
						{
							if (!string.IsNullOrEmpty(traceWriteTag))
							{
								Tracer.TraceWriteTag(traceWriteTag, "    Unmap                             [Main   ]  Unmap     -> Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - " + controllerBinding.XBBinding.KeyScanCode.Description + "]");
							}
							newKernelRemap.KeyboardOrMouse.UnmappedKeys[(int)byteIndex] |= bitMask;
							unmappingPresent = true;
						}
						else
						{
							Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X2} for PS/2 system or consumer unmapping!\n");
						}
					}
				}
			}
		}
		// Axis unmapping applies only to a mouse controller whose directional group as a whole is
		// marked unmapped; in every other case the method ends after the binding loop.
		if (!controllerProfileInfo.ControllerType.IsMouse() || !bindings.MouseDirectionalGroup.IsUnmapped)
		{
			return;
		}
		if (isAdvancedMappingFeatureUnlocked)
		{
			// Bit value 4 is ORed into featureFlags alongside the axis bits, so both are set
			// together or not at all.
			featureFlags |= 4u;
			if (!string.IsNullOrEmpty(traceWriteTag))
			{
				Tracer.TraceWriteTag(traceWriteTag, "    Unmap                             [Main   ]  Unmap     -> Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}]" + " MouseX axis unmapped");
				Tracer.TraceWriteTag(traceWriteTag, "    Unmap                             [Main   ]  Unmap     -> Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}]" + " MouseY axis unmapped");
			}
			// Indices 240–243 span two bytes: 240 is byte 29 mask 0x80, and 241–243 are byte 30
			// masks 0x01–0x04.
			for (byte axisKey = 240; axisKey <= 243; axisKey++)
			{
				byte axisByteIndex = (byte)((axisKey - 1) / 8);
				byte axisBitMask = (byte)(1 << (axisKey - 1) % 8);
				newKernelRemap.KeyboardOrMouse.UnmappedKeys[(int)axisByteIndex] |= axisBitMask;
			}
			unmappingPresent = true;
		}
		else
		{
			// Without the unlocked feature, no axis bits are written; the caller learns this only
			// through skippedAdvancedMapping.
			skippedAdvancedMapping = true;
		}
	}

	/// <summary>
	/// Applies the same category and range rules as the explicit-unmap branch of
	/// PreparePeripheralKernelRemap, but for one scan code. It omits the wheel expansion for index
	/// 250 and leaves unmappingPresent untouched. logText is a prefix that the caller uses to label
	/// the source of the unmap in the trace.
	/// </summary>
	private static void UnmapKeyScanCode(byte controllerIndex, KeyScanCodeV2 keyScanCode, ref BelsaZo.JALRALIA_KERNEL_REMAP kernelRemap, DataModels.ControllerProfileInfo.ControllerProfileInfo controllerProfileInfo, string traceWriteTag, string logText)
	{
		// Invalid scan codes return silently, before any index or mask is computed and without a
		// trace line.
		if (!KeyScanCodeV2.IsValid(keyScanCode))
		{
			return;
		}
		int index = KeyScanCodeV2.GetIndex(keyScanCode);
		byte byteIndex = (byte)((index - 1) / 8);
		byte bitMask = (byte)(1 << (index - 1) % 8);
		// The blocks below are independent ifs, as in PreparePeripheralKernelRemap, so a code
		// matching several categories sets its bit once per matching block; because the writes are
		// ORs, repeats are harmless.
		if (controllerProfileInfo.ControllerType.IsKeyboardStandart() && keyScanCode.IsCategoryKeyboardStandart)
		{
			if (index <= 255 && IsKeyboardUnmapValid(index))
			{
				if (!string.IsNullOrEmpty(traceWriteTag))
				{
					Tracer.TraceWriteTag(traceWriteTag, logText + "AutoUnmap    Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - {keyScanCode.Description}]");
				}
				kernelRemap.KeyboardOrMouse.UnmappedKeys[(int)byteIndex] |= bitMask;
			}
			else
			{
				Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X} for keyboard unmapping!\n");
			}
		}
		if (controllerProfileInfo.ControllerType.IsMouse() && keyScanCode.IsCategoryMouseDigital)
		{
			// The mouse window 248–252 matches the caller's check. A mouse code outside it is
			// traced and skipped rather than clamped.
			if (index >= 248L && index <= 252L)
			{
				if (!string.IsNullOrEmpty(traceWriteTag))
				{
					Tracer.TraceWriteTag(traceWriteTag, logText + "AutoUnmap    Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - {keyScanCode.Description}]");
				}
				kernelRemap.KeyboardOrMouse.UnmappedKeys[(int)byteIndex] |= bitMask;
			}
			else
			{
				Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X} for mouse unmapping!\n");
			}
		}
		if (controllerProfileInfo.ControllerType.IsSystem() && keyScanCode.IsCategoryKeyboardSystem)
		{
			if (index <= 255 && IsKeyboardUnmapValid(index))
			{
				if (!string.IsNullOrEmpty(traceWriteTag))
				{
					Tracer.TraceWriteTag(traceWriteTag, logText + "AutoUnmap    Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - {keyScanCode.Description}]");
				}
				kernelRemap.KeyboardOrMouse.UnmappedKeys[(int)byteIndex] |= bitMask;
			}
			else
			{
				Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X} for system unmapping!\n");
			}
		}
		if (controllerProfileInfo.ControllerType.IsConsumer() && keyScanCode.IsCategoryKeyboardConsumer)
		{
			if (index <= 255)
			{
				if (!string.IsNullOrEmpty(traceWriteTag))
				{
					Tracer.TraceWriteTag(traceWriteTag, logText + "AutoUnmap    Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - {keyScanCode.Description}]");
				}
				// Consumer codes again go to the separate consumer bitmap, checked only against
				// the 255 upper bound.
				kernelRemap.Consumer.UnmappedButtons[(int)byteIndex] |= bitMask;
			}
			else
			{
				Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X} for consumer unmapping!\n");
			}
		}
		if ((controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart() && keyScanCode.IsCategoryKeyboardSystem) || (controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart() && keyScanCode.IsCategoryKeyboardConsumer))
		{
			if (index <= 255 && IsKeyboardUnmapValid(index))
			{
				if (!string.IsNullOrEmpty(traceWriteTag))
				{
					// This PS/2 case labels the trace "Source" instead of "AutoUnmap", but it sets
					// the same keyboard bitmap bit as the other keyboard paths.
					Tracer.TraceWriteTag(traceWriteTag, logText + "Source       Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - {keyScanCode.Description}]");
				}
				kernelRemap.KeyboardOrMouse.UnmappedKeys[(int)byteIndex] |= bitMask;
			}
			else
			{
				Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X} for PS/2 system or consumer unmapping!\n");
			}
		}
	}
}
