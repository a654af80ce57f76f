/*
 * Builds byte sequences for a macro program that turns controller input into mouse movement or
 * wheel output. Each template writes a setup header, then a loop body, and ends with a jump that
 * sends control back to the first byte after the header. The jump offset comes from the total size
 * of the byte arrays collected so far, so the jump has to be the last array added. Two templates
 * put a four-byte little-endian offset into their loop body; one receives it as a parameter and
 * the other reads Constants.CalculateMouseDeltaOffset. CompileMouseAnalogBytes checks and clamps
 * its inputs, derives a command byte from the mapped key, and then picks the gyro template or the
 * general analog template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using Newtonsoft.Json;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.MacroCompilers
{
	/// <summary>
	/// Holds no state: every method builds a new list of byte arrays and flattens it, so the
	/// methods can be called in any order.
	/// </summary>
	public static class MacroCompilerMouse
	{
		private const byte MOUSE_TIMER_PERIOD = 2;

		private const byte MOUSE_SPEED_XY_FACTOR = 250;

		public const byte MOUSE_WHEEL_DELTA = 120;

		private const ushort MOUSE_SPEED_WHEEL_FACTOR = 720;

		private const ushort MOUSE_SPEED_MULTIPLIER = 32768;

		/// <summary>
		/// Returns a new 142-byte array on each call, so a caller can change the result without
		/// affecting later calls.
		/// </summary>
		public static byte[] CalculateMouseDelta()
		{
			byte[] array = new byte[142]
			{
				129, 69, 63, 127, 65, 0, 0, 32, 0, 17,
				70, 123, 70, 128, 62, 20, 0, 132, 70, 65,
				119, 70, 0, 8, 121, 70, 232, 3, 130, 69,
				70, 125, 69, 1, 128, 4, 0, 113, 69, 0,
				128, 123, 66, 1, 0, 3, 0, 132, 69, 69,
				132, 69, 64, 119, 69, 0, 128, 123, 67, 1,
				0, 7, 0, 119, 69, 250, 0, 11, 4, 0,
				119, 69, 208, 2, 121, 69, 0, 128, 123, 66,
				1, 0, 4, 0, 121, 69, 0, 128, 132, 69,
				62, 133, 69, 63, 17, 70, 131, 70, 61, 132,
				69, 70, 121, 69, 232, 3, 130, 60, 69, 129,
				69, 60, 121, 69, 0, 128, 125, 67, 1, 0,
				8, 0, 121, 69, 120, 0, 119, 69, 120, 0,
				129, 70, 69, 119, 70, 0, 128, 131, 60, 70,
				13, 68
			};
			return array;
		}

		/// <summary>
		/// Builds a loop for digital mouse output. It is made of a 45-byte header that carries
		/// sensitivity, acceleration, curve, wheel and deflection, then a 13-byte block with the
		/// offset and mouseCommand, then one 8-byte button test per usable condition, then the
		/// jump. The two other lists are read by the same index as maskItemConditions, so they need
		/// at least as many entries.
		/// </summary>
		public static byte[] MouseMacroDigitalTemplate(ref List<MaskItemCondition> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList, byte mouseCommand, byte mouseDeflection, byte mouseSensitivity, byte mouseAcceleration, byte mouseCurveDigital, byte mouseWheelDigital, long calculateMouseDeltaOffset)
		{
			List<byte[]> list = new List<byte[]>();
			byte[] header = new byte[45]
			{
				113, 60, 0, 0, 113, 61, 0, 0, 113, 64,
				mouseSensitivity, 0, 113, 65, mouseAcceleration, 0, 113, 66, mouseCurveDigital, 0,
				113, 67, mouseWheelDigital, 0, 113, 62, 0, mouseDeflection, 129, 63,
				62, 125, 67, 1, 0, 8, 0, 115, 60, 120,
				0, 119, 60, 0, 128
			};
			// Taken before anything else is added, because the closing jump has to land exactly at
			// this length.
			int headerLength = header.Length;
			list.Add(header);
			// Splits the offset into four bytes, low byte first, and drops any bits above 32; for
			// example 0x00012345 gives 0x45, 0x23, 0x01, 0x00.
			byte offset0 = (byte)(calculateMouseDeltaOffset & 0xFF);
			byte offset1 = (byte)((calculateMouseDeltaOffset >> 8) & 0xFF);
			byte offset2 = (byte)((calculateMouseDeltaOffset >> 16) & 0xFF);
			byte offset3 = (byte)((calculateMouseDeltaOffset >> 24) & 0xFF);
			list.Add(new byte[13]
			{
				166, 68, offset0, offset1, offset2, offset3, mouseCommand, 69, 17, 61,
				4, 2, 0
			});
			// Button tests are added only when there is at least one condition and XBUtils accepts
			// the whole set together; otherwise the loop holds just the 13-byte block.
			if (maskItemConditions.Count > 0 && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList))
			{
				// Index into controllerTypeList and controllerBitmaskList. It advances on every
				// path, skipped conditions included, so each condition stays paired with its own
				// entries.
				int conditionIndex = 0;
				foreach (MaskItemCondition maskItemCondition in maskItemConditions)
				{
					int buttonIndex = -1;
					if (ControllerFamilyExtensions.IsGamepad(maskItemCondition.ControllerFamily) && XBUtils.IsGamepadButtonIndexValid(maskItemCondition.GamepadButton, controllerTypeList[conditionIndex], maskItemCondition.IsTiltMode))
					{
						// The byte cast keeps buttonIndex in 0–255, so it can stay -1 only when
						// neither branch runs.
						buttonIndex = (byte)XBUtils.GetGamepadButtonIndex(maskItemCondition.GamepadButton, controllerTypeList[conditionIndex], maskItemCondition.IsTiltMode);
					}
					else if (ControllerFamilyExtensions.IsKeyboardOrMouse(maskItemCondition.ControllerFamily) && KeyScanCodeV2.IsPeripheralValid(maskItemCondition.KeyScanCode))
					{
						// Keyboard and mouse indices are stored one lower than the value GetIndex
						// returns.
						buttonIndex = (byte)(KeyScanCodeV2.GetIndex(maskItemCondition.KeyScanCode) - 1);
					}
					// A condition that is neither a valid gamepad button nor a valid peripheral
					// key emits no test.
					if (buttonIndex == -1)
					{
						conditionIndex++;
						continue;
					}
					// The test layout is command, bitmask low byte, bitmask high byte, button
					// index, then four fixed bytes; a bitmask of 300 gives 44 and 1.
					byte[] buttonCheck = new byte[8]
					{
						(byte)REWASD_MACRO_COMMAND.m_if_button_pressed,
						(byte)(controllerBitmaskList[conditionIndex] % 256),
						(byte)(controllerBitmaskList[conditionIndex] / 256),
						(byte)buttonIndex,
						0,
						1,
						0,
						0
					};
					conditionIndex++;
					list.Add(buttonCheck);
				}
			}
			int listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref list, 0, list.Count);
			// The jump will sit at byte listRangeElementsTotalSize and end 3 bytes later. For
			// example, with a 45-byte header, the 13-byte block and one test the total is 66, so
			// jumpOffset = 45 − 69 = −24, stored as 0xE8, 0xFF.
			int jumpOffset = headerLength - (listRangeElementsTotalSize + 3);
			byte jumpLow = (byte)(jumpOffset & 0xFF);
			byte jumpHigh = (byte)((jumpOffset >> 8) & 0xFF);
			list.Add(new byte[3] { (byte)REWASD_MACRO_COMMAND.m_jmp, jumpLow, jumpHigh });
			return list.SelectMany((byte[] x) => x).ToArray();
		}

		/// <summary>
		/// Builds a loop for gyro directions when tilt mode is off. The axis read runs once in the
		/// header and again on each pass, and the movement block runs only while the guard's
		/// compare with 1 holds. It returns null for any button that is not a gyro tilt direction,
		/// and CompileMouseAnalogBytes then returns null too.
		/// </summary>
		public static byte[] GyroMouseMacroAnalogTemplate(ushort controllerIndexBitmask, JALRALIA_GAMEPAD_STICK_DEFLECTION mouseStickDeflection, GamepadButton gamepadButton, ushort sensitivity, byte command, byte shiftNumber)
		{
			List<byte[]> list = new List<byte[]>();
			if (!gamepadButton.IsAnyGyroTiltDirection())
			{
				return null;
			}
			byte[] axisRead;
			switch (gamepadButton)
			{
			case GamepadButton.BTN_GYRO_TILT_LEFT:
			case GamepadButton.BTN_GYRO_TILT_RIGHT:
			{
				// Left/right and lean left/right use the same 17-byte sequence with the bytes 31
				// and 30 swapped; up/down uses a single 4-byte m_get_gyro_x read.
				List<byte[]> axisReadParts = new List<byte[]>
				{
					MacroCompiler.SetVarGlobalBitToLocal(24, 142, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)),
					new byte[17]
					{
						127, 142, 0, 0, 7, 0, 31, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 142,
						11, 4, 0, 30, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 142
					}
				};
				axisRead = axisReadParts.SelectMany((byte[] x) => x).ToArray();
				break;
			}
			case GamepadButton.BTN_GYRO_TILT_UP:
			case GamepadButton.BTN_GYRO_TILT_DOWN:
				axisRead = new byte[4] { (byte)REWASD_MACRO_COMMAND.m_get_gyro_x, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 142 };
				break;
			case GamepadButton.BTN_GYRO_TILT_LEAN_LEFT:
			case GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT:
			{
				List<byte[]> axisReadParts = new List<byte[]>
				{
					MacroCompiler.SetVarGlobalBitToLocal(24, 142, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)),
					new byte[17]
					{
						127, 142, 0, 0, 7, 0, 30, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 142,
						11, 4, 0, 31, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 142
					}
				};
				axisRead = axisReadParts.SelectMany((byte[] x) => x).ToArray();
				break;
			}
			default:
				return null;
			}
			byte[] variableInit = new byte[8]
			{
				113,
				64,
				(byte)(sensitivity % 256),
				(byte)(sensitivity / 256),
				113,
				67,
				0,
				0
			};
			// 0 for commands below 58 and 1 otherwise; 58 is the same boundary
			// CompileMouseAnalogBytes uses to choose wheelDeflection over mouseSensitivity.
			variableInit[6] = (byte)((command < 58) ? 0u : 1u);
			// axisRead goes into the header here and is added again inside the loop, so it runs
			// once before the loop starts and once on every pass.
			byte[] setupBytes = new List<byte[]>
			{
				variableInit,
				axisRead
			}.SelectMany((byte[] x) => x).ToArray();
			list.Add(MacroCompiler.InitDeflection(ref mouseStickDeflection));
			list.Add(setupBytes);
			// Covers the InitDeflection output plus setupBytes; the closing jump returns to the
			// byte right after them.
			int headerLength = list.SelectMany((byte[] x) => x).ToArray().Length;
			list.Add(MacroCompiler.SetVarGlobalBitToLocal(25, 143, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));
			list.Add(axisRead);
			// 141 by default and 140 for right, up and lean right, the same choice made for the
			// gyro directions in MouseMacroAnalogTemplate when tilt mode is off.
			byte signTest = 141;
			if (gamepadButton == GamepadButton.BTN_GYRO_TILT_RIGHT || gamepadButton == GamepadButton.BTN_GYRO_TILT_UP || gamepadButton == GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT)
			{
				signTest = 140;
			}
			// The two trailing zero bytes are placeholders that are filled in once the size of
			// moveBlock is fixed.
			byte[] signCheck = new byte[10] { 129, 149, 142, signTest, 149, 3, 0, 11, 0, 0 };
			// command is the only parameter in this block and sits at index 59.
			byte[] moveBlock = new byte[61]
			{
				138, 149, 129, 150, 149, 129, 154, 149, 169, 154,
				4, 50, 127, 150, 0, 0, 6, 0, 132, 149,
				154, 133, 149, 150, 132, 149, 64, 121, 149, 232,
				3, 123, 149, 1, 0, 22, 0, 127, 149, 0,
				0, 18, 0, 125, 149, 1, 0, 10, 0, 125,
				150, 1, 0, 4, 0, 115, 149, 1, 0, command,
				149
			};
			// The last two bytes of signCheck hold the length of moveBlock, low byte first, so moveBlock
			// must not change size after this point.
			signCheck[signCheck.Length - 2] = (byte)(moveBlock.Length % 256);
			signCheck[signCheck.Length - 1] = (byte)(moveBlock.Length / 256);
			// This 6-byte block holds the combined length of signCheck and moveBlock. Both arrays have
			// to be added straight after it, in this order.
			list.Add(new byte[6]
			{
				(byte)REWASD_MACRO_COMMAND.m_if_var_equal_ushort,
				143,
				1,
				0,
				(byte)((signCheck.Length + moveBlock.Length) % 256),
				(byte)((signCheck.Length + moveBlock.Length) / 256)
			});
			list.Add(signCheck);
			list.Add(moveBlock);
			// Each pass ends with this pause, before the optional shift test and the jump.
			list.Add(new byte[3] { (byte)REWASD_MACRO_COMMAND.m_pause_ushort, 2, 0 });
			// 0 means no shift test. Values matching HidButtonShiftType1–4 select the matching
			// m_if_shift_mode command, and any other nonzero value keeps the mode 1 default.
			if (shiftNumber > 0)
			{
				REWASD_MACRO_COMMAND shiftCommand = REWASD_MACRO_COMMAND.m_if_shift_mode_1;
				switch ((HID_BUTTON_SHIFT_TYPE)shiftNumber)
				{
				case HID_BUTTON_SHIFT_TYPE.HidButtonShiftType1:
					shiftCommand = REWASD_MACRO_COMMAND.m_if_shift_mode_1;
					break;
				case HID_BUTTON_SHIFT_TYPE.HidButtonShiftType2:
					shiftCommand = REWASD_MACRO_COMMAND.m_if_shift_mode_2;
					break;
				case HID_BUTTON_SHIFT_TYPE.HidButtonShiftType3:
					shiftCommand = REWASD_MACRO_COMMAND.m_if_shift_mode_3;
					break;
				case HID_BUTTON_SHIFT_TYPE.HidButtonShiftType4:
					shiftCommand = REWASD_MACRO_COMMAND.m_if_shift_mode_4;
					break;
				}
				list.Add(new byte[4]
				{
					(byte)shiftCommand,
					1,
					0,
					0
				});
			}
			int listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref list, 0, list.Count);
			// Same jump arithmetic as the digital template, so each pass restarts at the
			// global-bit copy into 143 that follows the header.
			int jumpOffset = headerLength - (listRangeElementsTotalSize + 3);
			byte jumpLow = (byte)(jumpOffset & 0xFF);
			byte jumpHigh = (byte)((jumpOffset >> 8) & 0xFF);
			list.Add(new byte[3] { (byte)REWASD_MACRO_COMMAND.m_jmp, jumpLow, jumpHigh });
			return list.SelectMany((byte[] x) => x).ToArray();
		}

		/// <summary>
		/// Builds a loop for sticks, triggers and gyro tilt. Each pass reads the chosen axis into
		/// 62 and then runs the movement block. It returns null for unsupported buttons and for
		/// lean directions in tilt mode.
		/// </summary>
		public static byte[] MouseMacroAnalogTemplate(ushort controllerIndexBitmask, bool isTiltMode, JALRALIA_GAMEPAD_STICK_DEFLECTION mouseStickDeflection, GamepadButton gamepadButton, ushort sensitivity, byte command, byte curve, byte shiftNumber)
		{
			List<byte[]> list = new List<byte[]>();
			byte[] axisRead;
			switch (gamepadButton)
			{
			case GamepadButton.BTN_LEFT_THUMBSTICK_LEFT:
			case GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT:
				axisRead = new byte[4] { (byte)REWASD_MACRO_COMMAND.m_get_left_stick_x, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 62 };
				break;
			case GamepadButton.BTN_LEFT_THUMBSTICK_UP:
			case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN:
				axisRead = new byte[4] { (byte)REWASD_MACRO_COMMAND.m_get_left_stick_y, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 62 };
				break;
			case GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT:
			case GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT:
				axisRead = new byte[4] { (byte)REWASD_MACRO_COMMAND.m_get_right_stick_x, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 62 };
				break;
			case GamepadButton.BTN_RIGHT_THUMBSTICK_UP:
			case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN:
				axisRead = new byte[4] { (byte)REWASD_MACRO_COMMAND.m_get_right_stick_y, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 62 };
				break;
			case GamepadButton.BTN_LEFT_TRIGGER:
				axisRead = new byte[4] { (byte)REWASD_MACRO_COMMAND.m_get_left_trigger, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 62 };
				break;
			case GamepadButton.BTN_RIGHT_TRIGGER:
				axisRead = new byte[4] { (byte)REWASD_MACRO_COMMAND.m_get_right_trigger, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 62 };
				break;
			case GamepadButton.BTN_GYRO_TILT_LEFT:
			case GamepadButton.BTN_GYRO_TILT_RIGHT:
				if (isTiltMode)
				{
					axisRead = new byte[4] { (byte)REWASD_MACRO_COMMAND.m_get_tilt_x, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 62 };
				}
				else
				{
					List<byte[]> axisReadParts = new List<byte[]>
					{
						MacroCompiler.SetVarGlobalBitToLocal(24, 142, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)),
						new byte[17]
						{
							127, 142, 0, 0, 7, 0, 31, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 62,
							11, 4, 0, 30, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 62
						}
					};
					axisRead = axisReadParts.SelectMany((byte[] x) => x).ToArray();
				}
				break;
			case GamepadButton.BTN_GYRO_TILT_UP:
			case GamepadButton.BTN_GYRO_TILT_DOWN:
				// Tilt mode reads m_get_tilt_y; otherwise up/down reads m_get_gyro_x, as in the
				// gyro template.
				axisRead = ((!isTiltMode) ? new byte[4] { (byte)REWASD_MACRO_COMMAND.m_get_gyro_x, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 62 } : new byte[4] { (byte)REWASD_MACRO_COMMAND.m_get_tilt_y, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 62 });
				break;
			case GamepadButton.BTN_GYRO_TILT_LEAN_LEFT:
			case GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT:
			{
				if (isTiltMode)
				{
					return null;
				}
				List<byte[]> axisReadParts = new List<byte[]>
				{
					MacroCompiler.SetVarGlobalBitToLocal(24, 142, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)),
					new byte[17]
					{
						127, 142, 0, 0, 7, 0, 30, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 62,
						11, 4, 0, 31, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 62
					}
				};
				axisRead = axisReadParts.SelectMany((byte[] x) => x).ToArray();
				break;
			}
			default:
				return null;
			}
			// Six 4-byte groups: bytes 10–11, 18 and 22 are filled in below and the rest stay
			// zero.
			byte[] variableInit = new byte[24]
			{
				113,
				60,
				0,
				0,
				113,
				61,
				0,
				0,
				113,
				64,
				0,
				0,
				113,
				65,
				0,
				0,
				113,
				66,
				0,
				0,
				113,
				67,
				0,
				0
			};
			// Low byte first, so a sensitivity of 500 is stored as 244, 1.
			variableInit[10] = (byte)(sensitivity % 256);
			variableInit[11] = (byte)(sensitivity / 256);
			variableInit[18] = curve;
			variableInit[22] = (byte)((command < 58) ? 0u : 1u);
			list.Add(MacroCompiler.InitDeflection(ref mouseStickDeflection));
			list.Add(variableInit);
			// Unlike the gyro template, axisRead is not part of the header here, so it runs only
			// inside the loop.
			int headerLength = list.SelectMany((byte[] x) => x).ToArray().Length;
			// Only for buttons that IsGyroTiltDirection accepts; this writes into 143, which the
			// guard added below compares with 1.
			if (gamepadButton.IsGyroTiltDirection())
			{
				list.Add(MacroCompiler.SetVarGlobalBitToLocal(25, 143, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));
			}
			byte offset0 = (byte)(Constants.CalculateMouseDeltaOffset & 0xFF);
			byte offset1 = (byte)((Constants.CalculateMouseDeltaOffset >> 8) & 0xFF);
			byte offset2 = (byte)((Constants.CalculateMouseDeltaOffset >> 16) & 0xFF);
			byte offset3 = (byte)((Constants.CalculateMouseDeltaOffset >> 24) & 0xFF);
			// The four offset bytes sit at indices 44–47 and command at 48. The last 13 bytes
			// match the block that MouseMacroDigitalTemplate emits after its header.
			byte[] moveBlock = new byte[55]
			{
				141, 62, 7, 0, 113, 60, 0, 0, 11, 39,
				0, 138, 62, 129, 70, 62, 180, 129, 63, 70,
				169, 63, 4, 50, 127, 63, 0, 0, 229, 255,
				132, 62, 63, 133, 62, 70, 127, 62, 0, 0,
				218, 255, 166, 68, offset0, offset1, offset2, offset3, command, 69,
				17, 61, 4, 2, 0
			};
			// Right, up and both triggers take the 140 form with byte 2 raised by 2, from 7 to 9;
			// the other directions keep 141 and 7.
			if (gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT || gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_UP || gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT || gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_UP || gamepadButton == GamepadButton.BTN_LEFT_TRIGGER || gamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
			{
				moveBlock[0] = 140;
				moveBlock[2] += 2;
			}
			// In tilt mode right and down take the 140 form; otherwise right, up and lean right
			// do, matching GyroMouseMacroAnalogTemplate.
			if (gamepadButton.IsAnyGyroTiltDirection())
			{
				if (isTiltMode)
				{
					if (gamepadButton == GamepadButton.BTN_GYRO_TILT_RIGHT || gamepadButton == GamepadButton.BTN_GYRO_TILT_DOWN)
					{
						moveBlock[0] = 140;
						moveBlock[2] += 2;
					}
				}
				else if (gamepadButton == GamepadButton.BTN_GYRO_TILT_RIGHT || gamepadButton == GamepadButton.BTN_GYRO_TILT_UP || gamepadButton == GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT)
				{
					moveBlock[0] = 140;
					moveBlock[2] += 2;
				}
			}
			if (gamepadButton.IsGyroTiltDirection())
			{
				// The guard covers both axisRead and moveBlock, so any change to either one must keep
				// this length correct.
				list.Add(new byte[6]
				{
					(byte)REWASD_MACRO_COMMAND.m_if_var_equal_ushort,
					143,
					1,
					0,
					(byte)((axisRead.Length + moveBlock.Length) % 256),
					(byte)((axisRead.Length + moveBlock.Length) / 256)
				});
			}
			list.Add(axisRead);
			list.Add(moveBlock);
			if (shiftNumber > 0)
			{
				REWASD_MACRO_COMMAND shiftCommand = REWASD_MACRO_COMMAND.m_if_shift_mode_1;
				switch ((HID_BUTTON_SHIFT_TYPE)shiftNumber)
				{
				case HID_BUTTON_SHIFT_TYPE.HidButtonShiftType1:
					shiftCommand = REWASD_MACRO_COMMAND.m_if_shift_mode_1;
					break;
				case HID_BUTTON_SHIFT_TYPE.HidButtonShiftType2:
					shiftCommand = REWASD_MACRO_COMMAND.m_if_shift_mode_2;
					break;
				case HID_BUTTON_SHIFT_TYPE.HidButtonShiftType3:
					shiftCommand = REWASD_MACRO_COMMAND.m_if_shift_mode_3;
					break;
				case HID_BUTTON_SHIFT_TYPE.HidButtonShiftType4:
					shiftCommand = REWASD_MACRO_COMMAND.m_if_shift_mode_4;
					break;
				}
				list.Add(new byte[4]
				{
					(byte)shiftCommand,
					1,
					0,
					0
				});
			}
			int listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref list, 0, list.Count);
			// Jumps back past the header, so every pass repeats the optional 143 copy and guard,
			// the axis read and moveBlock.
			int jumpOffset = headerLength - (listRangeElementsTotalSize + 3);
			byte jumpLow = (byte)(jumpOffset & 0xFF);
			byte jumpHigh = (byte)((jumpOffset >> 8) & 0xFF);
			list.Add(new byte[3] { (byte)REWASD_MACRO_COMMAND.m_jmp, jumpLow, jumpHigh });
			return list.SelectMany((byte[] x) => x).ToArray();
		}

		/// <summary>
		/// Entry point for mouse-analog mappings: returns null unless mappedKeysByte is a
		/// mouse-analog key or the chosen template rejects the button.
		/// </summary>
		public static byte[] CompileMouseAnalogBytes(ushort controllerIndexBitmask, bool isTiltMode, byte mappedKeysByte, GamepadButton gamepadButton, JALRALIA_GAMEPAD_STICK_DEFLECTION mouseStickDeflection, byte mouseSensitivity = 4, byte wheelDeflection = 13, REWASD_CURVE_TYPE curve = REWASD_CURVE_TYPE.XBEliteCurveParabolic, byte shiftNumber = 0)
		{
			if (!KeyScanCodeV2.IsMappedKeyByteMouseAnalog(mappedKeysByte))
			{
				return null;
			}
			// A first horizontal point whose NewValue is 0 takes both values of the second point
			// before either template sees the deflection.
			if (mouseStickDeflection.HorizontalPoint[0].NewValue == 0)
			{
				mouseStickDeflection.HorizontalPoint[0].TravelDistance = mouseStickDeflection.HorizontalPoint[1].TravelDistance;
				mouseStickDeflection.HorizontalPoint[0].NewValue = mouseStickDeflection.HorizontalPoint[1].NewValue;
			}
			// 0 falls back to the default of 4 and values above 16 are clamped to 16, so the value
			// always ends up between 1 and 16.
			if (mouseSensitivity == 0)
			{
				mouseSensitivity = 4;
			}
			if (mouseSensitivity > 16)
			{
				mouseSensitivity = 16;
			}
			// 240 gives 54 and 244 gives 58; commands of 58 and up take wheelDeflection instead of
			// mouseSensitivity.
			byte command = (byte)(mappedKeysByte - 240 + 54);
			byte sensitivity = ((command >= 58) ? wheelDeflection : mouseSensitivity);
			byte[] macroBytes;
			// Gyro directions outside tilt mode go to GyroMouseMacroAnalogTemplate, which takes no
			// curve; everything else goes to MouseMacroAnalogTemplate with the curve cast to a
			// byte.
			macroBytes = ((!gamepadButton.IsAnyGyroTiltDirection() || isTiltMode) ? MouseMacroAnalogTemplate(controllerIndexBitmask, isTiltMode, mouseStickDeflection, gamepadButton, sensitivity, command, (byte)curve, shiftNumber) : GyroMouseMacroAnalogTemplate(controllerIndexBitmask, mouseStickDeflection, gamepadButton, sensitivity, command, shiftNumber));
			if (macroBytes == null)
			{
				return null;
			}
			return macroBytes;
		}
	}
}
