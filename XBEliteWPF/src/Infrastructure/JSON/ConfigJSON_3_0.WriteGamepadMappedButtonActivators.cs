/*
 * Turns the activator bindings of one gamepad button into mapping entries in the 3.0 JSON
 * configuration. It first gets the JSON root and, for a shift layer, the shift entry whose id is
 * (int)shiftNum + 1. It then reuses the button's single-button mask or adds a new one. For each
 * activator binding it builds one Mapping: a condition with the shift id, the mask id and an
 * activator type, mode and params, plus a macro list. The macro list comes either from the
 * binding's single mapped key or user command, or from the items of its macro sequence, and the
 * mapping is then appended to the mapping list. Bindings with nothing to write, single-activator
 * bindings and unsupported activator types are skipped.
 */
using System;
using System.Collections.Generic;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Infrastructure.JSON
{
    public partial class ConfigJSON_3_0
    {
	    /// <summary>
	    /// Writes at most one mapping per activator of the given button. isShift chooses between
	    /// the base layer and the shift layer given by shiftNum. Every early return before the loop
	    /// leaves the mapping list unchanged for this button.
	    /// </summary>
	    private void WriteGamepadMappedButtonActivators(byte deviceIndex, KeyValuePair<GamepadButton, XBBinding> binding, bool isShift, ShiftModificatorNum shiftNum = ShiftModificatorNum.Shift1)
	    {
		    // Without a JSON root there is nowhere to write, so the method stops before touching
		    // masks or mappings.
		    var rewasdJson = JsonGet(false);
		    if (rewasdJson == null)
			    return;

		    // shiftShift stays null on the base layer. A NoInheritance mapped key later depends on
		    // it and returns from the whole method when it is null, so the remaining activators of
		    // the dictionary are then not written.
		    reWASDConfigJSON_3_0.ShiftShift shiftShift = null;
		    if (isShift)
		    {
			    // The shift layer must already exist in the JSON. A missing list or a missing
			    // matching entry ends the method with nothing written.
			    var ShiftJSONList = JsonGetShiftList(ref rewasdJson, true);
			    if (ShiftJSONList == null)
				    return;
			    // Shift entries are matched by the JSON id (int)shiftNum + 1. For example, a
			    // shiftNum whose value is 2 matches the entry with Id 3.
			    shiftShift = ShiftJSONList.Find(x => x.ShiftShift.Id == (int) shiftNum + 1)?.ShiftShift;
			    if (shiftShift == null)
				    return;
		    }

		    // Both lists are fetched once, before the loop. Each finished mapping is appended to
		    // MappingJSONList at the end of its iteration, and the user command list is only
		    // tested for null before commands are resolved.
		    var MappingJSONList = JsonGetMappingList(ref rewasdJson, true);
		    var UserCommandsJSONList = JsonGetUserCommandsList(ref rewasdJson, true);

		    // A result of 0 means the button has no single-button mask yet. A new id is then
		    // derived from _maskItemConditionDictionary.Count + 1, so with 4 entries the new mask
		    // gets id 5. If adding the mask fails, the method returns without writing any mapping.
		    uint maskId = GetSingleButtonMaskCounter(deviceIndex, binding.Value.GamepadButton);
		    if (maskId == 0)
		    {
			    maskId = (uint) (_maskItemConditionDictionary.Count + 1);

			    var MaskList = JsonGetMaskList(ref rewasdJson, true);
			    if (!JsonAddGamepadSingleButtonMask(deviceIndex, ref MaskList, maskId, binding.Value.GamepadButton))
				    return;
		    }

		    // Each activator (such as long, double, start or release press) is handled on its own,
		    // and all of them share the one mask id found above.
		    foreach (var activatorXbBinding in binding.Value.ActivatorXBBindingDictionary)
		    {
			    // An activator with no macro items, no virtual mapping and no description has
			    // nothing to write, so it is skipped.
			    if (activatorXbBinding.Value.MacroSequence.Count == 0 &&
			        !activatorXbBinding.Value.IsVirtualMappingPresent && !activatorXbBinding.Value.IsDescriptionPresent)
				    continue;

			    // Single-activator sequences produce no mapping here.
			    if (activatorXbBinding.Value.MacroSequence.IsSingleActivator)
				    continue;

			    var mapping = new reWASDConfigJSON_3_0.Mapping();
			    if (mapping.Condition == null)
				    mapping.Condition = new reWASDConfigJSON_3_0.Condition();

			    // The condition's shift id is the same id the shift entry was matched with above.
			    if (isShift)
			    {
				    mapping.Condition.ShiftId = (int) shiftNum + 1;
			    }

			    if (mapping.Condition.Mask == null)
				    mapping.Condition.Mask = new reWASDConfigJSON_3_0.ConditionMask();
			    mapping.Condition.Mask.Id = maskId;

			    // Sequence keys are fixed up before the sequence type and its items are read
			    // below.
			    if (activatorXbBinding.Value.MacroSequence.Count > 0)
				    activatorXbBinding.Value.MacroSequence.FixMacroSequenceKeys();

			    // Defaults to Onetime. A non-empty sequence keeps its own type. With no sequence,
			    // a mapped scan code (other than NoMap) becomes HoldUntilRelease for Long, Double
			    // or Triple and Onetime otherwise, and a user command is always Onetime. For
			    // example, a double press mapped to a key becomes HoldUntilRelease, which later
			    // emits a Down and an Up entry.
			    MacroSequenceType macroSequenceType = MacroSequenceType.Onetime;
			    if (activatorXbBinding.Value.MacroSequence.Count > 0)
				    macroSequenceType = activatorXbBinding.Value.MacroSequence.MacroSequenceType;

			    if (activatorXbBinding.Value.MacroSequence.Count == 0)
			    {
				    if (activatorXbBinding.Value.MappedKey is KeyScanCodeV2 scanCode && scanCode != KeyScanCodeV2.NoMap)
				    {
					    if (activatorXbBinding.Value.MacroSequence.ActivatorType == ActivatorType.Long ||
					        activatorXbBinding.Value.MacroSequence.ActivatorType == ActivatorType.Double ||
					        activatorXbBinding.Value.MacroSequence.ActivatorType == ActivatorType.Triple)
						    macroSequenceType = MacroSequenceType.HoldUntilRelease;
					    else
						    macroSequenceType = MacroSequenceType.Onetime;
				    }

				    if (activatorXbBinding.Value.MappedKey is BaseRewasdUserCommand)
					    macroSequenceType = MacroSequenceType.Onetime;
			    }

			    // Sets the JSON activator type. Only Long, Double, Triple, Start and Release are
			    // supported, and every other type skips the activator.
			    switch (activatorXbBinding.Value.MacroSequence.ActivatorType)
			    {
				    case ActivatorType.Long:
					    mapping.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator
					    {
						    Type = reWASDConfigJSON_3_0.ActivatorType.Long
					    };
					    break;

				    case ActivatorType.Double:
					    mapping.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator
					    {
						    Type = reWASDConfigJSON_3_0.ActivatorType.Double
					    };
					    break;

				    case ActivatorType.Triple:
					    mapping.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator
					    {
						    Type = reWASDConfigJSON_3_0.ActivatorType.Triple
					    };
					    break;

				    case ActivatorType.Start:
				    {
					    // && binds tighter than ||, so a set turbo flag alone skips a Start
					    // activator, as does a non-empty Onetime sequence.
					    if (activatorXbBinding.Value.MacroSequence.Count > 0 &&
					        activatorXbBinding.Value.MacroSequence.MacroSequenceType == MacroSequenceType.Onetime ||
					        activatorXbBinding.Value.turboFlagForCompiler)
						    continue;

					    mapping.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator
					    {
						    Type = reWASDConfigJSON_3_0.ActivatorType.Start
					    };
					    break;
				    }

				    case ActivatorType.Release:
				    {
					    // Same skip rule as for Start: a set turbo flag, or a non-empty Onetime
					    // sequence.
					    if (activatorXbBinding.Value.MacroSequence.Count > 0 &&
					        activatorXbBinding.Value.MacroSequence.MacroSequenceType == MacroSequenceType.Onetime ||
					        activatorXbBinding.Value.turboFlagForCompiler)
						    continue;
					    mapping.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator
					    {
						    Type = reWASDConfigJSON_3_0.ActivatorType.Release
					    };
					    break;
				    }

				    default:
					    continue;
			    }

			    if (mapping.Condition.Mask.Activator == null)
				    continue;

			    // The description is copied only when it is non-empty.
			    if (!string.IsNullOrEmpty(activatorXbBinding.Value.Description))
			    {
				    mapping.Description = activatorXbBinding.Value.Description;
			    }

			    // Picks the activator mode. Long, Double and Triple use ConvertMacroSequenceType,
			    // which can fail and then skips the activator. Start and Release take the value
			    // returned by ConvertMacroSequenceTypeActivator directly. In both paths a Onetime
			    // mode also sets Params.expert to true.
			    switch (activatorXbBinding.Value.MacroSequence.ActivatorType)
			    {
				    case ActivatorType.Long:
				    case ActivatorType.Double:
				    case ActivatorType.Triple:
				    {
					    reWASDConfigJSON_3_0.Mode mode;
					    if (!ConvertMacroSequenceType(activatorXbBinding.Value.MacroSequence.ActivatorType, macroSequenceType, out mode,
						    activatorXbBinding.Value.turboFlagForCompiler, activatorXbBinding.Value.toggleFlagForCompiler,
						    activatorXbBinding.Value.MacroSequence.RepeatCount))
						    continue;
					    mapping.Condition.Mask.Activator.Mode = mode;

					    if (mapping.Condition.Mask.Activator.Mode == reWASDConfigJSON_3_0.Mode.Onetime)
					    {
						    if (mapping.Condition.Mask.Activator.Params == null)
							    mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
						    mapping.Condition.Mask.Activator.Params.expert = true;
					    }

					    break;
				    }

				    case ActivatorType.Start:
				    case ActivatorType.Release:
				    {
					    // Unlike the conversion for Long, Double and Triple, this call has no
					    // failure result, so Start and Release always get a mode.
					    var mode = ConvertMacroSequenceTypeActivator(activatorXbBinding.Value.MacroSequence.ActivatorType,
						    macroSequenceType, activatorXbBinding.Value.turboFlagForCompiler,
						    activatorXbBinding.Value.toggleFlagForCompiler, activatorXbBinding.Value.MacroSequence.RepeatCount);
					    var activatorType = activatorXbBinding.Value.MacroSequence.ActivatorType;
					    switch (activatorType)
					    {
						    case ActivatorType.Start:
						    case ActivatorType.Release:
							    mapping.Condition.Mask.Activator.Mode = mode;
							    if (mode == reWASDConfigJSON_3_0.Mode.Onetime)
							    {
								    if (mapping.Condition.Mask.Activator.Params == null)
									    mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
								    mapping.Condition.Mask.Activator.Params.expert = true;
							    }

							    break;

						    default:
							    continue;
					    }
					    break;
				    }
			    }

			    // Repeat params are written only when neither turbo nor toggle is set. times is
			    // written for a Onetime repeat count above 1 and is clamped to 9999, so 12000
			    // becomes 9999. pause is RepeatInterval / 10, capped at 255, so 1234 becomes 123
			    // and 3000 becomes 255.
			    if (!activatorXbBinding.Value.turboFlagForCompiler && !activatorXbBinding.Value.toggleFlagForCompiler)
			    {
				    if (activatorXbBinding.Value.MacroSequence.IsOnetime &&
				        activatorXbBinding.Value.MacroSequence.RepeatCount > 1)
				    {
					    if (mapping.Condition.Mask.Activator.Params == null)
						    mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();

					    mapping.Condition.Mask.Activator.Params.times =
						    (activatorXbBinding.Value.MacroSequence.RepeatCount <= 9999 ? activatorXbBinding.Value.MacroSequence.RepeatCount : 9999);
				    }

				    if (activatorXbBinding.Value.MacroSequence.IsOnetime &&
				        activatorXbBinding.Value.MacroSequence.RepeatInterval > 0)
				    {
					    if (mapping.Condition.Mask.Activator.Params == null)
						    mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();

					    if (activatorXbBinding.Value.MacroSequence.RepeatInterval <= 2550)
					    {
						    var pause = ((int) activatorXbBinding.Value.MacroSequence.RepeatInterval) / 10;
						    mapping.Condition.Mask.Activator.Params.pause = pause;
					    }
					    else
					    {
						    mapping.Condition.Mask.Activator.Params.pause = 255;
					    }
				    }
			    }
			    else if (activatorXbBinding.Value.turboFlagForCompiler)
			    {
				    if (activatorXbBinding.Value.TurboDelay > 0 && activatorXbBinding.Value.TurboDelay <= 2550)
				    {
					    if (mapping.Condition.Mask.Activator.Params == null)
						    mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();

					    var pause = ((int) activatorXbBinding.Value.TurboDelay) / 10;
					    mapping.Condition.Mask.Activator.Params.pause = pause;
				    }
			    }

			    // A key delay is considered when there is a sequence, when there is no virtual
			    // mapping, or when the mapped key is NoInheritance. A HoldUntilRelease sequence
			    // writes no delay.
			    if (activatorXbBinding.Value.MacroSequence.Count != 0 || !activatorXbBinding.Value.IsVirtualMappingPresent ||
			        activatorXbBinding.Value.MappedKey == KeyScanCodeV2.NoInheritance)
			    {
				    if (activatorXbBinding.Value.MacroSequence.Count <= 0 || !activatorXbBinding.Value.MacroSequence.IsHoldUntilRelease)
				    {
					    // Only delays from 0 to 500 are written, as KeyDelay / 10, so 250 gives
					    // 25. A delay of exactly 10 is not written.
					    if ((activatorXbBinding.Value.MacroSequence.KeyDelay >= 0 && activatorXbBinding.Value.MacroSequence.KeyDelay <= 500) &&
					        (activatorXbBinding.Value.MacroSequence.KeyDelay != 10))
					    {
						    if (mapping.Condition.Mask.Activator.Params == null)
							    mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();

						    var delay = ((int) activatorXbBinding.Value.MacroSequence.KeyDelay) / 10;
						    mapping.Condition.Mask.Activator.Params.delay = delay;
					    }
				    }
			    }

			    // The macro list is created only when there is something to put in it, either
			    // sequence items or a single mapped key. Otherwise it stays null, which is why the
			    // rumble add further down uses ?.
			    if (activatorXbBinding.Value.MacroSequence.Count > 0 ||
			        activatorXbBinding.Value.MacroSequence.Count == 0 && activatorXbBinding.Value.IsVirtualMappingPresent)
			    {
				    if (mapping.Macros == null)
					    mapping.Macros = new List<reWASDConfigJSON_3_0.RewasdJso>();
			    }

			    // Single mapped key path: the activator has no sequence and emits one action for
			    // its mapped key or user command.
			    if (activatorXbBinding.Value.MacroSequence.Count == 0 && activatorXbBinding.Value.IsVirtualMappingPresent)
			    {
				    // NoInheritance writes no macro. It marks this button's mask as unheritable on
				    // the shift entry, and on the base layer, where there is no shift entry, the
				    // method returns.
				    if (activatorXbBinding.Value.MappedKey == KeyScanCodeV2.NoInheritance)
				    {
					    if (shiftShift == null)
						    return;

					    if (shiftShift.UnheritableMasks == null)
						    shiftShift.UnheritableMasks = new List<long>();
					    shiftShift.UnheritableMasks.Add(maskId);
				    }
				    else if (activatorXbBinding.Value.MappedKey is KeyScanCodeV2 bumpScanKey && KeyScanCodeV2.IsValid(bumpScanKey))
				    {
					    // The scan code index is cast to byte, so only its low 8 bits become the
					    // key index used for keyboard ids, mouse ids and the scan code table
					    // lookup.
					    uint marcoKeyInd = (byte) KeyScanCodeV2.GetIndex(bumpScanKey);
					    if (activatorXbBinding.Value.MappedKey.IsGamepad)
					    {
						    // A gamepad key is written only when it maps to a real button that has
						    // a known button description.
						    var button = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(bumpScanKey);
						    if ((button != GamepadButton.BTN_EMPTY) && (GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(button) != null))
						    {
							    var macroGamepad = new reWASDConfigJSON_3_0.RewasdJso();

							    if (macroGamepad.Gamepad == null)
								    macroGamepad.Gamepad = new reWASDConfigJSON_3_0.Gamepad();

							    // For held types the first entry is a Down, and a matching Up
							    // entry follows below. A Onetime type emits a single entry with no
							    // action set.
							    if (macroSequenceType != MacroSequenceType.Onetime)
								    macroGamepad.Gamepad.Action = reWASDConfigJSON_3_0.Action.Down;
							    macroGamepad.Gamepad.Id = 1;
							    macroGamepad.Gamepad.ButtonId = (long) button;
							    // Stick directions are written at full deflection, 32767, as an
							    // absolute value.
							    if (button.IsAnyStickDirection())
							    {
								    macroGamepad.Gamepad.Value = 32767;
								    macroGamepad.Gamepad.Absolute = true;
							    }
							    // Touchpad swipe and zoom get the value 25. On a Start or Release
							    // activator they skip the whole activator, so no mapping is added
							    // for it.
							    if (button.IsTouchpadSwipeOrZoom())
							    {
								    if (activatorXbBinding.Value.MacroSequence.ActivatorType == ActivatorType.Start ||
								        activatorXbBinding.Value.MacroSequence.ActivatorType == ActivatorType.Release)
									    continue;

								    macroGamepad.Gamepad.Value = 25;
							    }

							    string description = XBEliteWPF.Utils.XBUtil.XBUtils.GetGamepadButtonDescription(button);
							    if (!string.IsNullOrEmpty(description))
							    {
								    macroGamepad.Gamepad.Description = description;
							    }

							    mapping.Macros.Add(macroGamepad);

							    // The Up entry repeats the button id and description so that a
							    // held key or button is released.
							    if (macroSequenceType != MacroSequenceType.Onetime)
							    {
								    var macroGamepad2 = new reWASDConfigJSON_3_0.RewasdJso();
								    if (macroGamepad2.Gamepad == null)
									    macroGamepad2.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
								    macroGamepad2.Gamepad.Id = 1;
								    macroGamepad2.Gamepad.ButtonId = (long) button;
								    macroGamepad2.Gamepad.Action = reWASDConfigJSON_3_0.Action.Up;
								    if (!string.IsNullOrEmpty(description))
								    {
									    macroGamepad2.Gamepad.Description = description;
								    }
								    mapping.Macros.Add(macroGamepad2);
							    }
						    }
					    }

					    // Keyboard and mouse keys share one macro entry. A keyboard key uses the
					    // index as its ButtonId and takes its description from SCAN_CODE_TABLE at
					    // that index.
					    if (activatorXbBinding.Value.MappedKey.IsKeyboard || activatorXbBinding.Value.MappedKey.IsMouse)
					    {
						    var macroKeyboardOrMouse = new reWASDConfigJSON_3_0.RewasdJso();
						    if (activatorXbBinding.Value.MappedKey.IsKeyboard)
						    {
							    if (macroKeyboardOrMouse.Keyboard == null)
								    macroKeyboardOrMouse.Keyboard = new reWASDConfigJSON_3_0.MacroKeyboard();
							    if (macroSequenceType != MacroSequenceType.Onetime)
								    macroKeyboardOrMouse.Keyboard.Action = reWASDConfigJSON_3_0.Action.Down;
							    macroKeyboardOrMouse.Keyboard.ButtonId = marcoKeyInd;
							    macroKeyboardOrMouse.Keyboard.Description =
								    KeyScanCodeV2.SCAN_CODE_TABLE[(int) marcoKeyInd].Description;
						    }
						    if (activatorXbBinding.Value.MappedKey.IsMouse)
						    {
							    if (macroKeyboardOrMouse.Mouse == null)
								    macroKeyboardOrMouse.Mouse = new reWASDConfigJSON_3_0.MacroMouse();

							    if (activatorXbBinding.Value.MappedKey.IsMouseDigital)
							    {
								    if (macroSequenceType != MacroSequenceType.Onetime)
									    macroKeyboardOrMouse.Mouse.Action = reWASDConfigJSON_3_0.Action.Down;
								    // Digital mouse buttons are numbered from 1, starting at index
								    // 248, so index 248 becomes ButtonId 1 and index 250 becomes
								    // ButtonId 3.
								    macroKeyboardOrMouse.Mouse.ButtonId = marcoKeyInd - 248u + 1;
							    }

							    // Direction and wheel values are parsed from the key description
							    // and are set only when the helper reports success.
							    if (activatorXbBinding.Value.MappedKey.IsMouseDirection &&
							        GetMouseDirection(activatorXbBinding.Value.MappedKey.Description, out var direction))
							    {
								    macroKeyboardOrMouse.Mouse.Direction = direction;
							    }

							    if (activatorXbBinding.Value.MappedKey.IsMouseWheel &&
							        GetMouseWheelDirection(activatorXbBinding.Value.MappedKey.Description, out var wheelDirection))
							    {
								    macroKeyboardOrMouse.Mouse.Wheel = wheelDirection;
							    }
						    }

						    mapping.Macros.Add(macroKeyboardOrMouse);

						    // The release entry sets Up only for keyboard keys and digital mouse
						    // buttons. Mouse direction and wheel entries are repeated without an
						    // action.
						    if (macroSequenceType != MacroSequenceType.Onetime)
						    {
							    var macroKeyboardOrMouse2 = new reWASDConfigJSON_3_0.RewasdJso();
							    if (activatorXbBinding.Value.MappedKey.IsKeyboard)
							    {
								    if (macroKeyboardOrMouse2.Keyboard == null)
									    macroKeyboardOrMouse2.Keyboard = new reWASDConfigJSON_3_0.MacroKeyboard();
								    macroKeyboardOrMouse2.Keyboard.Action = reWASDConfigJSON_3_0.Action.Up;
								    macroKeyboardOrMouse2.Keyboard.ButtonId = marcoKeyInd;
								    macroKeyboardOrMouse2.Keyboard.Description =
									    KeyScanCodeV2.SCAN_CODE_TABLE[(int) marcoKeyInd].Description;
							    }
							    if (activatorXbBinding.Value.MappedKey.IsMouse)
							    {
								    if (macroKeyboardOrMouse2.Mouse == null)
									    macroKeyboardOrMouse2.Mouse = new reWASDConfigJSON_3_0.MacroMouse();

								    if (activatorXbBinding.Value.MappedKey.IsMouseDigital)
								    {
									    macroKeyboardOrMouse2.Mouse.Action = reWASDConfigJSON_3_0.Action.Up;
									    macroKeyboardOrMouse2.Mouse.ButtonId = marcoKeyInd - 248u + 1;
								    }

								    if (activatorXbBinding.Value.MappedKey.IsMouseDirection &&
								        GetMouseDirection(activatorXbBinding.Value.MappedKey.Description, out var direction))
								    {
									    macroKeyboardOrMouse2.Mouse.Direction = direction;
								    }

								    if (activatorXbBinding.Value.MappedKey.IsMouseWheel &&
								        GetMouseWheelDirection(activatorXbBinding.Value.MappedKey.Description, out var wheelDirection))
								    {
									    macroKeyboardOrMouse2.Mouse.Wheel = wheelDirection;
								    }
							    }

							    mapping.Macros.Add(macroKeyboardOrMouse2);
						    }
					    }
				    }
				    else
				    {
					    // A user command is written only when the command list exists and
					    // GetUserCommandId returns a non-zero id. Id 0 is treated as unresolved
					    // and nothing is added.
					    if (activatorXbBinding.Value.MappedKey is BaseRewasdUserCommand bumpCommand &&
					        UserCommandsJSONList != null)
					    {
						    var commandId = GetUserCommandId(ref rewasdJson, bumpCommand, true);
						    if (commandId != 0)
						    {
							    var macroUserCommand = new reWASDConfigJSON_3_0.RewasdJso();
							    if (macroUserCommand.UserCommand == null)
								    macroUserCommand.UserCommand = new reWASDConfigJSON_3_0.UserCommand();
							    macroUserCommand.UserCommand.Id = commandId;

							    mapping.Macros.Add(macroUserCommand);
						    }
					    }
				    }
			    }

			    // Makes sure stick compensation is written at most once per activator, even when
			    // the sequence holds several compensation items.
			    bool onetimeCompensationAdded = false;
			    // Each sequence item is tested against every item kind in turn and turned into
			    // zero or more macro entries, kept in sequence order.
			    for (int lsI = 0; lsI < activatorXbBinding.Value.MacroSequence.Count; lsI++)
			    {
				    if (activatorXbBinding.Value.MacroSequence[lsI].IsTouchSwipe)
				    {
					    var touchSwipe = (MacroTouchSwipe) activatorXbBinding.Value.MacroSequence[lsI];
					    // Only a real swipe button with a positive duration is written. Duration /
					    // 10 becomes the value, so 500 gives 50, and GamepadIndex 0 becomes
					    // gamepad Id 1.
					    if (touchSwipe.GamepadButton.IsTouchpadSwipe() && touchSwipe.Duration > 0)
					    {
						    var macroGamepad = new reWASDConfigJSON_3_0.RewasdJso();

						    if (macroGamepad.Gamepad == null)
							    macroGamepad.Gamepad = new reWASDConfigJSON_3_0.Gamepad();

						    var bType = touchSwipe.GamepadButton;
						    macroGamepad.Gamepad.Id = touchSwipe.GamepadIndex + 1;
						    macroGamepad.Gamepad.ButtonId = (long) bType;
						    var time = ((int) touchSwipe.Duration) / 10;
						    macroGamepad.Gamepad.Value = time;
						    string description = XBEliteWPF.Utils.XBUtil.XBUtils.GetGamepadButtonDescription(bType);
						    if (description != "")
						    {
							    macroGamepad.Gamepad.Description = description;
						    }

						    mapping.Macros.Add(macroGamepad);
					    }
				    }

				    if (activatorXbBinding.Value.MacroSequence[lsI].IsTouchZoom)
				    {
					    var touchZoom = (MacroTouchZoom) activatorXbBinding.Value.MacroSequence[lsI];
					    // Same rules as for swipe: a zoom button, a positive duration, a value of
					    // Duration / 10 and gamepad Id = GamepadIndex + 1.
					    if (touchZoom.GamepadButton.IsTouchpadZoom() && touchZoom.Duration > 0)
					    {
						    var macroGamepad = new reWASDConfigJSON_3_0.RewasdJso();

						    if (macroGamepad.Gamepad == null)
							    macroGamepad.Gamepad = new reWASDConfigJSON_3_0.Gamepad();

						    var bType = touchZoom.GamepadButton;
						    macroGamepad.Gamepad.Id = touchZoom.GamepadIndex + 1;
						    macroGamepad.Gamepad.ButtonId = (long) bType;
						    var time = ((int) touchZoom.Duration) / 10;
						    macroGamepad.Gamepad.Value = time;
						    string description = XBEliteWPF.Utils.XBUtil.XBUtils.GetGamepadButtonDescription(bType);
						    if (description != "")
						    {
							    macroGamepad.Gamepad.Description = description;
						    }

						    mapping.Macros.Add(macroGamepad);
					    }
				    }

				    if (activatorXbBinding.Value.MacroSequence[lsI].IsGamepadStick)
				    {
					    var stick = (MacroGamepadStick) activatorXbBinding.Value.MacroSequence[lsI];
					    if (stick.GamepadButtonDescription.Button.IsAnyStickDirection())
					    {
						    var macroGamepad = new reWASDConfigJSON_3_0.RewasdJso();

						    if (macroGamepad.Gamepad == null)
							    macroGamepad.Gamepad = new reWASDConfigJSON_3_0.Gamepad();

						    var defectionPrecentage = stick.DeflectionPercentage;
						    var bType = stick.GamepadButtonDescription.Button;
						    // A negative deflection is written as a positive one on the opposite
						    // axis direction. For example, -50 on one direction becomes 50 on the
						    // reversed direction, scaled against the full-scale value 32767.
						    if (defectionPrecentage < 0)
						    {
							    defectionPrecentage = Math.Abs(defectionPrecentage);
							    bType = bType.RevertStickAxis();
						    }

						    macroGamepad.Gamepad.Id = stick.GamepadIndex + 1;
						    macroGamepad.Gamepad.ButtonId = (long) bType;
						    macroGamepad.Gamepad.Value = 32767 * defectionPrecentage / 100;
						    macroGamepad.Gamepad.Absolute = true;
						    // Values are absolute unless the item is relative.
						    if (stick.Relative)
						    {
							    macroGamepad.Gamepad.Absolute = false;
						    }
						    string description = XBEliteWPF.Utils.XBUtil.XBUtils.GetGamepadButtonDescription(bType);
						    if (description != "")
						    {
							    macroGamepad.Gamepad.Description = description;
						    }

						    mapping.Macros.Add(macroGamepad);
					    }
				    }

				    // Compensation is written only in Onetime sequences. Each non-zero axis adds
				    // one virtual stick entry on the right or up direction button of that stick,
				    // and axes that are zero add nothing.
				    if (activatorXbBinding.Value.MacroSequence[lsI].IsGamepadStickCompensation &&
				        activatorXbBinding.Value.MacroSequence.MacroSequenceType == MacroSequenceType.Onetime && !onetimeCompensationAdded)
				    {
					    var stickCompensation = (MacroGamepadStickCompensation) activatorXbBinding.Value.MacroSequence[lsI];
					    if (stickCompensation.LeftStickX != 0)
					    {
						    mapping.Macros.Add(CreateVirtualStickCompensation(stickCompensation.GamepadIndex,
							    GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, stickCompensation.LeftStickX));
					    }

					    if (stickCompensation.LeftStickY != 0)
					    {
						    mapping.Macros.Add(CreateVirtualStickCompensation(stickCompensation.GamepadIndex,
							    GamepadButton.BTN_LEFT_THUMBSTICK_UP, stickCompensation.LeftStickY));
					    }

					    if (stickCompensation.RightStickX != 0)
					    {
						    mapping.Macros.Add(CreateVirtualStickCompensation(stickCompensation.GamepadIndex,
							    GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT, stickCompensation.RightStickX));
					    }

					    if (stickCompensation.RightStickY != 0)
					    {
						    mapping.Macros.Add(CreateVirtualStickCompensation(stickCompensation.GamepadIndex,
							    GamepadButton.BTN_RIGHT_THUMBSTICK_UP, stickCompensation.RightStickY));
					    }

					    onetimeCompensationAdded = true;
				    }

				    if (activatorXbBinding.Value.MacroSequence[lsI].IsGamepadBinding)
				    {
					    var binded = (MacroGamepadBinding) activatorXbBinding.Value.MacroSequence[lsI];
					    var macroGamepad = new reWASDConfigJSON_3_0.RewasdJso();
					    if (macroGamepad.Gamepad == null)
						    macroGamepad.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
					    macroGamepad.Gamepad.Id = binded.GamepadIndex + 1;
					    macroGamepad.Gamepad.ButtonId = (long) binded.GamepadButtonDescription.Button;
					    string description = XBEliteWPF.Utils.XBUtil.XBUtils.GetGamepadButtonDescription(binded.GamepadButtonDescription.Button);
					    if (description != "")
					    {
						    macroGamepad.Gamepad.Description = description;
					    }

					    // Actions are set only for sequences that are not Onetime. Down,
					    // SingleDown and Up map directly, and any other key type leaves the action
					    // unset.
					    if (activatorXbBinding.Value.MacroSequence.MacroSequenceType != MacroSequenceType.Onetime)
					    {
						    if (binded.MacroKeyType == MacroKeyType.Down)
						    {
							    macroGamepad.Gamepad.Action = reWASDConfigJSON_3_0.Action.Down;
						    }
						    else if (binded.MacroKeyType == MacroKeyType.SingleDown)
						    {
							    macroGamepad.Gamepad.Action = reWASDConfigJSON_3_0.Action.SingleDown;
						    }
						    else if (binded.MacroKeyType == MacroKeyType.Up)
						    {
							    macroGamepad.Gamepad.Action = reWASDConfigJSON_3_0.Action.Up;
						    }
					    }

					    mapping.Macros.Add(macroGamepad);
				    }

				    if (activatorXbBinding.Value.MacroSequence[lsI].IsKeyBinding)
				    {
					    var binded = (MacroKeyBinding) activatorXbBinding.Value.MacroSequence[lsI];
					    // An invalid scan code skips the rest of the checks for this item,
					    // including the pause, break and rumble checks, and moves on to the next
					    // item.
					    if (!KeyScanCodeV2.IsValid(binded.KeyScanCode))
						    continue;
					    uint macroKeyInd = (byte) KeyScanCodeV2.GetIndex(binded.KeyScanCode);

					    // NoInheritance items write nothing inside a sequence. Other keys follow
					    // the same gamepad, keyboard and mouse rules as the single mapped key,
					    // except that the action comes from the item's MacroKeyType instead of a
					    // Down and Up pair.
					    if (binded.KeyScanCode != KeyScanCodeV2.NoInheritance)
					    {
						    if (binded.KeyScanCode.IsGamepad)
						    {
							    var button = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(binded.KeyScanCode);
							    if ((button != GamepadButton.BTN_EMPTY) && (GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(button) != null))
							    {
								    var macroGamepad = new reWASDConfigJSON_3_0.RewasdJso();

								    if (macroGamepad.Gamepad == null)
									    macroGamepad.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
								    macroGamepad.Gamepad.Id = 1;
								    macroGamepad.Gamepad.ButtonId = (long) button;
								    if (button.IsAnyStickDirection())
								    {
									    macroGamepad.Gamepad.Value = 32767;
									    macroGamepad.Gamepad.Absolute = true;
								    }
								    // Unlike the single mapped key path, a swipe or zoom inside a
								    // sequence is never skipped for Start or Release activators.
								    // It just gets the value 25.
								    if (button.IsTouchpadSwipeOrZoom())
								    {
									    macroGamepad.Gamepad.Value = 25;
								    }
								    string description = XBEliteWPF.Utils.XBUtil.XBUtils.GetGamepadButtonDescription(button);
								    if (!string.IsNullOrEmpty(description))
								    {
									    macroGamepad.Gamepad.Description = description;
								    }

								    if (activatorXbBinding.Value.MacroSequence.MacroSequenceType != MacroSequenceType.Onetime)
								    {
									    if (binded.MacroKeyType == MacroKeyType.Down)
									    {
										    macroGamepad.Gamepad.Action = reWASDConfigJSON_3_0.Action.Down;
									    }
									    else if (binded.MacroKeyType == MacroKeyType.SingleDown)
									    {
										    macroGamepad.Gamepad.Action = reWASDConfigJSON_3_0.Action.SingleDown;
									    }
									    else if (binded.MacroKeyType == MacroKeyType.Up)
									    {
										    macroGamepad.Gamepad.Action = reWASDConfigJSON_3_0.Action.Up;
									    }
								    }

								    mapping.Macros.Add(macroGamepad);
							    }
						    }

						    if (binded.KeyScanCode.IsKeyboard || binded.KeyScanCode.IsMouse)
						    {
							    var macroKeyboardOrMouse = new reWASDConfigJSON_3_0.RewasdJso();
							    if (binded.KeyScanCode.IsKeyboard)
							    {
								    if (macroKeyboardOrMouse.Keyboard == null)
									    macroKeyboardOrMouse.Keyboard = new reWASDConfigJSON_3_0.MacroKeyboard();
								    macroKeyboardOrMouse.Keyboard.ButtonId = macroKeyInd;
								    macroKeyboardOrMouse.Keyboard.Description =
									    KeyScanCodeV2.SCAN_CODE_TABLE[(int) macroKeyInd].Description;

								    if (activatorXbBinding.Value.MacroSequence.MacroSequenceType != MacroSequenceType.Onetime)
								    {
									    if (binded.MacroKeyType == MacroKeyType.Down)
									    {
										    macroKeyboardOrMouse.Keyboard.Action = reWASDConfigJSON_3_0.Action.Down;
									    }
									    else if (binded.MacroKeyType == MacroKeyType.SingleDown)
									    {
										    macroKeyboardOrMouse.Keyboard.Action = reWASDConfigJSON_3_0.Action.SingleDown;
									    }
									    else if (binded.MacroKeyType == MacroKeyType.Up)
									    {
										    macroKeyboardOrMouse.Keyboard.Action = reWASDConfigJSON_3_0.Action.Up;
									    }
								    }
							    }
							    if (binded.KeyScanCode.IsMouse)
							    {
								    if (macroKeyboardOrMouse.Mouse == null)
									    macroKeyboardOrMouse.Mouse = new reWASDConfigJSON_3_0.MacroMouse();
								    if (binded.KeyScanCode.IsMouseDigital)
								    {
									    // Same numbering as the single mapped key path: index 248
									    // becomes mouse ButtonId 1.
									    macroKeyboardOrMouse.Mouse.ButtonId = macroKeyInd - 248u + 1;
									    if (activatorXbBinding.Value.MacroSequence.MacroSequenceType != MacroSequenceType.Onetime)
									    {
										    if (binded.MacroKeyType == MacroKeyType.Down)
										    {
											    macroKeyboardOrMouse.Mouse.Action = reWASDConfigJSON_3_0.Action.Down;
										    }
										    else if (binded.MacroKeyType == MacroKeyType.SingleDown)
										    {
											    macroKeyboardOrMouse.Mouse.Action = reWASDConfigJSON_3_0.Action.SingleDown;
										    }
										    else if (binded.MacroKeyType == MacroKeyType.Up)
										    {
											    macroKeyboardOrMouse.Mouse.Action = reWASDConfigJSON_3_0.Action.Up;
										    }
									    }
								    }
								    if (binded.KeyScanCode.IsMouseDirection &&
								        GetMouseDirection(binded.KeyScanCode.Description, out var direction))
								    {
									    macroKeyboardOrMouse.Mouse.Direction = direction;
								    }

								    if (binded.KeyScanCode.IsMouseWheel &&
								        GetMouseWheelDirection(binded.KeyScanCode.Description, out var wheelDirection))
								    {
									    macroKeyboardOrMouse.Mouse.Wheel = wheelDirection;
								    }
							    }

							    mapping.Macros.Add(macroKeyboardOrMouse);
						    }
					    }
				    }

				    if (activatorXbBinding.Value.MacroSequence[lsI].IsPause)
				    {
					    var macroPause = new reWASDConfigJSON_3_0.RewasdJso();
					    if (macroPause.Pause == null)
						    macroPause.Pause = new reWASDConfigJSON_3_0.Pause();
					    var pause = (MacroPause) activatorXbBinding.Value.MacroSequence[lsI];
					    // A pause with no positive duration writes nothing. Because of that, the
					    // next pause after it is not merged and starts a new entry.
					    if (pause.Duration > 0)
					    {
						    var time = pause.Duration / 10;
						    macroPause.Pause.Value = time;

						    if (lsI > 0 && activatorXbBinding.Value.MacroSequence[lsI - 1].IsPause && mapping.Macros.Count > 0 && mapping.Macros[mapping.Macros.Count - 1].Pause != null)
						    {
							    // Consecutive pause entries in the sequence are merged into one
							    // JSON pause by adding to the last emitted entry. For example, 300
							    // then 450 become a single value of 30 + 45 = 75. The merge
							    // happens only when the previous sequence item was also a pause
							    // and was written as the last macro (a zero pause is not).
							    var lastPause = mapping.Macros[mapping.Macros.Count - 1].Pause;
							    if (lastPause != null)
							    {
								    var value = Convert.ToUInt32(lastPause.Value);
								    value += time;
								    lastPause.Value = value;
							    }
						    }
						    else
						    {
							    mapping.Macros.Add(macroPause);
						    }
					    }
				    }

				    if (activatorXbBinding.Value.MacroSequence[lsI].IsBreak)
				    {
					    // A break in a sequence that is not Onetime stops reading the sequence, so
					    // later items are not written. A Onetime sequence writes it as a Break
					    // entry.
					    if (activatorXbBinding.Value.MacroSequence.MacroSequenceType != MacroSequenceType.Onetime)
					    {
						    break;
					    }

					    var macroBreak = new reWASDConfigJSON_3_0.RewasdJso();
					    if (macroBreak.Break == null)
						    macroBreak.Break = new reWASDConfigJSON_3_0.Break();

					    mapping.Macros.Add(macroBreak);
				    }

				    // A rumble in the first position is written only when the binding itself is
				    // not marked as rumble. Rumble items in later positions are always written.
				    if ((lsI == 0 && !activatorXbBinding.Value.IsRumble &&
				         activatorXbBinding.Value.MacroSequence[0].IsRumble) ||
				        (lsI > 0 && activatorXbBinding.Value.MacroSequence[lsI].IsRumble))
				    {
					    var macroRumble = new reWASDConfigJSON_3_0.RewasdJso();
					    if (macroRumble.Rumble == null)
						    macroRumble.Rumble = new reWASDConfigJSON_3_0.Rumble();
					    var rumble = (MacroRumble) activatorXbBinding.Value.MacroSequence[lsI];
					    if (rumble.Duration > 0)
					    {
						    // The duration is divided by 10 and capped at 255, so 3000 gives 300,
						    // which becomes 255. A result of 0 leaves Duration unset.
						    var time = ((int) rumble.Duration) / 10;
						    if (time > 25500 / 100)
							    time = 25500 / 100;

						    if (time > 0)
							    macroRumble.Rumble.Duration = time;

						    // Each trigger and motor amplitude is written only when it lies from 1
						    // to 100. The Amplitude and sub-objects are created only when needed,
						    // so a rumble with no valid amplitude has no Amplitude object.
						    if (rumble.TriggerLeft > 0 && rumble.TriggerLeft <= 100)
						    {
							    if (macroRumble.Rumble.Amplitude == null)
								    macroRumble.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
							    if (macroRumble.Rumble.Amplitude.Trigger == null)
								    macroRumble.Rumble.Amplitude.Trigger = new reWASDConfigJSON_3_0.Trigger();
							    macroRumble.Rumble.Amplitude.Trigger.Left = rumble.TriggerLeft;
						    }

						    if (rumble.TriggerRight > 0 && rumble.TriggerRight <= 100)
						    {
							    if (macroRumble.Rumble.Amplitude == null)
								    macroRumble.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
							    if (macroRumble.Rumble.Amplitude.Trigger == null)
								    macroRumble.Rumble.Amplitude.Trigger = new reWASDConfigJSON_3_0.Trigger();
							    macroRumble.Rumble.Amplitude.Trigger.Right = rumble.TriggerRight;
						    }

						    if (rumble.MotorLeft > 0 && rumble.MotorLeft <= 100)
						    {
							    if (macroRumble.Rumble.Amplitude == null)
								    macroRumble.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
							    if (macroRumble.Rumble.Amplitude.Motor == null)
								    macroRumble.Rumble.Amplitude.Motor = new reWASDConfigJSON_3_0.Motor();
							    macroRumble.Rumble.Amplitude.Motor.Left = rumble.MotorLeft;
						    }

						    if (rumble.MotorRight > 0 && rumble.MotorRight <= 100)
						    {
							    if (macroRumble.Rumble.Amplitude == null)
								    macroRumble.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
							    if (macroRumble.Rumble.Amplitude.Motor == null)
								    macroRumble.Rumble.Amplitude.Motor = new reWASDConfigJSON_3_0.Motor();
							    macroRumble.Rumble.Amplitude.Motor.Right = rumble.MotorRight;
						    }

						    mapping.Macros?.Add(macroRumble);
					    }
				    }
			    }

			    // An empty macro list is cleared to null, so the mapping carries no empty Macros
			    // list.
			    if (mapping.Macros != null && mapping.Macros.Count == 0)
			    {
				    mapping.Macros = null;
			    }

			    // Every activator that gets this far adds a mapping, including one whose macros
			    // were all dropped, as long as it has its activator condition.
			    MappingJSONList.Add(mapping);
		    }
	    }
    }
}
