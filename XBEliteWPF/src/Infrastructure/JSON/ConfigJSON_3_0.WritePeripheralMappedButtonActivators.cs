/*
 * Turns one peripheral button's activator bindings into mapping entries of the version 3.0 JSON
 * config, optionally inside a shift layer. The method reads the config root and, when asked, finds
 * the shift layer. It then reuses or creates a single-button mask, whose id every mapping's
 * condition points at. Each activator then becomes one Mapping with three parts: a condition (mask
 * id, activator type, optional shift id), a mode and parameters from the repeat, turbo and delay
 * settings, and a macro list. The macro list comes either from a single virtual mapped key or from
 * the binding's macro sequence steps. Finished mappings are appended to the config's mapping list,
 * and a NoInheritance key also adds the mask id to the shift layer's unheritable masks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Enums;
using reWASDConfigJSON_3_0;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindings.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Utils.Extensions;
using ActivatorType = XBEliteWPF.Enums.ActivatorType;
using XBUtil = XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.Infrastructure.JSON {
	public partial class ConfigJSON_3_0 {
		#region WriteMappedButtonActivators

        /// <summary>
        /// Writes one mapping per usable activator of binding into the config. Nothing is written
        /// when the config root, the requested shift layer or a new mask cannot be obtained.
        /// deviceIndex and the binding's key scan code select the mask, and shiftNum is read only
        /// when isShift is true, defaulting to the first layer.
        /// </summary>
        private void WritePeripheralMappedButtonActivators(
            ControllerFamily controllerFamily,
            byte deviceIndex,
            ControllerBinding binding, bool isShift,
            ShiftModificatorNum shiftNum=ShiftModificatorNum.Shift1) {

            // A null root means there is nothing to write into, so the method stops before any
            // list is fetched.
            var rewasdJson = JsonGet(false);
            if (rewasdJson == null)
                return;

            ShiftShift shiftShift = null;
            if (isShift) {
                // A null list ends the method, since no shift id could be written without it.
                List<Shift> shiftList = JsonGetShiftList(ref rewasdJson, true);
                if (shiftList == null)
                    return;

                // Shift ids in the JSON are one-based while ShiftModificatorNum is zero-based, so
                // Shift1 maps to id 1 when the enum starts at zero. Find returns null when no
                // layer has that id, and the null check below then ends the method.
                shiftShift = shiftList.Find((Shift x) => x.ShiftShift.Id == ((int)shiftNum + 1))?.ShiftShift;
                if (shiftShift==null)
                    return;
            }


			// The mapping and user command lists are fetched through the same root by reference,
			// and new mappings are appended to this mapping list.
			var mappingList = JsonGetMappingList(ref rewasdJson, true);

            // userCommandList is only checked for null later, before a user command step; a null
            // list drops user command macros but not the mapping itself.
            var userCommandList = JsonGetUserCommandsList(ref rewasdJson,true);

            // Zero means no mask exists yet for this device and key. Any other value is reused, so
            // every activator of the button shares one mask id.
            UInt32 maskId = GetSingleButtonMaskCounter(deviceIndex, binding.XBBinding.KeyScanCode);
			if (maskId == 0U) {
				// The new id is one past the current count of mask conditions, so with three
				// entries the new mask gets id 4.
				maskId = (uint)(
                    _maskItemConditionDictionary.Count + 1);
				var maskList = JsonGetMaskList(ref rewasdJson, true);
                // If the mask cannot be added, the method returns before any mapping is written,
                // since each one would point at a mask id the config lacks.
                if (!JsonAddPeripheralSingleButtonMask(controllerFamily,deviceIndex,ref maskList, maskId, binding.XBBinding.KeyScanCode))
					return;
			}

			// Each dictionary entry is one activator of the button. Entries are written
			// independently, and a continue anywhere below drops only that activator's mapping.
			foreach (var keyValuePair in binding.XBBinding.ActivatorXBBindingDictionary) {

				// An activator with no macro steps, no virtual mapping and no description carries
				// nothing to write.
				if (keyValuePair.Value.MacroSequence.Count == 0 && !keyValuePair.Value.IsVirtualMappingPresent && !keyValuePair.Value.IsDescriptionPresent) {
					continue;
				}
                // Activators flagged as single are not written by this loop.
                if (keyValuePair.Value.MacroSequence.IsSingleActivator)
                    continue;


                // The condition ties the mapping to the button's mask; the activator type, mode
                // and parameters are filled in below.
                var mapping = new Mapping {
                    Condition = new Condition {
                        Mask = new ConditionMask {
                            Id = maskId
                        }
                    }
                };

                if (isShift) {
                    // Same one-based conversion as the shift lookup above, so the mapping lands on
                    // the layer that was found.
                    mapping.Condition.ShiftId = ((int)shiftNum+1);
                }

                if (keyValuePair.Value.MacroSequence.Count > 0) {
					// Keys in the sequence are normalised before any step is read below.
					keyValuePair.Value.MacroSequence.FixMacroSequenceKeys();
				}
				// With macro steps, the sequence's own type wins. Without them, the type comes
				// from the single mapped key: a real key under Long, Double or Triple holds until
				// release, other activators fire once, and a user command always fires once.
				MacroSequenceType macroSequenceType = MacroSequenceType.Onetime;
				if (keyValuePair.Value.MacroSequence.Count > 0) {
					macroSequenceType = keyValuePair.Value.MacroSequence.MacroSequenceType;
				}
				else {
					var keyScanCodeV2 = keyValuePair.Value.MappedKey as KeyScanCodeV2;
                    if (keyScanCodeV2 != null && keyScanCodeV2!= KeyScanCodeV2.NoMap) {
						if (keyValuePair.Value.MacroSequence.ActivatorType == ActivatorType.Long ||
                            keyValuePair.Value.MacroSequence.ActivatorType == ActivatorType.Double ||
                            keyValuePair.Value.MacroSequence.ActivatorType == ActivatorType.Triple) {
							macroSequenceType = MacroSequenceType.HoldUntilRelease;
						}
						else {
							macroSequenceType = MacroSequenceType.Onetime;
						}
					}

					if (keyValuePair.Value.MappedKey is BaseRewasdUserCommand) {
						macroSequenceType = MacroSequenceType.Onetime;
					}

				}
				// Only Long, Double, Triple, Start and Release produce a mapping; every other
				// activator type is skipped by the default branch. Start and Release are also
				// skipped when they carry a one-time macro sequence with steps or have turbo set.
				switch (keyValuePair.Value.MacroSequence.ActivatorType) {
					case ActivatorType.Long:
						mapping.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator() {
                            Type = reWASDConfigJSON_3_0.ActivatorType.Long
                        };
						break;

					case ActivatorType.Double:
						mapping.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator() {
							Type = reWASDConfigJSON_3_0.ActivatorType.Double
						};
						break;

					case ActivatorType.Triple:
						mapping.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator() {
							Type = reWASDConfigJSON_3_0.ActivatorType.Triple
						};
						break;

					case ActivatorType.Start:
						if ((keyValuePair.Value.MacroSequence.Count > 0 && keyValuePair.Value.MacroSequence.MacroSequenceType ==
						     MacroSequenceType.Onetime) || keyValuePair.Value.turboFlagForCompiler) {
							continue;
						}
						mapping.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator() {
							Type = reWASDConfigJSON_3_0.ActivatorType.Start
						};
						break;

					case ActivatorType.Release:
						if ((keyValuePair.Value.MacroSequence.Count > 0 && keyValuePair.Value.MacroSequence.MacroSequenceType ==
						     MacroSequenceType.Onetime) || keyValuePair.Value.turboFlagForCompiler) {
							continue;
						}
						mapping.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator {
							Type = reWASDConfigJSON_3_0.ActivatorType.Release
						};
						break;

					default:
						continue;
				}

				if (mapping.Condition.Mask.Activator != null) {
					if (!string.IsNullOrEmpty(keyValuePair.Value.Description)) {
						mapping.Description = keyValuePair.Value.Description;
					}

					// The two converters are handled differently. The press-pattern one can reject
					// a combination, which drops the mapping, while Start and Release take
					// whatever mode is returned.
					if (keyValuePair.Value.MacroSequence.ActivatorType == ActivatorType.Long || keyValuePair.Value.MacroSequence.ActivatorType == ActivatorType.Double || keyValuePair.Value.MacroSequence.ActivatorType == ActivatorType.Triple) {

						Mode writeMode;

						if (!ConvertMacroSequenceType(keyValuePair.Value.MacroSequence.ActivatorType, macroSequenceType, out writeMode, keyValuePair.Value.turboFlagForCompiler, keyValuePair.Value.toggleFlagForCompiler, keyValuePair.Value.MacroSequence.RepeatCount)) {
							continue;
						}

						mapping.Condition.Mask.Activator.Mode = writeMode;

						// A one-time mode turns on the expert parameter. Params is created lazily
						// here and at each later parameter, so a mapping that needs no parameter
						// keeps Params null.
						if (mapping.Condition.Mask.Activator.Mode ==
						    Mode.Onetime) {
							if (mapping.Condition.Mask.Activator.Params == null) {
								mapping.Condition.Mask.Activator.Params = new ActivatorParams();
							}

							mapping.Condition.Mask.Activator.Params.expert = true;
						}
					}
					else {

						var writeMode = ConvertMacroSequenceTypeActivator(keyValuePair.Value.MacroSequence.ActivatorType, macroSequenceType, keyValuePair.Value.turboFlagForCompiler, keyValuePair.Value.toggleFlagForCompiler, keyValuePair.Value.MacroSequence.RepeatCount);

						switch (keyValuePair.Value.MacroSequence.ActivatorType) {
							case ActivatorType.Start:
							case ActivatorType.Release:
								mapping.Condition.Mask.Activator.Mode = writeMode;
								if (writeMode == Mode.Onetime) {
									if (mapping.Condition.Mask.Activator.Params == null) {
										mapping.Condition.Mask.Activator.Params = new ActivatorParams();
									}

									mapping.Condition.Mask.Activator.Params.expert = true;
								}

								break;

							default:
								continue;
						}
					}

					// Repeat count and interval apply only without turbo and toggle. With turbo,
					// the turbo delay sets the pause instead, and with toggle alone neither is
					// written.
					if (!keyValuePair.Value.turboFlagForCompiler && !keyValuePair.Value.toggleFlagForCompiler) {

						if (keyValuePair.Value.MacroSequence.IsOnetime && keyValuePair.Value.MacroSequence.RepeatCount > 1) {
							if (mapping.Condition.Mask.Activator.Params == null) {
								mapping.Condition.Mask.Activator.Params = new ActivatorParams();
							}

							// times is capped at 9999, so a repeat count of 12000 is written as
							// 9999; a count of 1 writes nothing.
							mapping.Condition.Mask.Activator.Params.times = keyValuePair.Value.MacroSequence.RepeatCount <= 9999 ? keyValuePair.Value.MacroSequence.RepeatCount : 9999;
						}

						if (keyValuePair.Value.MacroSequence.IsOnetime && keyValuePair.Value.MacroSequence.RepeatInterval > 0) {
							if (mapping.Condition.Mask.Activator.Params == null) {
								mapping.Condition.Mask.Activator.Params = new ActivatorParams();
							}

							// Intervals are stored in tens of milliseconds and capped at 255. For
							// example, 125 ms becomes 12 by integer division, 2550 ms becomes 255,
							// and anything longer is also written as 255.
							if (keyValuePair.Value.MacroSequence.RepeatInterval <= 2550) {
								var pause = keyValuePair.Value.MacroSequence.RepeatInterval / 10;
								mapping.Condition.Mask.Activator.Params.pause = pause;
							}
							else {
								mapping.Condition.Mask.Activator.Params.pause = 255;
							}
						}
					}
					else if (keyValuePair.Value.turboFlagForCompiler && (keyValuePair.Value.TurboDelay >0 && keyValuePair.Value.TurboDelay <=2550)) {

						if (mapping.Condition.Mask.Activator.Params == null) {
							mapping.Condition.Mask.Activator.Params = new ActivatorParams();
						}

						// TurboDelay is only written inside 1 to 2550 ms, so 300 ms becomes 30;
						// values outside that range leave pause unset.
						var pause = keyValuePair.Value.TurboDelay / 10;
						mapping.Condition.Mask.Activator.Params.pause = pause;
					}
					
					// The key delay is written for macro steps, for activators without a virtual
					// mapping, or for NoInheritance, but not for a hold-until-release macro
					// sequence. Only 0 to 500 ms other than 10 is written, in tens, so 250 ms
					// becomes 25 and 10 ms leaves delay unset.
					if (keyValuePair.Value.MacroSequence.Count != 0 || !keyValuePair.Value.IsVirtualMappingPresent ||
					    keyValuePair.Value.MappedKey == KeyScanCodeV2.NoInheritance) {
						if (keyValuePair.Value.MacroSequence.Count <= 0 || !keyValuePair.Value.MacroSequence.IsHoldUntilRelease) {
							if (keyValuePair.Value.MacroSequence.KeyDelay >= 0 && keyValuePair.Value.MacroSequence.KeyDelay <= 500 && keyValuePair.Value.MacroSequence.KeyDelay != 10) {
								if (mapping.Condition.Mask.Activator.Params == null) {
									mapping.Condition.Mask.Activator.Params = new ActivatorParams();
								}

								mapping.Condition.Mask.Activator.Params.delay = keyValuePair.Value.MacroSequence.KeyDelay / 10;
							}
						}
					}

					// A list is made whenever steps or a virtual mapping may add entries. If none
					// are added, it is set back to null at the end.
					if (keyValuePair.Value.MacroSequence.Count > 0 || (keyValuePair.Value.MacroSequence.Count == 0 && keyValuePair.Value.IsVirtualMappingPresent)) {
						if (mapping.Macros == null) {
							mapping.Macros = new List<RewasdJso>();
						}
					}

					// This branch writes the single virtual mapped key when the activator has no
					// macro steps.
					if (keyValuePair.Value.MacroSequence.Count == 0 && keyValuePair.Value.IsVirtualMappingPresent) {
						if (keyValuePair.Value.MappedKey == KeyScanCodeV2.NoInheritance) {
							// NoInheritance outside a shift layer has no layer to record the mask
							// on. The method returns, so neither this mapping nor any later
							// activator is written.
							if (shiftShift == null)
								return;

							// The mask id joins the layer's unheritable masks. The mapping itself
							// is still appended below, and its empty Macros list becomes null.
							shiftShift.UnheritableMasks ??= new List<long>();
							shiftShift.UnheritableMasks.Add(maskId);
						}
						else if (keyValuePair.Value.MappedKey is KeyScanCodeV2 && KeyScanCodeV2.IsValid((KeyScanCodeV2)keyValuePair.Value.MappedKey)) {
							// The index into the scan code table serves as the keyboard button id
							// and as the base of the mouse button id.
							var scanCodeIndex = KeyScanCodeV2.GetIndex((KeyScanCodeV2)keyValuePair.Value.MappedKey);
							if (keyValuePair.Value.MappedKey.IsGamepad) {
								var gamepadButtonByKeyScanCode = KeyScanCodeV2.FindGamepadButtonByKeyScanCode((KeyScanCodeV2)keyValuePair.Value.MappedKey);
								// Only gamepad keys that resolve to a real button with a known
								// description are written.
								if (gamepadButtonByKeyScanCode != GamepadButton.BTN_EMPTY && GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButtonByKeyScanCode) != null) {
									var macroGamepad = new RewasdJso();
									macroGamepad.Gamepad ??= new Gamepad();
									// In a one-time mode, a single step with no action is written.
									// Otherwise this step is marked Down and a matching Up step
									// follows it.
									if (macroSequenceType != MacroSequenceType.Onetime) {
										macroGamepad.Gamepad.Action = reWASDConfigJSON_3_0.Action.Down;
									}

									// A single virtual key always targets gamepad id 1, unlike
									// touch, stick and gamepad binding steps, which use their own
									// index plus one.
									macroGamepad.Gamepad.Id = 1L;
									macroGamepad.Gamepad.ButtonId = (int)gamepadButtonByKeyScanCode;
                                    // Stick directions are pushed to full deflection, 32767, as an
                                    // absolute value.
                                    if (gamepadButtonByKeyScanCode.IsAnyStickDirection()) {
                                        macroGamepad.Gamepad.Value = 32767;
                                        macroGamepad.Gamepad.Absolute = true;
                                    }

                                    // Touchpad swipes and zooms are not written under Start or
                                    // Release, so the whole mapping is dropped there. Under other
                                    // activators they get a fixed value of 25.
                                    if (gamepadButtonByKeyScanCode.IsTouchpadSwipeOrZoom()) {
                                        if (keyValuePair.Value.MacroSequence.ActivatorType == ActivatorType.Start || keyValuePair.Value.MacroSequence.ActivatorType == ActivatorType.Release) {
                                            continue;
                                        }

                                        macroGamepad.Gamepad.Value = 25;
                                    }

                                    var gamepadButtonDescription = XBUtil.XBUtils.GetGamepadButtonDescription(gamepadButtonByKeyScanCode);
									if (!string.IsNullOrEmpty(gamepadButtonDescription)) {
										macroGamepad.Gamepad.Description = gamepadButtonDescription;
									}

									mapping.Macros.Add(macroGamepad);
									// The Up step carries only button id, action and description,
									// without the Value or Absolute set on the Down step.
									if (macroSequenceType != MacroSequenceType.Onetime) {
										var macroGamepadUp = new RewasdJso();
										macroGamepadUp.Gamepad ??= new Gamepad();
										macroGamepadUp.Gamepad.Id = 1L;
										macroGamepadUp.Gamepad.ButtonId = (int)gamepadButtonByKeyScanCode;
										macroGamepadUp.Gamepad.Action = reWASDConfigJSON_3_0.Action.Up;
										if (!string.IsNullOrEmpty(gamepadButtonDescription)) {
											macroGamepadUp.Gamepad.Description = gamepadButtonDescription;
										}

										mapping.Macros.Add(macroGamepadUp);
									}
								}
							}

							// Keyboard and mouse parts go into the same step object, so a key
							// flagged as both writes both parts in one step.
							if (keyValuePair.Value.MappedKey.IsKeyboard || keyValuePair.Value.MappedKey.IsMouse) {
								var macroKeyboardOrMouse = new RewasdJso();
								if (keyValuePair.Value.MappedKey.IsKeyboard) {
									macroKeyboardOrMouse.Keyboard ??= new MacroKeyboard();
									if (macroSequenceType != MacroSequenceType.Onetime) {
										macroKeyboardOrMouse.Keyboard.Action = reWASDConfigJSON_3_0.Action.Down;
									}

									macroKeyboardOrMouse.Keyboard.ButtonId = scanCodeIndex;
									macroKeyboardOrMouse.Keyboard.Description = KeyScanCodeV2.SCAN_CODE_TABLE[scanCodeIndex].Description;
								}

								if (keyValuePair.Value.MappedKey.IsMouse) {
									macroKeyboardOrMouse.Mouse ??= new MacroMouse();
									if (keyValuePair.Value.MappedKey.IsMouseDigital) {
										if (macroSequenceType != MacroSequenceType.Onetime) {
											macroKeyboardOrMouse.Mouse.Action = reWASDConfigJSON_3_0.Action.Down;
										}

										// Mouse button ids are the scan code index minus 247, so
										// index 248 becomes 1 and index 250 becomes 3.
										macroKeyboardOrMouse.Mouse.ButtonId = scanCodeIndex - 248 + 1;
									}

									// Direction and wheel come from parsing the key's description
									// and are set only when parsing succeeds. Unlike digital
									// buttons, they get no Down action.
									if (keyValuePair.Value.MappedKey.IsMouseDirection && GetMouseDirection(keyValuePair.Value.MappedKey.Description, out var direction)) {
										macroKeyboardOrMouse.Mouse.Direction = direction;
									}

									if (keyValuePair.Value.MappedKey.IsMouseWheel && GetMouseWheelDirection(keyValuePair.Value.MappedKey.Description, out var wheelDirection)) {
										macroKeyboardOrMouse.Mouse.Wheel = wheelDirection;
									}
								}

								mapping.Macros.Add(macroKeyboardOrMouse);
								// The Up step mirrors the Down step: it repeats the direction and
								// wheel, and only the keyboard and digital mouse parts get the Up
								// action.
								if (macroSequenceType != MacroSequenceType.Onetime) {
									var macroKeyboardOrMouseUp = new RewasdJso();
									if (keyValuePair.Value.MappedKey.IsKeyboard) {
										macroKeyboardOrMouseUp.Keyboard ??= new MacroKeyboard();
										macroKeyboardOrMouseUp.Keyboard.Action = reWASDConfigJSON_3_0.Action.Up;
										macroKeyboardOrMouseUp.Keyboard.ButtonId = scanCodeIndex;
										macroKeyboardOrMouseUp.Keyboard.Description = KeyScanCodeV2.SCAN_CODE_TABLE[scanCodeIndex].Description;
									}

									if (keyValuePair.Value.MappedKey.IsMouse) {
										macroKeyboardOrMouseUp.Mouse ??= new MacroMouse();
										if (keyValuePair.Value.MappedKey.IsMouseDigital) {
											macroKeyboardOrMouseUp.Mouse.Action = reWASDConfigJSON_3_0.Action.Up;
											macroKeyboardOrMouseUp.Mouse.ButtonId = scanCodeIndex - 248 + 1;
										}

										if (keyValuePair.Value.MappedKey.IsMouseDirection && GetMouseDirection(keyValuePair.Value.MappedKey.Description, out var direction)) {
											macroKeyboardOrMouseUp.Mouse.Direction = direction;
										}

										if (keyValuePair.Value.MappedKey.IsMouseWheel && GetMouseWheelDirection(keyValuePair.Value.MappedKey.Description, out var wheelDirection)) {
											macroKeyboardOrMouseUp.Mouse.Wheel = wheelDirection;
										}
									}

									mapping.Macros.Add(macroKeyboardOrMouseUp);
								}
							}
						}
						else if (keyValuePair.Value.MappedKey is BaseRewasdUserCommand && userCommandList != null) {
							// An id of 0 means no command id was obtained, and then no step is
							// written.
							var userCommandId = GetUserCommandId(ref rewasdJson, (BaseRewasdUserCommand)keyValuePair.Value.MappedKey, true);
							if (userCommandId != 0L) {
								var macroUserCommand = new RewasdJso();
								macroUserCommand.UserCommand ??= new UserCommand();
								macroUserCommand.UserCommand.Id = userCommandId;
								mapping.Macros.Add(macroUserCommand);
							}
						}
					}

					// Steps are converted in sequence order, so the macro list keeps the order of
					// the binding's steps.
					var stickCompensationWritten = false;
					for (var index = 0; index < keyValuePair.Value.MacroSequence.Count; index++) {
						if (keyValuePair.Value.MacroSequence[index].IsTouchSwipe) {
							var macroTouchSwipe = (MacroTouchSwipe)keyValuePair.Value.MacroSequence[index];
							// A swipe needs a touchpad swipe button and a nonzero duration. Its
							// value is the duration in tens of milliseconds, so 500 ms becomes 50,
							// and its gamepad id is the zero-based index plus one.
							if (macroTouchSwipe.GamepadButton.IsTouchpadSwipe() && macroTouchSwipe.Duration > 0U) {
								var macroGamepad = new RewasdJso();
								macroGamepad.Gamepad ??= new Gamepad();
								var gamepadButton = macroTouchSwipe.GamepadButton;
								macroGamepad.Gamepad.Id = macroTouchSwipe.GamepadIndex + 1;
								macroGamepad.Gamepad.ButtonId = (int)gamepadButton;
								macroGamepad.Gamepad.Value = macroTouchSwipe.Duration / 10U;
								var gamepadButtonDescription = XBUtil.XBUtils.GetGamepadButtonDescription(gamepadButton);
								if (gamepadButtonDescription != "") {
									macroGamepad.Gamepad.Description = gamepadButtonDescription;
								}

								mapping.Macros.Add(macroGamepad);
							}
						}

						if (keyValuePair.Value.MacroSequence[index].IsTouchZoom) {
							var macroTouchZoom = (MacroTouchZoom)keyValuePair.Value.MacroSequence[index];
							// Zoom steps follow the same rule as swipes, so 300 ms becomes a value
							// of 30.
							if (macroTouchZoom.GamepadButton.IsTouchpadZoom() && macroTouchZoom.Duration > 0U) {
								var macroGamepad = new RewasdJso();
								macroGamepad.Gamepad ??= new Gamepad();
								var gamepadButton = macroTouchZoom.GamepadButton;
								macroGamepad.Gamepad.Id = macroTouchZoom.GamepadIndex + 1;
								macroGamepad.Gamepad.ButtonId = (int)gamepadButton;
								macroGamepad.Gamepad.Value = macroTouchZoom.Duration / 10U;
								var gamepadButtonDescription = XBUtil.XBUtils.GetGamepadButtonDescription(gamepadButton);
								if (gamepadButtonDescription != "") {
									macroGamepad.Gamepad.Description = gamepadButtonDescription;
								}

								mapping.Macros.Add(macroGamepad);
							}
						}

						if (keyValuePair.Value.MacroSequence[index].IsGamepadStick) {
							var macroGamepadStick = (MacroGamepadStick)keyValuePair.Value.MacroSequence[index];
                            if (macroGamepadStick.GamepadButtonDescription.Button.IsAnyStickDirection()) {
                                var macroGamepad = new RewasdJso();
                                macroGamepad.Gamepad ??= new Gamepad();
                                var deflectionPercentage = macroGamepadStick.DeflectionPercentage;
                                var gamepadButton = macroGamepadStick.GamepadButtonDescription.Button;
                                // A negative deflection is written as the opposite direction with
                                // a positive value. For example, -50 percent becomes the reverse
                                // direction at 32767 * 50 / 100 = 16383.
                                if (deflectionPercentage < 0) {
                                    deflectionPercentage = Math.Abs(deflectionPercentage);
                                    gamepadButton = gamepadButton.RevertStickAxis();
                                }

                                macroGamepad.Gamepad.Id = macroGamepadStick.GamepadIndex + 1;
                                macroGamepad.Gamepad.ButtonId = (int)gamepadButton;
                                macroGamepad.Gamepad.Value = 32767 * deflectionPercentage / 100;
                                macroGamepad.Gamepad.Absolute = true;
                                // Relative sticks clear the absolute flag that was just set.
                                if (macroGamepadStick.Relative) {
                                    macroGamepad.Gamepad.Absolute = false;
                                }

                                var gamepadButtonDescription = XBUtil.XBUtils.GetGamepadButtonDescription(gamepadButton);
                                if (gamepadButtonDescription != "") {
                                    macroGamepad.Gamepad.Description = gamepadButtonDescription;
                                }

                                mapping.Macros.Add(macroGamepad);
                            }
						}

						// stickCompensationWritten allows only the first stick-compensation step, and only in
						// one-time sequences, so any later compensation steps are ignored.
						if (keyValuePair.Value.MacroSequence[index].IsGamepadStickCompensation &&
                            keyValuePair.Value.MacroSequence.MacroSequenceType == MacroSequenceType.Onetime &&
                            !stickCompensationWritten) {
							// Each nonzero axis adds one step, with right and up as the base
							// directions and the signed amount passed through, so an offset on
							// both left-stick axes writes two steps.
							var macroGamepadStickCompensation = (MacroGamepadStickCompensation)keyValuePair.Value.MacroSequence[index];
							if (macroGamepadStickCompensation.LeftStickX != 0) {
								mapping.Macros.Add(CreateVirtualStickCompensation(macroGamepadStickCompensation.GamepadIndex, GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, macroGamepadStickCompensation.LeftStickX));
							}

							if (macroGamepadStickCompensation.LeftStickY != 0) {
								mapping.Macros.Add(CreateVirtualStickCompensation(macroGamepadStickCompensation.GamepadIndex, GamepadButton.BTN_LEFT_THUMBSTICK_UP, macroGamepadStickCompensation.LeftStickY));
							}

							if (macroGamepadStickCompensation.RightStickX != 0) {
								mapping.Macros.Add(CreateVirtualStickCompensation(macroGamepadStickCompensation.GamepadIndex, GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT, macroGamepadStickCompensation.RightStickX));
							}

							if (macroGamepadStickCompensation.RightStickY != 0) {
								mapping.Macros.Add(CreateVirtualStickCompensation(macroGamepadStickCompensation.GamepadIndex, GamepadButton.BTN_RIGHT_THUMBSTICK_UP, macroGamepadStickCompensation.RightStickY));
							}

							stickCompensationWritten = true;
						}

						// Gamepad binding steps always add a step. Outside one-time sequences, the
						// action follows the key type (AllDown to Down, SingleDown and Up as
						// named); any other key type leaves it unset.
						if (keyValuePair.Value.MacroSequence[index].IsGamepadBinding) {
							var macroGamepadBinding = (MacroGamepadBinding)keyValuePair.Value.MacroSequence[index];
							var macroGamepad = new RewasdJso();
							macroGamepad.Gamepad ??= new Gamepad();
							macroGamepad.Gamepad.Id = macroGamepadBinding.GamepadIndex + 1;
							macroGamepad.Gamepad.ButtonId = (int)macroGamepadBinding.GamepadButtonDescription.Button;
							var gamepadButtonDescription = XBUtil.XBUtils.GetGamepadButtonDescription(macroGamepadBinding.GamepadButtonDescription.Button);
							if (gamepadButtonDescription != "") {
								macroGamepad.Gamepad.Description = gamepadButtonDescription;
							}

							if (macroSequenceType != MacroSequenceType.Onetime) {
								if (macroGamepadBinding.MacroKeyType == MacroKeyType.AllDown) {
									macroGamepad.Gamepad.Action = reWASDConfigJSON_3_0.Action.Down;
								}
								else if (macroGamepadBinding.MacroKeyType == MacroKeyType.SingleDown) {
									macroGamepad.Gamepad.Action = reWASDConfigJSON_3_0.Action.SingleDown;
								}
								else if (macroGamepadBinding.MacroKeyType == MacroKeyType.Up) {
									macroGamepad.Gamepad.Action = reWASDConfigJSON_3_0.Action.Up;
								}
							}

							mapping.Macros.Add(macroGamepad);
						}

						if (keyValuePair.Value.MacroSequence[index].IsKeyBinding) {
							var macroKeyBinding = (MacroKeyBinding)keyValuePair.Value.MacroSequence[index];
							// Key steps with an invalid scan code or NoInheritance write nothing.
							if (KeyScanCodeV2.IsValid(macroKeyBinding.KeyScanCode)) {
								var scanCodeIndex = KeyScanCodeV2.GetIndex(macroKeyBinding.KeyScanCode);
								if (macroKeyBinding.KeyScanCode != KeyScanCodeV2.NoInheritance) {
									if (macroKeyBinding.KeyScanCode.IsGamepad) {
										var gamepadButtonByKeyScanCode = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(macroKeyBinding.KeyScanCode);
										if (gamepadButtonByKeyScanCode != GamepadButton.BTN_EMPTY && GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButtonByKeyScanCode) != null) {
											var macroGamepad = new RewasdJso();
											macroGamepad.Gamepad ??= new Gamepad();
											// As with single virtual keys, key steps that name a
											// gamepad button target gamepad id 1 rather than a
											// step's own index.
											macroGamepad.Gamepad.Id = 1L;
											macroGamepad.Gamepad.ButtonId = (int)gamepadButtonByKeyScanCode;
                                            if (gamepadButtonByKeyScanCode.IsAnyStickDirection()) {
                                                macroGamepad.Gamepad.Value = 32767;
                                                macroGamepad.Gamepad.Absolute = true;
                                            }

                                            // Here swipes and zooms are written under every
                                            // activator type, with the same fixed value of 25.
                                            if (gamepadButtonByKeyScanCode.IsTouchpadSwipeOrZoom()) {
                                                macroGamepad.Gamepad.Value = 25;
                                            }

                                            var gamepadButtonDescription = XBUtil.XBUtils.GetGamepadButtonDescription(gamepadButtonByKeyScanCode);
											if (!string.IsNullOrEmpty(gamepadButtonDescription)) {
												macroGamepad.Gamepad.Description = gamepadButtonDescription;
											}

											if (macroSequenceType != MacroSequenceType.Onetime) {
												if (macroKeyBinding.MacroKeyType == MacroKeyType.AllDown) {
													macroGamepad.Gamepad.Action = reWASDConfigJSON_3_0.Action.Down;
												}
												else if (macroKeyBinding.MacroKeyType == MacroKeyType.SingleDown) {
													macroGamepad.Gamepad.Action = reWASDConfigJSON_3_0.Action.SingleDown;
												}
												else if (macroKeyBinding.MacroKeyType == MacroKeyType.Up) {
													macroGamepad.Gamepad.Action = reWASDConfigJSON_3_0.Action.Up;
												}
											}

											mapping.Macros.Add(macroGamepad);
										}
									}

									// Keyboard and mouse parts share one step. Outside one-time
									// sequences, the action comes from the step's key type, while
									// mouse direction and wheel parts get no action.
									if (macroKeyBinding.KeyScanCode.IsKeyboard || macroKeyBinding.KeyScanCode.IsMouse) {
										var macroKeyboardOrMouse = new RewasdJso();
										if (macroKeyBinding.KeyScanCode.IsKeyboard) {
											macroKeyboardOrMouse.Keyboard ??= new MacroKeyboard();
											macroKeyboardOrMouse.Keyboard.ButtonId = scanCodeIndex;
											macroKeyboardOrMouse.Keyboard.Description = KeyScanCodeV2.SCAN_CODE_TABLE[scanCodeIndex].Description;
											if (macroSequenceType != MacroSequenceType.Onetime) {
												if (macroKeyBinding.MacroKeyType == MacroKeyType.AllDown) {
													macroKeyboardOrMouse.Keyboard.Action = reWASDConfigJSON_3_0.Action.Down;
												}
												else if (macroKeyBinding.MacroKeyType == MacroKeyType.SingleDown) {
													macroKeyboardOrMouse.Keyboard.Action = reWASDConfigJSON_3_0.Action.SingleDown;
												}
												else if (macroKeyBinding.MacroKeyType == MacroKeyType.Up) {
													macroKeyboardOrMouse.Keyboard.Action = reWASDConfigJSON_3_0.Action.Up;
												}
											}
										}

										if (macroKeyBinding.KeyScanCode.IsMouse) {
											macroKeyboardOrMouse.Mouse ??= new MacroMouse();
											if (macroKeyBinding.KeyScanCode.IsMouseDigital) {
												macroKeyboardOrMouse.Mouse.ButtonId = scanCodeIndex - 248 + 1;
												if (macroSequenceType != MacroSequenceType.Onetime) {
													if (macroKeyBinding.MacroKeyType == MacroKeyType.AllDown) {
														macroKeyboardOrMouse.Mouse.Action = reWASDConfigJSON_3_0.Action.Down;
													}
													else if (macroKeyBinding.MacroKeyType == MacroKeyType.SingleDown) {
														macroKeyboardOrMouse.Mouse.Action = reWASDConfigJSON_3_0.Action.SingleDown;
													}
													else if (macroKeyBinding.MacroKeyType == MacroKeyType.Up) {
														macroKeyboardOrMouse.Mouse.Action = reWASDConfigJSON_3_0.Action.Up;
													}
												}
											}

											if (macroKeyBinding.KeyScanCode.IsMouseDirection && GetMouseDirection(macroKeyBinding.KeyScanCode.Description, out var direction)) {
												macroKeyboardOrMouse.Mouse.Direction = direction;
											}

											if (macroKeyBinding.KeyScanCode.IsMouseWheel && GetMouseWheelDirection(macroKeyBinding.KeyScanCode.Description, out var wheelDirection)) {
												macroKeyboardOrMouse.Mouse.Wheel = wheelDirection;
											}
										}

										mapping.Macros.Add(macroKeyboardOrMouse);
									}
								}
							}
						}

						if (keyValuePair.Value.MacroSequence[index].IsPause) {
							var pauseStep = new RewasdJso();
							pauseStep.Pause ??= new Pause();
							var macroPause = (MacroPause)keyValuePair.Value.MacroSequence[index];
							// Zero-length pauses are dropped. Durations are in tens of
							// milliseconds, so 150 ms becomes 15.
							if (macroPause.Duration > 0U) {
								var pauseValue = macroPause.Duration / 10U;
								pauseStep.Pause.Value = pauseValue;
								// Back-to-back pauses merge into the last step, so 100 ms then 200
								// ms become one pause of 30. If the earlier pause was skipped for
								// zero duration, the last step may not be a pause, and this one is
								// then written as its own step.
								if (index > 0 && keyValuePair.Value.MacroSequence[index - 1].IsPause && mapping.Macros.Count > 0 && mapping.Macros[mapping.Macros.Count - 1].Pause != null) {
									var pause = mapping.Macros[mapping.Macros.Count - 1].Pause;
									if (pause != null) {
										var mergedValue = Convert.ToUInt32(pause.Value);
										mergedValue += pauseValue;
										pause.Value = mergedValue;
									}
								}
								else {
									mapping.Macros.Add(pauseStep);
								}
							}
						}

						// In sequences other than one-time and repeat, a break step ends
						// conversion of all remaining steps. In those two types, it is written as
						// a break entry and the loop goes on.
						if (keyValuePair.Value.MacroSequence[index].IsBreak) {
							if (keyValuePair.Value.MacroSequence.MacroSequenceType != MacroSequenceType.Onetime && keyValuePair.Value.MacroSequence.MacroSequenceType != MacroSequenceType.Repeat) {
								break;
							}

							var macroBreak = new RewasdJso();
							macroBreak.Break ??= new Break();

							mapping.Macros.Add(macroBreak);
						}

						// A rumble as the very first step is written only when the binding itself
						// is not flagged as rumble; rumble steps after the first are always
						// considered.
						if ((index == 0 && !keyValuePair.Value.IsRumble && keyValuePair.Value.MacroSequence[0].IsRumble) || (index > 0 && keyValuePair.Value.MacroSequence[index].IsRumble)) {
							var macroRumble = new RewasdJso();
							var jsonRumble = new Rumble();
							// The step is read through dynamic, so Duration and the trigger and
							// motor members are resolved at run time from the step's actual type.
							dynamic rumble = keyValuePair.Value.MacroSequence[index];
							if (rumble.Duration > 0U) {
								var duration = rumble.Duration / 10U;
								// Duration is in tens of milliseconds and capped at 255, so 3000
								// ms becomes 255. A duration under 10 ms gives 0, which leaves
								// Duration unset while the rumble step is still written.
								if (duration > 255U) {
									duration = 255U;
								}

								if (duration > 0U) {
									jsonRumble.Duration = duration;
								}

								// Each amplitude is written only within 1 to 100. Amplitude,
								// Trigger and Motor are created only when an in-range value needs
								// them.
								if (rumble.TriggerLeft > 0 && rumble.TriggerLeft <= 100) {
									jsonRumble.Amplitude ??= new Amplitude();
									jsonRumble.Amplitude.Trigger ??= new Trigger();
									jsonRumble.Amplitude.Trigger.Left = rumble.TriggerLeft;
								}

								if (rumble.TriggerRight > 0 && rumble.TriggerRight <= 100) {
									jsonRumble.Amplitude ??= new Amplitude();
									jsonRumble.Amplitude.Trigger ??= new Trigger();
									jsonRumble.Amplitude.Trigger.Right = rumble.TriggerRight;
								}

								if (rumble.MotorLeft > 0 && rumble.MotorLeft <= 100) {
									jsonRumble.Amplitude ??= new Amplitude();
									jsonRumble.Amplitude.Motor ??= new Motor();
									jsonRumble.Amplitude.Motor.Left = rumble.MotorLeft;
								}

								if (rumble.MotorRight > 0 && rumble.MotorRight <= 100) {
									jsonRumble.Amplitude ??= new Amplitude();
									jsonRumble.Amplitude.Motor ??= new Motor();
									jsonRumble.Amplitude.Motor.Right = rumble.MotorRight;
								}

								macroRumble.Rumble = jsonRumble;
								mapping.Macros.Add(macroRumble);
							}
						}
					}

					// A macro list that ended up empty is removed, so the mapping carries only its
					// condition, description and parameters.
					if (mapping.Macros != null && mapping.Macros.Count == 0) {
						mapping.Macros = null;
					}

					// Every mapping that gets this far is appended, including ones without macros,
					// such as a NoInheritance key in a shift layer.
					mappingList.Add(mapping);
				}
			}

		
		}

 
		#endregion
	}
}
