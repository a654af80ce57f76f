/*
 * Compiles one controller's per-mode button, trigger and stick remap entries into
 * hardware-triggered macros that drive a virtual gamepad, and appends them to the slot's macro
 * list. Each plain remap entry is read from the profile's Remap table and zeroed, and where it
 * still applies a press/release macro pair takes its place through AddHwMacrosToList. Binding
 * collections for the main mode (modeIndex 0) or shift modes 1 to 4 decide which entries are
 * skipped because a virtual or mask activator already owns the source. Those same bindings also
 * have auto-mapped keys written back into them. After the buttons and sticks, touchpad-finger and
 * two rumble-motor macros are added. The shared ref counters and the macro list advance in the
 * order the macros are added.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;
using BelsaZo;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.MacroCompilers
{
	public static partial class MacroCompiler
	{
		/// <summary>
		/// Returns false on an invalid controller type, index or mode, or when a button or stick
		/// macro cannot be added. It returns true otherwise, having mutated controllerProfile, the
		/// binding collection, slotMacroList and the macro counters through their refs.
		/// </summary>
		private static bool CompileGamepadHardwareToVirtualGamepad(
			ref ControllerProfileInfoCollection[] controllerInfos,
			ref REWASD_CONTROLLER_PROFILE controllerProfile,
			ref MainXBBindingCollection bindingCollection, ref uint macroCounter, int modeIndex,
			ref List<byte[]> slotMacroList,
			ControllerTypeEnum controllerType,
			byte controllerIndex, ref uint currentMacroIndex, ref uint totalMacroSizeError,
			bool controllerAnalogTriggersPresent, bool controllerTouchpadPresent,
			bool isAdvancedMappingFeatureUnlocked, uint featureFlags, string traceWriteTag = ""
		)
		{
			// Controller indices 0 to 14 are accepted, so the 1 << controllerIndex mask below
			// always fits in a ushort. Modes 0 to 4 are accepted: 0 is the main mode and 1 to 4
			// select a shift collection.
			if (controllerType == ControllerTypeEnum.Unknown) return false;
			if (controllerIndex >= 15) return false;
			if (modeIndex > 4) return false;

			if (!controllerType.IsGamepad())
			{
				if (!string.IsNullOrEmpty(traceWriteTag)) Tracer.TraceWriteTag(traceWriteTag, "Compile gamepad hardware to virtual gamepad: invalid controller type");
				Tracer.TraceWrite("Compile gamepad hardware to virtual gamepad: invalid controller type");
				return false;
			}
			// One bit per controller, e.g. index 3 gives hwID 8 (bytes 8, 0) and index 10 gives
			// 1024 (low byte 0, high byte 4).
			ushort hwID = (ushort) (1 << controllerIndex);
			bool isJoyconPairPresent = IsJoyconPair(ref controllerInfos);
			// modeIndex 1 to 4 maps to ShiftXBBindingCollections[modeIndex - 1]; mode 0 uses the
			// main binding collection directly.
			bool isModificatorMode = modeIndex >= 1 && modeIndex <= 4;
			List<GamepadButton> uniqueGamepadButtons;
			string device = "";
			// With a Joy-Con pair the mask buttons of every controller are gathered, otherwise
			// only those bound to this controller index, so a button used as a mask activator on
			// either Joy-Con blocks the plain mapping below.
			if (!isModificatorMode)
			{
				uniqueGamepadButtons = isJoyconPairPresent
					? bindingCollection.MaskBindingCollection.GetAllUniqueGamepadButtons() // All Joy-Cons
					: bindingCollection.MaskBindingCollection.GetAllUniqueGamepadButtons(controllerIndex); // No Joy-Con
			}
			else
			{
				uniqueGamepadButtons = isJoyconPairPresent
					? bindingCollection
						.ShiftXBBindingCollections[modeIndex - 1]
						.MaskBindingCollection.GetAllUniqueGamepadButtons()// All Joy-Cons
					: bindingCollection
						.ShiftXBBindingCollections[modeIndex - 1]
						.MaskBindingCollection.GetAllUniqueGamepadButtons(controllerIndex); // No Joy-Con
			}

			#region Buttons

			// Each of the 32 source slots stores 0 for no remap or 1 to 113 for a destination
			// button index plus one, e.g. Buttons[i] = 5 remaps slot i to button index 4.
			for (int i = 0; i < 32; i++)
			{
				// If there is a valid button press
				if (controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.Buttons[i] > 0 &&
				    controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.Buttons[i] <= 113)
				{
					// The source button comes from the slot index and the destination from the
					// stored value minus one. Both are resolved for this controller type, and a
					// slot that resolves to null on either side is left untouched in the profile.
					GamepadButtonDescription srcGamepadButton = XBUtils.GetGamepadButton((JALRALIA_GAMEPAD_BUTTON) i, controllerType);
					GamepadButtonDescription dstGamepadButton = XBUtils.GetGamepadButton((JALRALIA_GAMEPAD_BUTTON)(controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.Buttons[i] - 1), controllerType);

					if (srcGamepadButton != null && dstGamepadButton != null)
					{
						// A fresh copy of the caller's flags per slot, so flag 4 set for one
						// remapped button does not leak into the next.
						uint keyRemapFlags = featureFlags;

						if (srcGamepadButton.Button != dstGamepadButton.Button)
						{
							// Flag 4 is set when source and destination differ, except for a
							// paddle whose mapping XBUtils does not report as a paddle remap.
							if (!srcGamepadButton.Button.IsAnyPaddle() || (srcGamepadButton.Button.IsAnyPaddle() && XBUtils.IsPaddleRemaped(srcGamepadButton.Button, dstGamepadButton.Button)))
							{
								SetFeatureFlags(ref keyRemapFlags, 4u);
							}
						}

						// Stays true unless the source is claimed by a mask activator or a virtual
						// mapping. False means the plain remap entry is still cleared but no macro
						// replaces it.
						var notVirtual = true;
						// Only identity mappings and non-remapped paddles are checked for
						// activators; a button remapped to a different button always keeps
						// notVirtual true.
						if (srcGamepadButton.Button == dstGamepadButton.Button || (XBUtils.IsPaddle(srcGamepadButton) && !XBUtils.IsPaddleRemaped(srcGamepadButton, dstGamepadButton)))
						{
							var isMaskActivatorGamepadPresent = false;
							if (uniqueGamepadButtons != null)
							{
								// A source button that appears among the mode's mask buttons is
								// treated as a mask activator, and the hardware press is left to
								// the mask rather than copied to the virtual pad.
								isMaskActivatorGamepadPresent = uniqueGamepadButtons.Exists(x => x == srcGamepadButton.Button);
								if (isMaskActivatorGamepadPresent)
								{
									notVirtual = false;
								}
							}

							XBBinding bindingSrcMain = bindingCollection.TryGetValue(srcGamepadButton.Button);
							var isSrcVirtualMappingPresent = false;
							if (bindingSrcMain != null)
							{
								if (bindingSrcMain.IsAnyActivatorVirtualMappingPresent)
								{
									isSrcVirtualMappingPresent = true;
								}
								else if (!isModificatorMode)
								{
									// Mask-only auto-mapping in the main mode just flags the
									// binding; no MappedKey is assigned here, unlike the
									// virtual-mapping case below.
									if (isMaskActivatorGamepadPresent)
									{
										bindingSrcMain.SingleActivator.AutoMapFlagForCompiler = true; // For XB editor widget
									}
								}
							}

							if (!isModificatorMode)
							{
								if (isSrcVirtualMappingPresent)
								{
									notVirtual = false;
									if (bindingSrcMain != null)
									{
										// When the single activator's virtual mapping, apart from
										// rumble, is empty, it receives the source button's own
										// gamepad scan code, so the button keeps its pass-through
										// role inside the activator.
										if (!bindingSrcMain.SingleActivator.IsVirtualMappingPresentSkipRumble)
										{
											GamepadButton gamepadButton = srcGamepadButton.Button;
											// For a paddle the scan code comes from the
											// destination button, so a paddle mapped to A
											// auto-maps to A rather than to the paddle itself.
											if (XBUtils.IsPaddle(srcGamepadButton)) gamepadButton = dstGamepadButton.Button;
											var keyScanCode = KeyScanCodeV2.FindKeyScanCodeByGamepadButton(gamepadButton);
											// FindKeyScanCodeByGamepadButton may return a
											// non-gamepad code; only gamepad codes are written to
											// MappedKey.
											if (keyScanCode.IsGamepad)
											{
												bindingSrcMain.SingleActivator.MappedKey = keyScanCode;
												bindingSrcMain.SingleActivator.AutoMapFlagForCompiler = true; // For XB editor widget
												if (!string.IsNullOrEmpty(traceWriteTag))
												{
													Tracer.TraceWriteTag(traceWriteTag, "    Activator  [hidden - activators]  [Main   ]  " +
													                                    $"AutoMap      Gamepad [{controllerType.GetLetter()} {controllerIndex}: " +
													                                    $"{GetGamepadButtonDescriptionForTrace((JALRALIA_GAMEPAD_BUTTON) XBUtils.GetGamepadButtonIndex(srcGamepadButton.Button, controllerType), controllerType)}]  ");
												}
											}
										}
									}
								}
							}
							else
							{
								var isModificatorVirtualMappingPresent = false;
								var modificatorDoNotInheritForSingleActivator = false;
								XBBinding shiftModeBindingCollection = bindingCollection.ShiftXBBindingCollections[modeIndex - 1]
									.TryGetValue(srcGamepadButton.Button);
								if (shiftModeBindingCollection != null)
								{
									// A shift-mode single activator whose one key is flagged
									// DoNotInherit blocks both inheritance of the main virtual
									// mapping and treating the shift binding as a virtual mapping.
									modificatorDoNotInheritForSingleActivator = shiftModeBindingCollection.SingleActivator.IsOneKeyVirtualMappingPresent && shiftModeBindingCollection.SingleActivator.MappedKey != null && shiftModeBindingCollection.SingleActivator.MappedKey.IsDoNotInherit;

									// Any activator with a virtual mapping counts here, but only
									// the single activator can receive the auto-mapped scan code,
									// and only while its own mapping apart from rumble is empty.
									if (shiftModeBindingCollection.IsAnyActivatorVirtualMappingPresent && !modificatorDoNotInheritForSingleActivator)
									{
										isModificatorVirtualMappingPresent = true;

										if (!shiftModeBindingCollection.SingleActivator.IsVirtualMappingPresentSkipRumble)
										{
											GamepadButton gamepadButton = srcGamepadButton.Button;
											if (XBUtils.IsPaddle(srcGamepadButton)) gamepadButton = dstGamepadButton.Button;
											var keyScanCode = KeyScanCodeV2.FindKeyScanCodeByGamepadButton(gamepadButton);
											if (keyScanCode.IsGamepad)
											{
												shiftModeBindingCollection.SingleActivator.MappedKey = keyScanCode;
												shiftModeBindingCollection.SingleActivator.AutoMapFlagForCompiler = true; // For XB editor widget
												if (!string.IsNullOrEmpty(traceWriteTag))
												{
													Tracer.TraceWriteTag(traceWriteTag,
														$"    Activator  [hidden - activators]  [Shift {modeIndex}]  " +
														$"AutoMap      Gamepad [{controllerType.GetLetter()} {controllerIndex}: " +
														$"{GetGamepadButtonDescriptionForTrace((JALRALIA_GAMEPAD_BUTTON) XBUtils.GetGamepadButtonIndex(srcGamepadButton.Button, controllerType), controllerType)}]  ");
												}
											}
										}
									}
								}

								// Example: main binding virtual, shift binding empty, no
								// DoNotInherit: isSrcVirtualMappingPresent alone clears
								// notVirtual, so the shift mode inherits the main virtual mapping.
								if (!modificatorDoNotInheritForSingleActivator && (isModificatorVirtualMappingPresent || isSrcVirtualMappingPresent))
								{
									notVirtual = false;
								}

								// This condition is the complement of the one above, so exactly
								// one of the two branches runs. Here nothing virtual owns the
								// button, and a mask activator with an existing shift binding gets
								// the button auto-mapped to itself.
								if (modificatorDoNotInheritForSingleActivator || (!isModificatorVirtualMappingPresent && !isSrcVirtualMappingPresent))
								{
									if (isMaskActivatorGamepadPresent && shiftModeBindingCollection != null)
									{
										GamepadButton gamepadButton = srcGamepadButton.Button;
										if (XBUtils.IsPaddle(srcGamepadButton)) gamepadButton = dstGamepadButton.Button;
										var keyScanCode = KeyScanCodeV2.FindKeyScanCodeByGamepadButton(gamepadButton);
										if (keyScanCode.IsGamepad)
										{
											shiftModeBindingCollection.SingleActivator.MappedKey = keyScanCode;
											shiftModeBindingCollection.SingleActivator.AutoMapFlagForCompiler = true; // For XB editor widget
											if (!string.IsNullOrEmpty(traceWriteTag))
											{
												Tracer.TraceWriteTag(traceWriteTag, $"    Activator  [hidden - masks]       [Shift {modeIndex}]  " +
												                                    $"AutoMap      Gamepad [{controllerType.GetLetter()} {controllerIndex}: " +
												                                    $"{GetGamepadButtonDescriptionForTrace((JALRALIA_GAMEPAD_BUTTON) XBUtils.GetGamepadButtonIndex(srcGamepadButton.Button, controllerType), controllerType)}]  ");
											}
										}
									}
								}
							}
						}

						if (controllerAnalogTriggersPresent)
						{
							if (srcGamepadButton.Button == GamepadButton.BTN_LEFT_TRIGGER || srcGamepadButton.Button == GamepadButton.BTN_RIGHT_TRIGGER)
							{
								if ((dstGamepadButton.Button == GamepadButton.BTN_LEFT_TRIGGER) ||
								    (dstGamepadButton.Button == GamepadButton.BTN_RIGHT_TRIGGER))
								{
									// The remap entry and the source trigger's analog value are
									// zeroed and the buttons and triggers flags set before the
									// virtual check, so even a skipped trigger leaves no plain
									// remap behind.
									controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.Buttons[i] = 0;
									SetRemapFlagButtons(ref controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.Flags);
									SetRemapFlagTriggers(ref controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.Flags);

									// A zero in either command means no macro is emitted; both are
									// non-zero only when source and destination are each a left or
									// right trigger, which the enclosing checks already guarantee.
									byte hwCommand = 0; // From
									byte digitalCommand = 0; // To
									byte trigger = 0;

									if (srcGamepadButton.Button == GamepadButton.BTN_LEFT_TRIGGER)
									{
										trigger = (int) DISC_SOFT_GAMEPAD_TRIGGER.DS_GAMEPAD_TRIGGER_LEFT;
										hwCommand = (byte) REWASD_MACRO_COMMAND.REWASD_MACRO_HW_PRESS_TRIGGER_LEFT;
										controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.LeftTrigger = 0; // Reset
									}

									if (srcGamepadButton.Button == GamepadButton.BTN_RIGHT_TRIGGER)
									{
										trigger = (int) DISC_SOFT_GAMEPAD_TRIGGER.DS_GAMEPAD_TRIGGER_RIGHT;
										hwCommand = (byte) REWASD_MACRO_COMMAND.REWASD_MACRO_HW_PRESS_TRIGGER_RIGHT;
										controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.RightTrigger = 0; // Reset
									}

									// Skipping here only omits the macro; the zeroing above has
									// already taken effect for this slot.
									if (!notVirtual)
									{
										// This trigger has a virtual activator - skip this trigger
										continue;
									}

									// The destination selects which virtual trigger is set
									// digitally, independent of the source, so left-to-right swaps
									// work, e.g. source left and destination right give the left
									// hardware command with the right set-digital command.
									if (dstGamepadButton.Button == GamepadButton.BTN_LEFT_TRIGGER)
									{
										digitalCommand = (byte) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_LEFT_TRIGGER_SET_DIGITAL;
									}

									if (dstGamepadButton.Button == GamepadButton.BTN_RIGHT_TRIGGER)
									{
										digitalCommand = (byte) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_RIGHT_TRIGGER_SET_DIGITAL;
									}

									if (hwCommand != 0 && digitalCommand != 0)
									{
										// A single-item condition keyed on the source button; the
										// controller index list uses the same 1 << controllerIndex
										// bit as hwID.
										var maskItemCollection = new MaskItemConditionCollection(null);

										maskItemCollection[0].GamepadButton = srcGamepadButton.Button;
										maskItemCollection[0].ControllerFamily = ControllerFamily.Gamepad;
										List<ControllerTypeEnum> controllerTypeEnums = new List<ControllerTypeEnum>() {controllerType};
										List<int> controllerIndices = new List<int>() {1 << controllerIndex};

										var conditions = maskItemCollection.GetRelevantItemsCollection().ToList();

										// The press macro carries the mask conditions, while the
										// release macro is built only from the digital command and
										// trigger.
										byte[] macroPressed = VirtualTriggerPressWithMask(hwID, ref conditions, ref controllerTypeEnums, ref controllerIndices, hwCommand, digitalCommand, trigger);
										byte[] macroReleased = VirtualTriggerRelease(digitalCommand, trigger);

										if (XBUtils.IsGamepadButtonIndexValid(srcGamepadButton.Button, controllerType))
										{
											// The hardware trigger number is the
											// controller-specific button index plus one, e.g.
											// index 7 gives trigger 8; if the index is invalid no
											// macro is added although the entry is already
											// cleared.
											ushort hwTrigger = (ushort) (XBUtils.GetGamepadButtonIndex(srcGamepadButton.Button, controllerType) + 1);
											device = "";

											// A failure aborts the whole compilation with false;
											// counters and the list may already hold the macros
											// added earlier in this call.
											if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref macroPressed, ref macroReleased, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, hwTrigger, hwID, 0, 0, 0, 0, 0, 0, 161, 0, 0, keyRemapFlags, device + "(HwToVirtualGamepad)"))
											{
												Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!");
												return false;
											}
										}

									}

									// A handled trigger pair must not fall into the digital-button
									// path below, which would add a second macro for the same
									// slot.
									continue;
								}
							}
						}

						// Only destinations with an Xbox 360 virtual button are converted; other
						// slots keep their Buttons[i] value in the plain remap table.
						if (XBUtils.IsVirtualGamepadButtonValid(dstGamepadButton.Button, VirtualGamepadType.Xbox360))
						{
							controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.Buttons[i] = 0;
							SetRemapFlagButtons(ref controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.Flags);
							// When a virtual or mask activator owns the button, the entry is still
							// cleared, so the hardware button produces nothing here and the
							// activator's own macros handle it.
							if (notVirtual)
							{
								// The virtual button code is taken from the destination, while the
								// mask condition and hardware trigger use the source, which is how
								// A-to-B remaps are expressed.
								byte hwCopy = XBUtils.GetVirtualGamepadButton(dstGamepadButton.Button, VirtualGamepadType.Xbox360);
								var maskItemCollection = new MaskItemConditionCollection(null);

								maskItemCollection[0].GamepadButton = srcGamepadButton.Button;
								maskItemCollection[0].ControllerFamily = ControllerFamily.Gamepad;
								List<ControllerTypeEnum> controllerTypeEnums = new List<ControllerTypeEnum>() {controllerType};
								List<int> controllerIndices = new List<int>() {1 << controllerIndex};

								var conditions = maskItemCollection.GetRelevantItemsCollection().ToList();

								// An empty or null template means nothing is added for this slot
								// even though the remap entry has been cleared.
								var macroPressed = VirtualDigitalButtonPressTemplateWithMask(ref conditions, ref controllerTypeEnums, ref controllerIndices, hwCopy, false);

								// A one-byte release buffer is passed because this press template
								// has no separate release steps of its own.
								var macroReleased = new byte[1];

								// Check integrity
								if (macroPressed != null && macroPressed.Length > 0)
								{
									if (XBUtils.IsGamepadButtonIndexValid(srcGamepadButton.Button, controllerType))
									{
										ushort hwTrigger = (ushort) (XBUtils.GetGamepadButtonIndex(srcGamepadButton.Button, controllerType) + 1);
										device = "";

										if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref macroPressed, ref macroReleased, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, hwTrigger, hwID, 0, 0, 0, 0, 0, 0, 161, 0, 0, keyRemapFlags, device + "(HwToVirtualGamepad)"))
										{
											Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!");
											return false;
										}
									}
								}

							}
						}
					}
				}
			}

			#endregion

			#region Sticks

			// Left stick
			byte actualLeftStickX = controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.LeftStickX;
			byte actualLeftStickY = controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.LeftStickY;

			// Right stick
			byte actualRightStickX = controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.RightStickX;
			byte actualRightStickY = controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.RightStickY;

			// Both curves are read up front because a stick remapped to the opposite virtual stick
			// uses that stick's curve, not its own.
			JALRALIA_GAMEPAD_STICK_DEFLECTION leftStickDeflection =
				controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.LeftStickCurve;
			JALRALIA_GAMEPAD_STICK_DEFLECTION rightStickDeflection =
				controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.RightStickCurve;

			// In the main mode any direction of the left-stick group with a virtual mapping counts
			// as an activator.
			bool hasActivatorsOnLeftDirectionalGroup = false;
			if (modeIndex == 0)
			{
				hasActivatorsOnLeftDirectionalGroup = bindingCollection.LeftStickDirectionalGroup.IsAnyDirectionVirtualMappingPresent;
			}

			if (modeIndex > 0)
			{
				// Shift modes beyond the collection count leave the flag false, which makes the
				// stick convert as if no activators existed.
				if (modeIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count)
				{
					ShiftXBBindingCollection bindingCollectionModeCurrent = bindingCollection.ShiftXBBindingCollections[modeIndex - 1];
					// Despite the prefix, these read the main-mode group; they record whether the
					// main mode has a one-key mapping per direction that the shift mode could
					// inherit.
					var isAtLeastOneModificatorActivatorUpPresent =
						bindingCollection.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent;
					var isAtLeastOneModificatorActivatorDownPresent =
						bindingCollection.LeftStickDirectionalGroup.DownDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent;
					var isAtLeastOneModificatorActivatorLeftPresent =
						bindingCollection.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent;
					var isAtLeastOneModificatorActivatorRightPresent =
						bindingCollection.LeftStickDirectionalGroup.RightDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent;

					var modificatorUpPresent = false;
					var modificatorDownPresent = false;
					var modificatorLeftPresent = false;
					var modificatorRightPresent = false;
					// Per direction: a non-DoNotInherit one-key mapping in the shift mode counts.
					// If the main mode has one, a shift mapping flagged DoNotInherit cancels it,
					// and an absent shift mapping inherits it. Example: main Up mapped, shift Up
					// empty gives modificatorUpPresent = true.
					if (bindingCollectionModeCurrent.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent &&
					    bindingCollectionModeCurrent.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey != null &&
					    !bindingCollectionModeCurrent.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
					{
						modificatorUpPresent = true;
					}

					if (isAtLeastOneModificatorActivatorUpPresent)
					{
						if (bindingCollectionModeCurrent.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent)
						{
							if (bindingCollectionModeCurrent.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey != null &&
							    bindingCollectionModeCurrent.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
							{
								modificatorUpPresent = false;
							}
						}
						else
						{
							modificatorUpPresent = true;
						}
					}

					if (bindingCollectionModeCurrent.LeftStickDirectionalGroup.DownDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent &&
					    bindingCollectionModeCurrent.LeftStickDirectionalGroup.DownDirectionValue.SingleActivator.MappedKey != null &&
					    !bindingCollectionModeCurrent.LeftStickDirectionalGroup.DownDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
					{
						modificatorDownPresent = true;
					}

					if (isAtLeastOneModificatorActivatorDownPresent)
					{
						if (bindingCollectionModeCurrent.LeftStickDirectionalGroup.DownDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent)
						{
							if (bindingCollectionModeCurrent.LeftStickDirectionalGroup.DownDirectionValue.SingleActivator.MappedKey != null &&
							    bindingCollectionModeCurrent.LeftStickDirectionalGroup.DownDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
							{
								modificatorDownPresent = false;
							}
						}
						else
						{
							modificatorDownPresent = true;
						}
					}

					if (bindingCollectionModeCurrent.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent &&
					    bindingCollectionModeCurrent.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey != null &&
					    !bindingCollectionModeCurrent.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
					{
						modificatorLeftPresent = true;
					}

					if (isAtLeastOneModificatorActivatorLeftPresent)
					{
						if (bindingCollectionModeCurrent.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent)
						{
							if (bindingCollectionModeCurrent.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey != null &&
							    bindingCollectionModeCurrent.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
							{
								modificatorLeftPresent = false;
							}
						}
						else
						{
							modificatorLeftPresent = true;
						}
					}

					if (bindingCollectionModeCurrent.LeftStickDirectionalGroup.RightDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent &&
					    bindingCollectionModeCurrent.LeftStickDirectionalGroup.RightDirectionValue.SingleActivator.MappedKey != null &&
					    !bindingCollectionModeCurrent.LeftStickDirectionalGroup.RightDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
					{
						modificatorRightPresent = true;
					}

					if (isAtLeastOneModificatorActivatorRightPresent)
					{
						if (bindingCollectionModeCurrent.LeftStickDirectionalGroup.RightDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent)
						{
							if (bindingCollectionModeCurrent.LeftStickDirectionalGroup.RightDirectionValue.SingleActivator.MappedKey != null &&
							    bindingCollectionModeCurrent.LeftStickDirectionalGroup.RightDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
							{
								modificatorRightPresent = false;
							}
						}
						else
						{
							modificatorRightPresent = true;
						}
					}

					// One direction is enough to mark the whole left-stick group as having
					// activators.
					if (modificatorUpPresent || modificatorDownPresent || modificatorLeftPresent || modificatorRightPresent)
					{
						hasActivatorsOnLeftDirectionalGroup = true;
					}
				}
			}

			// Any X/Y pair other than exactly 35 and 36 counts as enabled; the same pair test
			// decides feature flag 4 below.
			var isLeftStickEnabled = actualLeftStickX != 35 ||
			                         actualLeftStickY != 36;
			// This reduces to: convert unless the pair is exactly 35/36 and a directional-group
			// activator exists, in which case the activators keep the stick.
			var leftStickMappedToDirectionalGroup = isLeftStickEnabled || !isLeftStickEnabled && !hasActivatorsOnLeftDirectionalGroup;
			// A zero in either axis means the left stick has no remap entry and no stick macro is
			// added.
			if (actualLeftStickX != 0 && actualLeftStickY != 0)
			{
				if (leftStickMappedToDirectionalGroup)
				{
					uint keyRemapFlags = featureFlags;
					if (actualLeftStickX != 35 ||
					    actualLeftStickY != 36)
					{
						SetFeatureFlags(ref keyRemapFlags, 4u);
					}
					// Zeroed here and again unconditionally after both sticks, so both paths leave
					// the plain stick remap empty.
					controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.LeftStickX = 0;
					controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.LeftStickY = 0;
					SetRemapFlagSticks(ref controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.Flags);

					bool isInvertedX = false;
					bool isInvertedY = false;

					// Three-byte command headers carry hwID split into low and high bytes, e.g.
					// controller 10 gives 0x00 then 0x04.
					var hwIndex = new byte[]
					{
						(int) REWASD_MACRO_COMMAND.REWASD_MACRO_HW_PRESS_BUTTON_INDEX, (byte) (hwID % 256),
						(byte) (hwID / 256)
					};
					var icfirst = new byte[]
					{
						(int) REWASD_MACRO_COMMAND.REWASD_MACRO_IC_FIRST, (byte) (hwID % 256), (byte) (hwID / 256)
					};
					var iclastN = new byte[]
					{
						(int) REWASD_MACRO_COMMAND.REWASD_MACRO_IC_LAST_NUMBER, (byte) (hwID % 256), (byte) (hwID / 256)
					};

					// Defaults copy the left stick to itself with the left curve; the checks below
					// may swap an axis to the right virtual stick or invert it.
					byte xCopyCommand = (int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_LEFT_STICK_X;
					byte yCopyCommand = (int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_LEFT_STICK_Y;
					JALRALIA_GAMEPAD_STICK_DEFLECTION bindingStickDeflection = leftStickDeflection;

					// X: 39 inverts left X, 37 copies to right X, 41 copies to right X inverted;
					// any other value keeps left X uninverted.
					if (actualLeftStickX == 39)
					{
						isInvertedX = true;
					}
					else if (actualLeftStickX == 37)
					{
						xCopyCommand = (int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_RIGHT_STICK_X;
						bindingStickDeflection = rightStickDeflection;
					}
					else if (actualLeftStickX == 41)
					{
						xCopyCommand = (int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_RIGHT_STICK_X;
						bindingStickDeflection = rightStickDeflection;
						isInvertedX = true;
					}

					// Y: 40 inverts, 38 copies to right Y, 42 copies to right Y inverted. Y
					// assignments run last and win the curve, e.g. X = 37 with Y = 36 uses the
					// right curve, set by X.
					if (actualLeftStickY == 40)
					{
						isInvertedY = true;
					}
					else if (actualLeftStickY == 38)
					{
						yCopyCommand = (int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_RIGHT_STICK_Y;
						bindingStickDeflection = rightStickDeflection;
					}
					else if (actualLeftStickY == 42)
					{
						yCopyCommand = (int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_RIGHT_STICK_Y;
						bindingStickDeflection = rightStickDeflection;
						isInvertedY = true;
					}

					byte xStickRelativeSetAxis;
					byte xStickRelativeSetOffsetAxis;
					byte yStickRelativeSetAxis;
					byte yStickRelativeSetOffsetAxis;

					if (!string.IsNullOrEmpty(traceWriteTag))
					{
						if (modeIndex == 0)
						{
							var trace = "    Virtual                           [Main   ]  ";
							// The trace names the target stick from the X command alone, so a
							// mixed X/Y mapping is reported by its X axis.
							var virtualStickName = xCopyCommand == (int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_LEFT_STICK_X ? "Virtual LeftStick" : "Virtual RightStick";
							Tracer.TraceWriteTag(traceWriteTag, trace + "Virtual   -> " + $"Gamepad [{controllerType.GetLetter()} {controllerIndex}] LeftStick to " + virtualStickName);
						}
					}

					// The global and local relative-axis variables are derived from the final copy
					// commands, so a swapped axis uses the other stick's variables.
					xStickRelativeSetAxis = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)xCopyCommand);
					xStickRelativeSetOffsetAxis = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)xCopyCommand);
					yStickRelativeSetAxis = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)yCopyCommand);
					yStickRelativeSetOffsetAxis = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)yCopyCommand);

					// Press and release are built with the same commands and axis variables so
					// release resets exactly what press set.
					var macroPressed = VirtualStickPress(hwIndex, icfirst, iclastN,
						xCopyCommand, yCopyCommand,
						xStickRelativeSetAxis, xStickRelativeSetOffsetAxis,
						yStickRelativeSetAxis, yStickRelativeSetOffsetAxis,
						bindingStickDeflection,
						isInvertedX, isInvertedY,
						6);

					var macroReleased = VirtualStickRelease(
						xCopyCommand, yCopyCommand,
						xStickRelativeSetAxis, xStickRelativeSetOffsetAxis,
						yStickRelativeSetAxis, yStickRelativeSetOffsetAxis,
						6);


					device = "";

					// The left stick is registered under hardware trigger 33 and the right stick
					// under 41. A failure aborts with false after any earlier macros were already
					// added.
					if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref macroPressed, ref macroReleased, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 33, hwID, 0, 0, 0, 0, 0, 0, 161, 0, 4, keyRemapFlags, device + "(HwToVirtualGamepad)"))
					{
						Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!");
						return false;
					}
				}
			}

			// The right stick repeats the left-stick logic with mirrored values; only the group,
			// the default pair 37/38 and the swap codes differ.
			var hasActivatorsOnRightDirectionalGroup = false;
			if (modeIndex == 0)
			{
				hasActivatorsOnRightDirectionalGroup = bindingCollection.RightStickDirectionalGroup.IsAnyDirectionVirtualMappingPresent;
			}

			if (modeIndex > 0)
			{
				if (modeIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count)
				{
					ShiftXBBindingCollection bindingCollectionModeCurrent = bindingCollection.ShiftXBBindingCollections[modeIndex - 1];
					var isAtLeastOneModificatorActivatorUpPresent =
						bindingCollection.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent;
					var isAtLeastOneModificatorActivatorDownPresent =
						bindingCollection.RightStickDirectionalGroup.DownDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent;
					var isAtLeastOneModificatorActivatorLeftPresent =
						bindingCollection.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent;
					var isAtLeastOneModificatorActivatorRightPresent =
						bindingCollection.RightStickDirectionalGroup.RightDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent;

					var modificatorUpPresent = false;
					var modificatorDownPresent = false;
					var modificatorLeftPresent = false;
					var modificatorRightPresent = false;
					if (bindingCollectionModeCurrent.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent &&
					    bindingCollectionModeCurrent.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey != null &&
					    !bindingCollectionModeCurrent.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
					{
						modificatorUpPresent = true;
					}

					if (isAtLeastOneModificatorActivatorUpPresent)
					{
						if (bindingCollectionModeCurrent.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent)
						{
							if (bindingCollectionModeCurrent.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey != null &&
							    bindingCollectionModeCurrent.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
							{
								modificatorUpPresent = false;
							}
						}
						else
						{
							modificatorUpPresent = true;
						}
					}

					if (bindingCollectionModeCurrent.RightStickDirectionalGroup.DownDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent &&
					    bindingCollectionModeCurrent.RightStickDirectionalGroup.DownDirectionValue.SingleActivator.MappedKey != null &&
					    !bindingCollectionModeCurrent.RightStickDirectionalGroup.DownDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
					{
						modificatorDownPresent = true;
					}

					if (isAtLeastOneModificatorActivatorDownPresent)
					{
						if (bindingCollectionModeCurrent.RightStickDirectionalGroup.DownDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent)
						{
							if (bindingCollectionModeCurrent.RightStickDirectionalGroup.DownDirectionValue.SingleActivator.MappedKey != null &&
							    bindingCollectionModeCurrent.RightStickDirectionalGroup.DownDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
							{
								modificatorDownPresent = false;
							}
						}
						else
						{
							modificatorDownPresent = true;
						}
					}

					if (bindingCollectionModeCurrent.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent &&
					    bindingCollectionModeCurrent.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey != null &&
					    !bindingCollectionModeCurrent.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
					{
						modificatorLeftPresent = true;
					}

					if (isAtLeastOneModificatorActivatorLeftPresent)
					{
						if (bindingCollectionModeCurrent.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent)
						{
							if (bindingCollectionModeCurrent.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey != null &&
							    bindingCollectionModeCurrent.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
							{
								modificatorLeftPresent = false;
							}
						}
						else
						{
							modificatorLeftPresent = true;
						}
					}

					if (bindingCollectionModeCurrent.RightStickDirectionalGroup.RightDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent &&
					    bindingCollectionModeCurrent.RightStickDirectionalGroup.RightDirectionValue.SingleActivator.MappedKey != null &&
					    !bindingCollectionModeCurrent.RightStickDirectionalGroup.RightDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
					{
						modificatorRightPresent = true;
					}

					if (isAtLeastOneModificatorActivatorRightPresent)
					{
						if (bindingCollectionModeCurrent.RightStickDirectionalGroup.RightDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent)
						{
							if (bindingCollectionModeCurrent.RightStickDirectionalGroup.RightDirectionValue.SingleActivator.MappedKey != null &&
							    bindingCollectionModeCurrent.RightStickDirectionalGroup.RightDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
							{
								modificatorRightPresent = false;
							}
						}
						else
						{
							modificatorRightPresent = true;
						}
					}

					if (modificatorUpPresent || modificatorDownPresent || modificatorLeftPresent || modificatorRightPresent)
					{
						hasActivatorsOnRightDirectionalGroup = true;
					}
				}
			}


			// Any X/Y pair other than exactly 37 and 38 counts as enabled and sets feature flag 4
			// below.
			var isRightStickEnabled = actualRightStickX != 37 ||
			                          actualRightStickY != 38;
			var rightStickMappedToDirectionalGroup = isRightStickEnabled || !isRightStickEnabled && !hasActivatorsOnRightDirectionalGroup;
			if (actualRightStickX != 0 && actualRightStickY != 0)
			{
				if (rightStickMappedToDirectionalGroup)
				{
					uint keyRemapFlags = featureFlags;
					if (actualRightStickX != 37 ||
					    actualRightStickY != 38)
					{
						SetFeatureFlags(ref keyRemapFlags, 4u);
					}

					controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.RightStickX = 0;
					controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.RightStickY = 0;
					SetRemapFlagSticks(ref controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.Flags);

					bool isInvertedX = false;
					bool isInvertedY = false;

					// The same three-byte layout as the left stick, with literal command bytes
					// instead of enum names, followed by hwID in low/high order.
					var hwIndex = new byte[]
					{
						28, (byte) (hwID % 256),
						(byte) (hwID / 256)
					};
					var icfirst = new byte[]
					{
						26, (byte) (hwID % 256), (byte) (hwID / 256)
					};
					var iclastN = new byte[]
					{
						27, (byte) (hwID % 256), (byte) (hwID / 256)
					};

					byte xCopyCommand = (int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_RIGHT_STICK_X;
					byte yCopyCommand = (int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_RIGHT_STICK_Y;

					JALRALIA_GAMEPAD_STICK_DEFLECTION bindingStickDeflection = rightStickDeflection;
					// X: 41 inverts right X, 35 copies to left X, 39 copies to left X inverted. Y
					// below: 42 inverts, 36 copies to left Y, 40 copies to left Y inverted; the Y
					// choice wins the curve.
					if (actualRightStickX == 41)
					{
						isInvertedX = true;
					}
					else if (actualRightStickX == 35)
					{
						xCopyCommand = (int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_LEFT_STICK_X;
						bindingStickDeflection = leftStickDeflection;
					}
					else if (actualRightStickX == 39)
					{
						xCopyCommand = (int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_LEFT_STICK_X;
						bindingStickDeflection = leftStickDeflection;
						isInvertedX = true;
					}

					if (actualRightStickY == 42)
					{
						isInvertedY = true;
					}
					else if (actualRightStickY == 36)
					{
						yCopyCommand = (int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_LEFT_STICK_Y;
						bindingStickDeflection = leftStickDeflection;
					}
					else if (actualRightStickY == 40)
					{
						yCopyCommand = (int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_LEFT_STICK_Y;
						bindingStickDeflection = leftStickDeflection;
						isInvertedY = true;
					}

					byte xStickRelativeSetAxis;
					byte xStickRelativeSetOffsetAxis;
					byte yStickRelativeSetAxis;
					byte yStickRelativeSetOffsetAxis;

					if (!string.IsNullOrEmpty(traceWriteTag))
					{
						if (modeIndex == 0)
						{
							var trace = "    Virtual                           [Main   ]  ";
							// As for the left stick, the target name follows only the X command.
							var virtualStickName = xCopyCommand == (int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_RIGHT_STICK_X ? "Virtual RightStick" : "Virtual LeftStick";
							Tracer.TraceWriteTag(traceWriteTag, trace + "Virtual   -> " + $"Gamepad [{controllerType.GetLetter()} {controllerIndex}] RightStick to " + virtualStickName);
						}
					}

					xStickRelativeSetAxis = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)xCopyCommand);
					xStickRelativeSetOffsetAxis = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)xCopyCommand);
					yStickRelativeSetAxis = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)yCopyCommand);
					yStickRelativeSetOffsetAxis = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)yCopyCommand);

					var macroPressed = VirtualStickPress(hwIndex, icfirst, iclastN,
						xCopyCommand, yCopyCommand,
						xStickRelativeSetAxis, xStickRelativeSetOffsetAxis,
						yStickRelativeSetAxis, yStickRelativeSetOffsetAxis,
						bindingStickDeflection,
						isInvertedX, isInvertedY,
						7);

					var macroReleased = VirtualStickRelease(
						xCopyCommand, yCopyCommand,
						xStickRelativeSetAxis, xStickRelativeSetOffsetAxis,
						yStickRelativeSetAxis, yStickRelativeSetOffsetAxis,
						7);

					device = "";

					if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref macroPressed, ref macroReleased, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 41, hwID, 0, 0, 0, 0, 0, 0, 161, 0, 4, keyRemapFlags, device + "(HwToVirtualGamepad)"))
					{
						Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!");
						return false;
					}
				}
			}

			#endregion

			// Remove activator stick keys (Left & Right) AFTER macros added
			controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.LeftStickX = 0;
			controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.LeftStickY = 0;
			controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.RightStickX = 0;
			controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.RightStickY = 0;
			// Whether or not a stick macro was added, all four axis entries end at zero, so stick
			// remaps left to activators are dropped from the plain table too.
			SetRemapFlagSticks(ref controllerProfile.Remap[controllerIndex, modeIndex].Gamepad.Flags);

			// Decides whether touchpad emulation is skipped: it is skipped only when the main mode
			// has all four paddle bindings and all are unmapped, or the shift mode yields that
			// state.
			var isFourPaddlesUnmapped = false;
			XBBinding binding_lup = bindingCollection.TryGetValue(GamepadButton.BTN_LEFT_UPPER_PADDLE);
			XBBinding binding_llp = bindingCollection.TryGetValue(GamepadButton.BTN_LEFT_LOWER_PADDLE);
			XBBinding binding_rup = bindingCollection.TryGetValue(GamepadButton.BTN_RIGHT_UPPER_PADDLE);
			XBBinding binding_rlp = bindingCollection.TryGetValue(GamepadButton.BTN_RIGHT_LOWER_PADDLE);

			if (binding_lup != null && binding_llp != null && binding_rup != null && binding_rlp != null)
			{
				if (!isModificatorMode)
				{
					if (binding_lup.IsUnmapped && binding_llp.IsUnmapped && binding_rup.IsUnmapped && binding_rlp.IsUnmapped)
					{
						isFourPaddlesUnmapped = true;
					}
				}
				else
				{
					// A shift mode counts as unmapped when its own four paddles are unmapped, or
					// when none of them is remapped or unmapped there while all four main bindings
					// are unmapped, so the shift mode inherits the main state.
					XBBinding binding_lup_mode = bindingCollection.ShiftXBBindingCollections[modeIndex - 1].TryGetValue(GamepadButton.BTN_LEFT_UPPER_PADDLE);
					XBBinding binding_llp_mode = bindingCollection.ShiftXBBindingCollections[modeIndex - 1].TryGetValue(GamepadButton.BTN_LEFT_LOWER_PADDLE);
					XBBinding binding_rup_mode = bindingCollection.ShiftXBBindingCollections[modeIndex - 1].TryGetValue(GamepadButton.BTN_RIGHT_UPPER_PADDLE);
					XBBinding binding_rlp_mode = bindingCollection.ShiftXBBindingCollections[modeIndex - 1].TryGetValue(GamepadButton.BTN_RIGHT_LOWER_PADDLE);

					if (binding_lup_mode != null && binding_llp_mode != null && binding_rup_mode != null && binding_rlp_mode != null)
					{
						if (binding_lup_mode.IsUnmapped && binding_llp_mode.IsUnmapped && binding_rup_mode.IsUnmapped && binding_rlp_mode.IsUnmapped)
						{
							isFourPaddlesUnmapped = true;
						}
						else
						{
							// Check non modificator modes
							if (!binding_lup_mode.IsRemapedOrUnmapped && binding_lup.IsUnmapped &&
							    !binding_llp_mode.IsRemapedOrUnmapped && binding_llp.IsUnmapped &&
							    !binding_rup_mode.IsRemapedOrUnmapped && binding_rup.IsUnmapped &&
							    !binding_rlp_mode.IsRemapedOrUnmapped && binding_rlp.IsUnmapped)
							{
								isFourPaddlesUnmapped = true;
							}
						}
					}
				}
			}

			#region Touchpad emulation

			// Touchpad macros are added for Sony DS4 types or any controller reporting a touchpad.
			if ((controllerType.IsSonyDS4() || controllerTouchpadPresent) && !isFourPaddlesUnmapped)
			{
				var macroPressed = VirtualOneFingerPress(hwID);
				var macroReleased = VirtualOneFingerRelease(hwID);

				device = "";

				// A failed touchpad add is only traced; compilation continues and the method can
				// still return true.
				if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref macroPressed, ref macroReleased, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 105, hwID, 0, 0, 0, 0, 0, 0, 161, 0, 0, featureFlags, device + "(HwToVirtualGamepad)"))
				{
					Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!");
				}

				// The two-finger pair goes under hardware trigger 106 and the one-finger pair
				// under 105, both with the per-controller hwID.
				macroPressed = VirtualTwoFingersPress(hwID);
				macroReleased = VirtualTwoFingersRelease(hwID);

				device = "";

				if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref macroPressed, ref macroReleased, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 106, hwID, 0, 0, 0, 0, 0, 0, 161, 0, 0, featureFlags, device + "(HwToVirtualGamepad)"))
				{
					Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!");
				}
			}

			#endregion

			#region Motors

			#region Light Motor - Direct

			{
				// The press macro combines the virtual light-motor value and its low/high
				// thresholds with the hardware set command; release sends the hardware off
				// command. This block runs for every gamepad regardless of mode.
				var macroPressed = VirtualMotorPress(
					(int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_GET_GAMEPAD_LIGHT_MOTOR_VALUE,
					(int) REWASD_MACRO_COMMAND.REWASD_MACRO_HW_SET_GAMEPAD_LIGHT_MOTOR_VALUE,
					(int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_GET_GAMEPAD_LIGHT_MOTOR_LOW_THRESHOLD,
					(int) REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_GET_GAMEPAD_LIGHT_MOTOR_HIGH_THRESHOLD
				);

				var macroReleased = VirtualMotorRelease((int) REWASD_MACRO_COMMAND.REWASD_MACRO_HW_SET_GAMEPAD_LIGHT_MOTOR_VALUE_OFF);

				device = "";
				// Motor macros use 32768, bit 15, instead of hwID; since controllerIndex is below
				// 15 this never equals a per-controller hwID. A failed add is only traced.
				if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref macroPressed, ref macroReleased, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 101,
					32768, 0, 0, 0, 0, 0, 0, 161, 0, 0, featureFlags, device + "(HwToVirtualGamepad)"))
				{
					Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!");
				}
			}

			#endregion

			#region Heavy Motor - Direct

			{
				// The heavy motor repeats the light-motor pattern with its own value, threshold
				// and off commands under hardware trigger 102.
				var macroPressed = VirtualMotorPress(
					(int)REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_GET_GAMEPAD_HEAVY_MOTOR_VALUE,
					(int)REWASD_MACRO_COMMAND.REWASD_MACRO_HW_SET_GAMEPAD_HEAVY_MOTOR_VALUE,
					(int)REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_GET_GAMEPAD_HEAVY_MOTOR_LOW_THRESHOLD,
					(int)REWASD_MACRO_COMMAND.REWASD_MACRO_VIRT_GET_GAMEPAD_HEAVY_MOTOR_HIGH_THRESHOLD
				);

				var macroReleased = VirtualMotorRelease((int)REWASD_MACRO_COMMAND.REWASD_MACRO_HW_SET_GAMEPAD_HEAVY_MOTOR_VALUE_OFF);

				device = "";
				if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref macroPressed, ref macroReleased, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 102,
					32768, 0, 0, 0, 0, 0, 0, 161, 0, 0, featureFlags, device + "(HwToVirtualGamepad)"))
				{
					Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!");
				}
			}

			#endregion

			#endregion

			// Reaching here means every button and stick macro was added; touchpad and motor add
			// failures were traced and do not change the result.
			return true;
		}
	}
}
