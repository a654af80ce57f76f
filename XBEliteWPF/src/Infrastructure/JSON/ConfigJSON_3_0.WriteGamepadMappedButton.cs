/*
 * Converts one gamepad button's single-press binding into a mapping entry of the version 3.0 JSON
 * config and appends it to the root document's mapping list. The entry's condition points at a
 * mask id, which is either the caller's complex-mask id or a single-button mask that is looked up
 * or created here, plus an optional shift id. Activator mode and parameters come from the macro
 * sequence, turbo and toggle flags, and the timing values. The Macros list then gets entries for
 * an activator rumble, a direct virtual mapping (gamepad, keyboard, mouse or user command) and
 * each step of the macro sequence. The mapping is written only if it ends up with macros,
 * hardware, a mouse region or a description; any early return leaves it unwritten.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using Manatee.Json;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.ViewModels;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.XBUtil;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;


namespace XBEliteWPF.Infrastructure.JSON
{
	public partial class ConfigJSON_3_0
	{
		/// <summary>
		/// The optional flags let callers leave out zero-rumble, macro or description output. When
		/// complexMask is true, complexMaskCounter must be a nonzero mask id, or nothing is
		/// written.
		/// </summary>
		private void WriteGamepadMappedButton(byte deviceIndex, XBBinding binding, bool isShift, ShiftModificatorNum shiftNum = ShiftModificatorNum.Shift1, bool complexMask = false, uint complexMaskCounter = 0, bool saveZeroRumble = true, bool saveMacros = true, bool saveDescription = true)
		{
			var singleActivator = binding.SingleActivator;
			if (singleActivator == null)
				return;
			// Every early return below happens before the mapping is appended, so a failed lookup
			// drops the whole binding.
			var rootJson = JsonGet(false);
			if (rootJson == null)
				return;
			//Shift
			reWASDConfigJSON_3_0.ShiftShift shiftSchema = null;
			if (isShift)
			{
				// Only shifted bindings need the shift schema. It is kept so that NoInheritance
				// keys can later add this mask to its UnheritableMasks list.
				var jsonShiftList = JsonGetShiftList(ref rootJson, true);
				if (jsonShiftList == null)
					return;
				// Shift ids in the JSON are the shift enum value plus one.
				var jsonShiftElement = jsonShiftList.Find(x => x.ShiftShift.Id == ((int)shiftNum + 1));
				shiftSchema = jsonShiftElement?.ShiftShift;
				if (shiftSchema == null)
					return;
			}
			//Mapping
			var jsonMappingList = JsonGetMappingList(ref rootJson, true);
			// The user-commands list is only checked for null further down, where it decides
			// whether a user-command target is written.
			var jsonUserCommandsList = JsonGetUserCommandsList(ref rootJson, true);
			uint maskCounter;
			if (complexMask)
			{
				maskCounter = complexMaskCounter;
			}
			else
			{
				// A zero result means this device and button have no single-button mask yet.
				maskCounter = GetSingleButtonMaskCounter(deviceIndex, binding.GamepadButton);
				if (maskCounter == 0)
				{
					// A new mask id is the dictionary count plus one. For example, three existing
					// conditions give id 4.
					maskCounter = (uint)(_maskItemConditionDictionary.Count + 1);
					var jsonMaskList = JsonGetMaskList(ref rootJson, true);
					if (!JsonAddGamepadSingleButtonMask(deviceIndex, ref jsonMaskList, maskCounter, binding.GamepadButton))
						return;
				}
			}
			// A zero id can still get here from the complex-mask path, and zero is never a valid
			// mask reference.
			if (maskCounter == 0)
				return;
			// A binding with no macro steps, no virtual mapping and no description produces no
			// mapping, even if it has an activator rumble.
			if (binding.SingleActivator.MacroSequence.Count == 0 && !binding.SingleActivator.IsVirtualMappingPresent && !binding.SingleActivator.IsDescriptionPresent)
				return;
			var mapping = new reWASDConfigJSON_3_0.Mapping();
			if (mapping.Condition == null)
				mapping.Condition = new reWASDConfigJSON_3_0.Condition();
			if (isShift)
			{
				mapping.Condition.ShiftId = (long)(shiftNum + 1);
			}
			if (mapping.Condition.Mask == null)
				mapping.Condition.Mask = new reWASDConfigJSON_3_0.ConditionMask();
			mapping.Condition.Mask.Id = maskCounter;
			if (singleActivator.MacroSequence.Count > 0)
			{
				// Sequence keys are normalized before anything below reads their scan codes.
				singleActivator.MacroSequence.FixMacroSequenceKeys();
			}
			// A virtual mapping or a description starts the activator as Single/Onetime. Either
			// mode can be replaced by the macro-type conversion below or by the hold-until-release
			// conversion in the macro section.
			if (singleActivator.IsVirtualMappingPresent || !string.IsNullOrEmpty(singleActivator.Description))
			{
				if (mapping.Condition.Mask.Activator == null)
					mapping.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator { Type = reWASDConfigJSON_3_0.ActivatorType.Single };
				mapping.Condition.Mask.Activator.Type = reWASDConfigJSON_3_0.ActivatorType.Single;
				mapping.Condition.Mask.Activator.Mode = reWASDConfigJSON_3_0.Mode.Onetime;
			}
			if (singleActivator.MacroSequence.Count > 0 || singleActivator.IsRumble)
			{
				if (mapping.Condition.Mask.Activator == null)
					mapping.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator { Type = reWASDConfigJSON_3_0.ActivatorType.Single };
				// The conversion returns false when it yields no mode. The Onetime mode keeps
				// whatever was set before, or stays unset if the activator was just created.
				if (ConvertMacroSequenceType(ActivatorType.Single, singleActivator.MacroSequence.MacroSequenceType, out var macroSequenceType, singleActivator.turboFlagForCompiler, singleActivator.toggleFlagForCompiler, singleActivator.MacroSequence.RepeatCount))
				{
					mapping.Condition.Mask.Activator.Mode = macroSequenceType;
					// A converted Onetime mode always gets the expert flag in its params.
					if (mapping.Condition.Mask.Activator.Mode == reWASDConfigJSON_3_0.Mode.Onetime)
					{
						if (mapping.Condition.Mask.Activator.Params == null)
							mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
						mapping.Condition.Mask.Activator.Params.expert = true;
					}
				}
				// Repeat count and repeat interval are written only for plain (non-turbo,
				// non-toggle) sequences. Turbo uses its own delay instead.
				if (!singleActivator.turboFlagForCompiler && !singleActivator.toggleFlagForCompiler)
				{
					if (singleActivator.MacroSequence.IsOnetime && singleActivator.MacroSequence.RepeatCount > 1)
					{
						if (mapping.Condition.Mask.Activator.Params == null)
							mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
						// Repeats are capped at 9999. For example, 12000 is written as 9999, and a
						// count of 1 writes no times param.
						mapping.Condition.Mask.Activator.Params.times = singleActivator.MacroSequence.RepeatCount <= 9999 ? singleActivator.MacroSequence.RepeatCount : 9999;
					}
					if (singleActivator.MacroSequence.IsOnetime && singleActivator.MacroSequence.RepeatInterval > 0)
					{
						if (mapping.Condition.Mask.Activator.Params == null)
							mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();

						// The interval is stored divided by 10 (integer division), so 2550 is the
						// largest value that fits 255. For example, 1234 becomes 123, and anything
						// above 2550 is clamped to 0xFF (255).
						if (singleActivator.MacroSequence.RepeatInterval <= 2550)
						{
							var pause = singleActivator.MacroSequence.RepeatInterval / 10;
							mapping.Condition.Mask.Activator.Params.pause = pause;
						}
						else
						{
							mapping.Condition.Mask.Activator.Params.pause = 0xFF;
						}
					}
				}
				else if (singleActivator.turboFlagForCompiler && singleActivator.TurboDelay > 0 && singleActivator.TurboDelay <= 2550)
				{
					if (mapping.Condition.Mask.Activator.Params == null)
						mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
					uint pause = singleActivator.TurboDelay / (uint)10;
					mapping.Condition.Mask.Activator.Params.pause = pause;
				}
				// Key delay applies to macro sequences and to bindings without a virtual mapping.
				// It also applies to a NoInheritance virtual mapping.
				if (singleActivator.MacroSequence.Count != 0 || !singleActivator.IsVirtualMappingPresent || singleActivator.MappedKey == KeyScanCodeV2.NoInheritance)
				{
					// Hold-until-release macro sequences never get a delay param.
					if (!(singleActivator.MacroSequence.Count > 0 && singleActivator.MacroSequence.IsHoldUntilRelease))
					{
						// Only delays from 0 to 500 other than exactly 10 are written. For
						// example, 250 becomes delay 25, 10 writes nothing and 600 writes nothing.
						if (singleActivator.MacroSequence.KeyDelay >= 0 && singleActivator.MacroSequence.KeyDelay <= 500 && singleActivator.MacroSequence.KeyDelay != 10)
						{
							if (mapping.Condition.Mask.Activator.Params == null)
								mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
							int delay = singleActivator.MacroSequence.KeyDelay / 10;
							mapping.Condition.Mask.Activator.Params.delay = delay;
						}
					}
				}
			}
			// Writes the activator's own rumble as the first macro entry, ahead of any virtual
			// mapping or sequence step.
			if (saveZeroRumble && singleActivator.IsRumble && singleActivator.RumbleDuration > 0)
			{
				// Duration is divided by 10. A RumbleDuration from 1 to 9 gives 0, so the entry is
				// still added but without a Duration.
				var duration = singleActivator.RumbleDuration / (uint)10;
				// At least one enabled channel must have a speed from 1 to 100. Otherwise no
				// rumble entry is created at all.
				if ((singleActivator.IsRumbleLeftTrigger && singleActivator.RumbleLeftTriggerSpeed > 0 && singleActivator.RumbleLeftTriggerSpeed <= 100)
					 || (singleActivator.IsRumbleRightTrigger && singleActivator.RumbleRightTriggerSpeed > 0 && singleActivator.RumbleRightTriggerSpeed <= 100)
					 || (singleActivator.IsRumbleLeftMotor && singleActivator.RumbleLeftMotorSpeed > 0 && singleActivator.RumbleLeftMotorSpeed <= 100)
					 || (singleActivator.IsRumbleRightMotor && singleActivator.RumbleRightMotorSpeed > 0 && singleActivator.RumbleRightMotorSpeed <= 100))
				{
					if (mapping.Macros == null)
						mapping.Macros = new List<reWASDConfigJSON_3_0.RewasdJso>();
					var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
					rewasdJson.Rumble = new reWASDConfigJSON_3_0.Rumble();
					// Durations above 255 after division are clamped. For example, 3000 becomes
					// 300, which is then written as 0xFF.
					if (duration <= 255)
					{
						if (duration > 0)
							rewasdJson.Rumble.Duration = duration;
					}
					else
					{
						rewasdJson.Rumble.Duration = 0xFF;
					}
					// Each channel is filled only if it passes its own 1..100 check, so a rumble
					// entry can carry any subset of the four amplitudes.
					if (singleActivator.IsRumbleLeftTrigger && singleActivator.RumbleLeftTriggerSpeed > 0 && singleActivator.RumbleLeftTriggerSpeed <= 100)
					{
						if (rewasdJson.Rumble.Amplitude == null) rewasdJson.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
						if (rewasdJson.Rumble.Amplitude.Trigger == null) rewasdJson.Rumble.Amplitude.Trigger = new reWASDConfigJSON_3_0.Trigger();
						rewasdJson.Rumble.Amplitude.Trigger.Left = (uint)singleActivator.RumbleLeftTriggerSpeed;
					}
					if (singleActivator.IsRumbleRightTrigger && singleActivator.RumbleRightTriggerSpeed > 0 && singleActivator.RumbleRightTriggerSpeed <= 100)
					{
						if (rewasdJson.Rumble.Amplitude == null) rewasdJson.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
						if (rewasdJson.Rumble.Amplitude.Trigger == null) rewasdJson.Rumble.Amplitude.Trigger = new reWASDConfigJSON_3_0.Trigger();
						rewasdJson.Rumble.Amplitude.Trigger.Right = (uint)singleActivator.RumbleRightTriggerSpeed;
					}
					if (singleActivator.IsRumbleLeftMotor && singleActivator.RumbleLeftMotorSpeed > 0 && singleActivator.RumbleLeftMotorSpeed <= 100)
					{
						if (rewasdJson.Rumble.Amplitude == null) rewasdJson.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
						if (rewasdJson.Rumble.Amplitude.Motor == null) rewasdJson.Rumble.Amplitude.Motor = new reWASDConfigJSON_3_0.Motor();
						rewasdJson.Rumble.Amplitude.Motor.Left = (uint)singleActivator.RumbleLeftMotorSpeed;
					}
					if (singleActivator.IsRumbleRightMotor && singleActivator.RumbleRightMotorSpeed > 0 && singleActivator.RumbleRightMotorSpeed <= 100)
					{
						if (rewasdJson.Rumble.Amplitude == null) rewasdJson.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
						if (rewasdJson.Rumble.Amplitude.Motor == null) rewasdJson.Rumble.Amplitude.Motor = new reWASDConfigJSON_3_0.Motor();
						rewasdJson.Rumble.Amplitude.Motor.Right = (uint)singleActivator.RumbleRightMotorSpeed;
					}
					mapping.Macros.Add(rewasdJson);
				}
			}
			// A description forces a mode onto the activator when none was set, so the entry has
			// an activation mode even without macros.
			if (saveDescription && !string.IsNullOrEmpty(singleActivator.Description))
			{
				mapping.Description = singleActivator.Description;
				if (mapping.Condition.Mask.Activator.Mode == null)
					mapping.Condition.Mask.Activator.Mode = reWASDConfigJSON_3_0.Mode.Onetime;
			}
			if (saveMacros)
			{
				// The list may already exist from the rumble block. It is created here only when a
				// sequence or virtual mapping will add entries.
				if (singleActivator.MacroSequence.Count > 0 || (singleActivator.MacroSequence.Count == 0 && singleActivator.IsVirtualMappingPresent))
				{
					if (mapping.Macros == null)
						mapping.Macros = new List<reWASDConfigJSON_3_0.RewasdJso>();
				}
				// A virtual mapping without macro steps is written as a hold-until-release
				// activator with a repeat count of 1, plus one target entry.
				if (singleActivator.MacroSequence.Count == 0 && singleActivator.IsVirtualMappingPresent)
				{
					if (ConvertMacroSequenceType(ActivatorType.Single, MacroSequenceType.HoldUntilRelease, out var hMacroSequenceType, singleActivator.turboFlagForCompiler, singleActivator.toggleFlagForCompiler, 1))
					{
						mapping.Condition.Mask.Activator.Mode = hMacroSequenceType;
					}
					// Repeats the turbo pause rule from above, because this path can be reached
					// when the earlier block was skipped.
					if (singleActivator.turboFlagForCompiler && singleActivator.TurboDelay > 0 && singleActivator.TurboDelay <= 2550)
					{
						if (mapping.Condition.Mask.Activator.Params == null)
							mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
						uint pause = singleActivator.TurboDelay / (uint)10;
						mapping.Condition.Mask.Activator.Params.pause = pause;
					}
					// NoInheritance writes no macro entry. It only marks this mask as unheritable
					// in the current shift, which is why a binding outside a shift returns here
					// and writes nothing.
					if (singleActivator.MappedKey == KeyScanCodeV2.NoInheritance)
					{
						if (shiftSchema == null)
							return;
						if (shiftSchema.UnheritableMasks == null)
							shiftSchema.UnheritableMasks = new List<long>();
						shiftSchema.UnheritableMasks.Add(maskCounter);
					}
					else if (singleActivator.MappedKey is KeyScanCodeV2 keyScanCodeV2 && KeyScanCodeV2.IsValid(keyScanCodeV2))
					{
						// The index is cast to byte, so only its low 8 bits are used for the
						// keyboard and mouse ids below.
						uint buttonId = (byte)KeyScanCodeV2.GetIndex(keyScanCodeV2);
						if (singleActivator.MappedKey.IsGamepad)
						{
							var button = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(keyScanCodeV2);
							// A gamepad target is written only if it maps to a real button that
							// has a known description.
							if (button != GamepadButton.BTN_EMPTY && GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(button) != null)
							{
								var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
								if (rewasdJson.Gamepad == null) rewasdJson.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
								// Direct virtual mappings always target gamepad id 1.
								// Macro-sequence steps instead use their own GamepadIndex plus
								// one.
								rewasdJson.Gamepad.Id = 1;
								rewasdJson.Gamepad.ButtonId = (int)button;
								if (button.IsAnyStickDirection())
								{
									// Stick directions are written at full deflection, 0x7FFF
									// (32767), as an absolute value.
									rewasdJson.Gamepad.Value = 0x7FFF;
									rewasdJson.Gamepad.Absolute = true;
								}
								if (button.IsTouchpadSwipeOrZoom())
								{
									rewasdJson.Gamepad.Value = 25;
								}
								var description = XBUtils.GetGamepadButtonDescription(button);
								if (!string.IsNullOrEmpty(description))
								{
									rewasdJson.Gamepad.Description = description;
								}
								mapping.Macros.Add(rewasdJson);
							}
						}
						// Keyboard and mouse checks are separate ifs, so one entry can carry both
						// a Keyboard and a Mouse part.
						if (singleActivator.MappedKey.IsKeyboard || singleActivator.MappedKey.IsMouse)
						{
							var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
							if (singleActivator.MappedKey.IsKeyboard)
							{
								if (rewasdJson.Keyboard == null) rewasdJson.Keyboard = new reWASDConfigJSON_3_0.MacroKeyboard();
								rewasdJson.Keyboard.ButtonId = buttonId;
								rewasdJson.Keyboard.Description = KeyScanCodeV2.SCAN_CODE_TABLE[(int)buttonId].Description;
							}
							if (singleActivator.MappedKey.IsMouse)
							{
								if (rewasdJson.Mouse == null) rewasdJson.Mouse = new reWASDConfigJSON_3_0.MacroMouse();
								if (singleActivator.MappedKey.IsMouseDigital)
								{
									// Digital mouse ids are rebased so that index 248 becomes 1.
									// For example, index 250 becomes 3.
									rewasdJson.Mouse.ButtonId = buttonId - 248 + 1;
								}
								// The direction and wheel fields are set only when the key's
								// description parses to a direction, and are otherwise left unset.
								if (singleActivator.MappedKey.IsMouseDirection && GetMouseDirection(singleActivator.MappedKey.Description, out var mouseDirection))
								{
									rewasdJson.Mouse.Direction = mouseDirection;
								}
								if (singleActivator.MappedKey.IsMouseWheel && GetMouseWheelDirection(singleActivator.MappedKey.Description, out var mouseWheelDirection))
								{
									rewasdJson.Mouse.Wheel = mouseWheelDirection;
								}
							}
							mapping.Macros.Add(rewasdJson);
						}
					}
					else if (singleActivator.MappedKey is BaseRewasdUserCommand command && jsonUserCommandsList != null)
					{
						// A zero id from the lookup means no command id was obtained, and no entry
						// is added.
						var userCommandId = GetUserCommandId(ref rootJson, command, true);
						if (userCommandId != 0)
						{
							var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
							if (rewasdJson.UserCommand == null) rewasdJson.UserCommand = new reWASDConfigJSON_3_0.UserCommand();
							rewasdJson.UserCommand.Id = userCommandId;
							mapping.Macros.Add(rewasdJson);
						}
					}
				}
				// Limits the compensation output to the first compensation step in the sequence.
				var hasCompensation = false;
				// Walks the sequence in order. Each step adds zero or more entries in the same
				// order. Steps that fail their checks are skipped, except a Break, which can end
				// the loop.
				for (int i = 0; i < singleActivator.MacroSequence.Count; i++)
				{
					if (singleActivator.MacroSequence[i].IsTouchSwipe)
					{
						var touchpadSwipeMacro = (MacroTouchSwipe)singleActivator.MacroSequence[i];
						// Swipes with a zero duration or a button that is not a swipe are dropped.
						if (touchpadSwipeMacro.GamepadButton.IsTouchpadSwipe() && touchpadSwipeMacro.Duration > 0)
						{
							var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
							if (rewasdJson.Gamepad == null) rewasdJson.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
							var button = touchpadSwipeMacro.GamepadButton;
							rewasdJson.Gamepad.Id = touchpadSwipeMacro.GamepadIndex + 1;
							rewasdJson.Gamepad.ButtonId = (int)button;
							// The duration is divided by 10 and used as the value. For example,
							// 150 becomes 15.
							var value = touchpadSwipeMacro.Duration / 10;
							rewasdJson.Gamepad.Value = value;
							var description = XBUtils.GetGamepadButtonDescription(button);
							if (description != "")
							{
								rewasdJson.Gamepad.Description = description;
							}
							mapping.Macros.Add(rewasdJson);
						}
					}
					if (singleActivator.MacroSequence[i].IsTouchZoom)
					{
						var touchpadZoomMacro = (MacroTouchZoom)singleActivator.MacroSequence[i];
						if (touchpadZoomMacro.GamepadButton.IsTouchpadZoom() && touchpadZoomMacro.Duration > 0)
						{
							var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
							if (rewasdJson.Gamepad == null) rewasdJson.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
							var button = touchpadZoomMacro.GamepadButton;
							rewasdJson.Gamepad.Id = touchpadZoomMacro.GamepadIndex + 1;
							rewasdJson.Gamepad.ButtonId = (int)button;
							var value = touchpadZoomMacro.Duration / 10;
							rewasdJson.Gamepad.Value = value;
							var description = XBUtils.GetGamepadButtonDescription(button);
							if (description != "")
							{
								rewasdJson.Gamepad.Description = description;
							}
							mapping.Macros.Add(rewasdJson);
						}
					}
					if (singleActivator.MacroSequence[i].IsGamepadStick)
					{
						var gamepadStickMacro = (MacroGamepadStick)singleActivator.MacroSequence[i];
						// Only stick-direction buttons are written. Other buttons on a stick step
						// are ignored.
						if (gamepadStickMacro.GamepadButtonDescription.Button.IsAnyStickDirection())
						{
							var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
							if (rewasdJson.Gamepad == null) rewasdJson.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
							var value = gamepadStickMacro.DeflectionPercentage;
							var button = gamepadStickMacro.GamepadButtonDescription.Button;
							// A negative deflection is turned into a positive one on the opposite
							// axis direction. For example, up at -50 becomes down at 50.
							if (value < 0)
							{
								value = (short)Math.Abs(value);
								button = button.RevertStickAxis();
							}
							rewasdJson.Gamepad.Id = gamepadStickMacro.GamepadIndex + 1;
							rewasdJson.Gamepad.ButtonId = (int)button;
							// The percentage is scaled to 0x7FFF with integer math. For example,
							// 50 gives 32767*50/100 = 16383, and 100 gives 32767.
							rewasdJson.Gamepad.Value = 0x7FFF * value / 100;
							rewasdJson.Gamepad.Absolute = true;
							// Relative steps override the absolute default.
							if (gamepadStickMacro.Relative)
								rewasdJson.Gamepad.Absolute = false;
							var description = XBUtils.GetGamepadButtonDescription(button);
							if (description != "")
							{
								rewasdJson.Gamepad.Description = description;
							}
							mapping.Macros.Add(rewasdJson);
						}
					}
					// Compensation is written only in Onetime sequences. In other sequence types
					// the step is skipped.
					if (singleActivator.MacroSequence[i].IsGamepadStickCompensation && singleActivator.MacroSequence.MacroSequenceType == MacroSequenceType.Onetime && !hasCompensation)
					{
						var gamepadStickCompensationMacro = (MacroGamepadStickCompensation)singleActivator.MacroSequence[i];
						// Each nonzero axis gets its own entry. X values use the right button and
						// Y values use the up button, with the sign passed through as a short.
						if (gamepadStickCompensationMacro.LeftStickX != 0)
						{
							var button = GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT;
							mapping.Macros.Add(CreateVirtualStickCompensation(gamepadStickCompensationMacro.GamepadIndex, button, (short)gamepadStickCompensationMacro.LeftStickX));
						}
						if (gamepadStickCompensationMacro.LeftStickY != 0)
						{
							var button = GamepadButton.BTN_LEFT_THUMBSTICK_UP;
							mapping.Macros.Add(CreateVirtualStickCompensation(gamepadStickCompensationMacro.GamepadIndex, button, (short)gamepadStickCompensationMacro.LeftStickY));
						}
						if (gamepadStickCompensationMacro.RightStickX != 0)
						{
							var button = GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT;
							mapping.Macros.Add(CreateVirtualStickCompensation(gamepadStickCompensationMacro.GamepadIndex, button, (short)gamepadStickCompensationMacro.RightStickX));
						}
						if (gamepadStickCompensationMacro.RightStickY != 0)
						{
							var button = GamepadButton.BTN_RIGHT_THUMBSTICK_UP;
							mapping.Macros.Add(CreateVirtualStickCompensation(gamepadStickCompensationMacro.GamepadIndex, button, (short)gamepadStickCompensationMacro.RightStickY));
						}
						hasCompensation = true;
					}
					if (singleActivator.MacroSequence[i].IsGamepadBinding)
					{
						// Gamepad binding steps are written without checking the button, unlike
						// key-binding gamepad targets.
						var gamepadBindingMacro = (MacroGamepadBinding)singleActivator.MacroSequence[i];
						var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
						if (rewasdJson.Gamepad == null) rewasdJson.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
						rewasdJson.Gamepad.Id = gamepadBindingMacro.GamepadIndex + 1;
						rewasdJson.Gamepad.ButtonId = (int)gamepadBindingMacro.GamepadButtonDescription.Button;
						var description = XBUtils.GetGamepadButtonDescription(gamepadBindingMacro.GamepadButtonDescription.Button);
						if (description != "")
						{
							rewasdJson.Gamepad.Description = description;
						}
						// In hold-until-release sequences no Action is written. A MacroKeyType
						// other than Down, SingleDown or Up also leaves Action unset.
						if (singleActivator.MacroSequence.MacroSequenceType != MacroSequenceType.HoldUntilRelease)
						{
							if (gamepadBindingMacro.MacroKeyType == MacroKeyType.Down)
							{
								rewasdJson.Gamepad.Action = reWASDConfigJSON_3_0.Action.Down;
							}
							else if (gamepadBindingMacro.MacroKeyType == MacroKeyType.SingleDown)
							{
								rewasdJson.Gamepad.Action = reWASDConfigJSON_3_0.Action.SingleDown;
							}
							else if (gamepadBindingMacro.MacroKeyType == MacroKeyType.Up)
							{
								rewasdJson.Gamepad.Action = reWASDConfigJSON_3_0.Action.Up;
							}
						}
						mapping.Macros.Add(rewasdJson);

					}
					if (singleActivator.MacroSequence[i].IsKeyBinding)
					{
						var keyBindingMacro = (MacroKeyBinding)singleActivator.MacroSequence[i];
						if (KeyScanCodeV2.IsValid(keyBindingMacro.KeyScanCode))
						{
							var buttonId = (byte)KeyScanCodeV2.GetIndex(keyBindingMacro.KeyScanCode);
							// A NoInheritance key step marks the mask unheritable instead of
							// adding an entry. Outside a shift it abandons the whole mapping.
							if (keyBindingMacro.KeyScanCode == KeyScanCodeV2.NoInheritance)
							{
								if (shiftSchema == null)
									return;
								if (shiftSchema.UnheritableMasks == null)
									shiftSchema.UnheritableMasks = new List<long>();
								shiftSchema.UnheritableMasks.Add(maskCounter);
							}
							else
							{
								// Gamepad scan codes follow the same rules as the direct virtual
								// mapping above, plus the per-step Action.
								if (keyBindingMacro.KeyScanCode.IsGamepad)
								{
									var button = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(keyBindingMacro.KeyScanCode);
									if (button != GamepadButton.BTN_EMPTY && GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(button) != null)
									{
										var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
										if (rewasdJson.Gamepad == null) rewasdJson.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
										rewasdJson.Gamepad.Id = 1;
										rewasdJson.Gamepad.ButtonId = (int)button;
										if (button.IsAnyStickDirection())
										{
											rewasdJson.Gamepad.Value = 0x7FFF;
											rewasdJson.Gamepad.Absolute = true;
										}
										if (button.IsTouchpadSwipeOrZoom())
										{
											rewasdJson.Gamepad.Value = 25;
										}
										var description = XBUtils.GetGamepadButtonDescription(button);
										if (!string.IsNullOrEmpty(description))
										{
											rewasdJson.Gamepad.Description = description;
										}

										if (singleActivator.MacroSequence.MacroSequenceType != MacroSequenceType.HoldUntilRelease)
										{
											if (keyBindingMacro.MacroKeyType == MacroKeyType.Down)
											{
												rewasdJson.Gamepad.Action = reWASDConfigJSON_3_0.Action.Down;
											}
											else if (keyBindingMacro.MacroKeyType == MacroKeyType.SingleDown)
											{
												rewasdJson.Gamepad.Action = reWASDConfigJSON_3_0.Action.SingleDown;
											}
											else if (keyBindingMacro.MacroKeyType == MacroKeyType.Up)
											{
												rewasdJson.Gamepad.Action = reWASDConfigJSON_3_0.Action.Up;
											}
										}
										mapping.Macros.Add(rewasdJson);
									}
								}
								if (keyBindingMacro.KeyScanCode.IsKeyboard || keyBindingMacro.KeyScanCode.IsMouse)
								{
									var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
									if (keyBindingMacro.KeyScanCode.IsKeyboard)
									{
										if (rewasdJson.Keyboard == null) rewasdJson.Keyboard = new reWASDConfigJSON_3_0.MacroKeyboard();
										rewasdJson.Keyboard.ButtonId = buttonId;
										// The keyboard description is read from the scan-code
										// table at the byte-truncated index.
										rewasdJson.Keyboard.Description = KeyScanCodeV2.SCAN_CODE_TABLE[buttonId].Description;
										if (singleActivator.MacroSequence.MacroSequenceType != MacroSequenceType.HoldUntilRelease)
										{
											if (keyBindingMacro.MacroKeyType == MacroKeyType.Down)
											{
												rewasdJson.Keyboard.Action = reWASDConfigJSON_3_0.Action.Down;
											}
											else if (keyBindingMacro.MacroKeyType == MacroKeyType.SingleDown)
											{
												rewasdJson.Keyboard.Action = reWASDConfigJSON_3_0.Action.SingleDown;
											}
											else if (keyBindingMacro.MacroKeyType == MacroKeyType.Up)
											{
												rewasdJson.Keyboard.Action = reWASDConfigJSON_3_0.Action.Up;
											}
										}
									}
									// Only digital mouse buttons carry an Action. Direction and
									// wheel entries are written without one.
									if (keyBindingMacro.KeyScanCode.IsMouse)
									{
										if (rewasdJson.Mouse == null) rewasdJson.Mouse = new reWASDConfigJSON_3_0.MacroMouse();
										if (keyBindingMacro.KeyScanCode.IsMouseDigital)
										{
											rewasdJson.Mouse.ButtonId = (uint)(buttonId - 248 + 1);

											if (singleActivator.MacroSequence.MacroSequenceType != MacroSequenceType.HoldUntilRelease)
											{
												if (keyBindingMacro.MacroKeyType == MacroKeyType.Down)
												{
													rewasdJson.Mouse.Action = reWASDConfigJSON_3_0.Action.Down;
												}
												else if (keyBindingMacro.MacroKeyType == MacroKeyType.SingleDown)
												{
													rewasdJson.Mouse.Action = reWASDConfigJSON_3_0.Action.SingleDown;
												}
												else if (keyBindingMacro.MacroKeyType == MacroKeyType.Up)
												{
													rewasdJson.Mouse.Action = reWASDConfigJSON_3_0.Action.Up;
												}
											}
										}
										if (keyBindingMacro.KeyScanCode.IsMouseDirection && GetMouseDirection(keyBindingMacro.KeyScanCode.Description, out var mouseDirection))
										{
											rewasdJson.Mouse.Direction = mouseDirection;
										}
										if (keyBindingMacro.KeyScanCode.IsMouseWheel && GetMouseWheelDirection(keyBindingMacro.KeyScanCode.Description, out var mouseWheelDirection))
										{
											rewasdJson.Mouse.Wheel = mouseWheelDirection;
										}
									}
									mapping.Macros.Add(rewasdJson);
								}
							}
						}
					}
					if (singleActivator.MacroSequence[i].IsPause)
					{
						var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
						if (rewasdJson.Pause == null) rewasdJson.Pause = new reWASDConfigJSON_3_0.Pause();
						var pauseMacro = (MacroPause)singleActivator.MacroSequence[i];
						// Zero-length pauses are dropped. The divided value is stored, so 75
						// becomes 7.
						if (pauseMacro.Duration > 0)
						{
							var value = pauseMacro.Duration / 10;
							rewasdJson.Pause.Value = value;
							if (i > 0 && singleActivator.MacroSequence[i - 1].IsPause)
							{
								// The previous step may have been a dropped zero pause. The merge
								// only happens when the last written entry really is a pause;
								// otherwise this pause is added as a new entry.
								if (mapping.Macros.Count > 0 && mapping.Macros[mapping.Macros.Count - 1].Pause != null)
								{
									var p = mapping.Macros[mapping.Macros.Count - 1].Pause;
									// The earlier pause value is read back and the new one added.
									// For example, pauses of 50 and 30 in a row give 5 and then a
									// single entry of 8.
									var c = Convert.ToUInt32(p.Value);
									c = c + value;
									p.Value = c;
								}
								else
								{
									mapping.Macros.Add(rewasdJson);
								}
							}
							else
							{
								mapping.Macros.Add(rewasdJson);
							}
						}
					}
					if (singleActivator.MacroSequence[i].IsBreak)
					{
						// Outside Onetime and hold-until-release sequences a Break ends the loop,
						// so every later step is left out of the mapping.
						if (singleActivator.MacroSequence.MacroSequenceType != MacroSequenceType.Onetime && singleActivator.MacroSequence.MacroSequenceType != MacroSequenceType.HoldUntilRelease)
							break;
						var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
						if (rewasdJson.Break == null) rewasdJson.Break = new reWASDConfigJSON_3_0.Break();
						mapping.Macros.Add(rewasdJson);
					}
					// At step 0 a rumble is skipped when the activator's own IsRumble is set.
					// Rumbles at later steps are always considered.
					if ((i == 0 && !singleActivator.IsRumble && singleActivator.MacroSequence[0].IsRumble) || (i > 0 && singleActivator.MacroSequence[i].IsRumble))
					{
						var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
						if (rewasdJson.Rumble == null) rewasdJson.Rumble = new reWASDConfigJSON_3_0.Rumble();
						var rumbleMacro = (MacroRumble)singleActivator.MacroSequence[i];
						if (rumbleMacro.Duration > 0)
						{
							// The duration is divided by 10 and capped at 255. A rumble step with
							// a duration from 1 to 9 is still added, with Duration 0.
							var duration = rumbleMacro.Duration / 10;
							if (duration > 255)
								duration = 255;
							rewasdJson.Rumble.Duration = duration;
							// Each of the four amplitudes is copied only when it is in 1..100.
							// Out-of-range values leave that channel unset.
							if (rumbleMacro.TriggerLeft > 0 && rumbleMacro.TriggerLeft <= 100)
							{
								if (rewasdJson.Rumble.Amplitude == null) rewasdJson.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
								if (rewasdJson.Rumble.Amplitude.Trigger == null) rewasdJson.Rumble.Amplitude.Trigger = new reWASDConfigJSON_3_0.Trigger();
								rewasdJson.Rumble.Amplitude.Trigger.Left = (uint)rumbleMacro.TriggerLeft;
							}
							if (rumbleMacro.TriggerRight > 0 && rumbleMacro.TriggerRight <= 100)
							{
								if (rewasdJson.Rumble.Amplitude == null) rewasdJson.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
								if (rewasdJson.Rumble.Amplitude.Trigger == null) rewasdJson.Rumble.Amplitude.Trigger = new reWASDConfigJSON_3_0.Trigger();
								rewasdJson.Rumble.Amplitude.Trigger.Right = (uint)rumbleMacro.TriggerRight;
							}
							if (rumbleMacro.MotorLeft > 0 && rumbleMacro.MotorLeft <= 100)
							{
								if (rewasdJson.Rumble.Amplitude == null) rewasdJson.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
								if (rewasdJson.Rumble.Amplitude.Motor == null) rewasdJson.Rumble.Amplitude.Motor = new reWASDConfigJSON_3_0.Motor();
								rewasdJson.Rumble.Amplitude.Motor.Left = (uint)rumbleMacro.MotorLeft;
							}
							if (rumbleMacro.MotorRight > 0 && rumbleMacro.MotorRight <= 100)
							{
								if (rewasdJson.Rumble.Amplitude == null) rewasdJson.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
								if (rewasdJson.Rumble.Amplitude.Motor == null) rewasdJson.Rumble.Amplitude.Motor = new reWASDConfigJSON_3_0.Motor();
								rewasdJson.Rumble.Amplitude.Motor.Right = (uint)rumbleMacro.MotorRight;

							}
							mapping.Macros.Add(rewasdJson);
						}
					}
				}
			}
			// An empty list is treated the same as no list, so a binding whose steps were all
			// dropped does not count as having macros.
			if (mapping.Macros != null && mapping.Macros.Count == 0)
				mapping.Macros = null;
			// A condition alone is not enough to be written. If the mapping list lookup returned
			// null, the entry is dropped silently.
			if (mapping.Macros != null || mapping.Hardware != null || mapping.MouseRegion != null || !string.IsNullOrEmpty(mapping.Description))
				jsonMappingList?.Add(mapping);
		}
	}
}
