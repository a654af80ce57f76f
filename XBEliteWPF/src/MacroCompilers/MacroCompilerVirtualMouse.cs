/*
 * Builds mouse-output macros as flat byte programs made of REWASD_MACRO_COMMAND opcodes and fixed
 * byte sequences, with one template for digital buttons, one for analog sticks, triggers and tilt,
 * and one for gyro axes. Each template collects byte-array chunks in a list: a setup section whose
 * length is saved as headerLength, then a body, then an m_jmp whose offset is worked out from
 * headerLength and the size of everything before it. The list is then flattened into one array.
 * CompileMouseAnalogBytes is the analog entry point; it normalizes sensitivity and deflection,
 * derives the command byte and picks a template. Some chunks hold length fields that are patched
 * after the chunk they cover is built, so chunks must stay in the order they are added.
 */
using BelsaZo;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.MacroCompilers
{
	/// <summary>
	/// Stateless collection of byte-program builders; every method builds fresh arrays and keeps
	/// nothing between calls.
	/// </summary>
	public static class MacroCompilerVirtualMouse
	{
		/// <summary>
		/// Returns a fixed byte sequence. A new array is allocated on every call, so a caller can
		/// modify its copy without affecting later calls.
		/// </summary>
		public static byte[] CalculateMouseDelta()
		{
			return new byte[]
			{
				129,
				69,
				63,
				127,
				65,
				0,
				0,
				32,
				0,
				17,
				70,
				123,
				70,
				128,
				62,
				20,
				0,
				132,
				70,
				65,
				119,
				70,
				0,
				8,
				121,
				70,
				232,
				3,
				130,
				69,
				70,
				125,
				69,
				1,
				128,
				4,
				0,
				113,
				69,
				0,
				128,
				123,
				66,
				1,
				0,
				3,
				0,
				132,
				69,
				69,
				132,
				69,
				64,
				119,
				69,
				0,
				128,
				123,
				67,
				1,
				0,
				7,
				0,
				119,
				69,
				250,
				0,
				11,
				4,
				0,
				119,
				69,
				208,
				2,
				121,
				69,
				0,
				128,
				123,
				66,
				1,
				0,
				4,
				0,
				121,
				69,
				0,
				128,
				132,
				69,
				62,
				133,
				69,
				63,
				17,
				70,
				131,
				70,
				61,
				132,
				69,
				70,
				121,
				69,
				232,
				3,
				130,
				60,
				69,
				129,
				69,
				60,
				121,
				69,
				0,
				128,
				125,
				67,
				1,
				0,
				8,
				0,
				121,
				69,
				120,
				0,
				119,
				69,
				120,
				0,
				129,
				70,
				69,
				119,
				70,
				0,
				128,
				131,
				60,
				70,
				13,
				68
			};
		}

		/// <summary>
		/// Builds the program for a digital input: a header holding the five tuning bytes, a chunk
		/// carrying a 32-bit offset and mouseCommand, optional button-pressed checks, and a closing
		/// jump. The three ref lists are only read here. controllerTypeList and
		/// controllerBitmaskList are indexed in step with maskItemConditions.
		/// </summary>
		public static byte[] MouseMacroDigitalTemplate(ref List<MaskItemCondition> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList, byte mouseCommand, byte mouseDeflection, byte mouseSensitivity, byte mouseAcceleration, byte mouseCurveDigital, byte mouseWheelDigital, long calculateMouseDeltaOffset)
		{
			List<byte[]> list = new List<byte[]>();
			// Parameters sit at fixed positions inside this 45-byte array, so inserting or
			// removing bytes here changes headerLength and every jump computed from it.
			byte[] header = new byte[]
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
				mouseSensitivity,
				0,
				113,
				65,
				mouseAcceleration,
				0,
				113,
				66,
				mouseCurveDigital,
				0,
				113,
				67,
				mouseWheelDigital,
				0,
				113,
				62,
				0,
				mouseDeflection,
				129,
				63,
				62,
				125,
				67,
				1,
				0,
				8,
				0,
				115,
				60,
				120,
				0,
				119,
				60,
				0,
				128
			};
			int headerLength = header.Length;
			list.Add(header);
			// The long offset is split into four little-endian bytes, lowest first; bits above 32
			// are dropped.
			byte offset0 = (byte)(calculateMouseDeltaOffset & 255L);
			byte offset1 = (byte)(calculateMouseDeltaOffset >> 8 & 255L);
			byte offset2 = (byte)(calculateMouseDeltaOffset >> 16 & 255L);
			byte offset3 = (byte)(calculateMouseDeltaOffset >> 24 & 255L);
			list.Add(new byte[]
			{
				167,
				68,
				offset0,
				offset1,
				offset2,
				offset3,
				mouseCommand,
				69,
				17,
				61,
				4,
				2,
				0
			});
			// Checks are added only if there is at least one condition and XBUtils accepts the
			// whole set together; otherwise the body holds only the fixed chunk.
			if (maskItemConditions.Count > 0 && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList))
			{
				int conditionIndex = 0;
				foreach (MaskItemCondition maskItemCondition in maskItemConditions)
				{
					// -1 means the condition produced no usable index. Both branches below cast to
					// byte, so a stored index is always 0–255 and never equals -1.
					int buttonIndex = -1;
					if (maskItemCondition.ControllerFamily.IsGamepad() && XBUtils.IsGamepadButtonIndexValid(maskItemCondition.GamepadButton, controllerTypeList[conditionIndex], maskItemCondition.IsTiltMode, false))
					{
						buttonIndex = (byte)XBUtils.GetGamepadButtonIndex(maskItemCondition.GamepadButton, controllerTypeList[conditionIndex], maskItemCondition.IsTiltMode, false);
					}
					else if (maskItemCondition.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(maskItemCondition.KeyScanCode))
					{
						// KeyScanCodeV2.GetIndex is shifted down by one before it is stored as the
						// index.
						buttonIndex = (byte)(KeyScanCodeV2.GetIndex(maskItemCondition.KeyScanCode) - 1);
					}
					if (buttonIndex != -1)
					{
						// The bitmask is written as two bytes, low then high: for example, 259
						// becomes 3 and 1. Each check adds 8 bytes to the body.
						byte[] buttonCheck = new byte[]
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
						// conditionIndex advances in both branches so that it keeps pointing at
						// the matching entries of the parallel type and bitmask lists, even when a
						// condition is skipped.
						conditionIndex++;
						list.Add(buttonCheck);
					}
					else
					{
						conditionIndex++;
					}
				}
			}
			int listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref list, 0, list.Count);
			// The jump offset runs from the end of the 3-byte jump back to the end of the header.
			// With no checks the list is 45 + 13 = 58 bytes, so the offset is 45 - 61 = -16,
			// written as 240 and 255.
			int jumpOffset = headerLength - (listRangeElementsTotalSize + 3);
			byte jumpLow = (byte)(jumpOffset & 255);
			byte jumpHigh = (byte)(jumpOffset >> 8 & 255);
			list.Add(new byte[]
			{
				(byte)REWASD_MACRO_COMMAND.m_jmp,
				jumpLow,
				jumpHigh
			});
			// Concatenates the chunks in list order into the final program.
			return (from x in list.SelectMany((byte[] x) => x)
			select x).ToArray<byte>();
		}

		/// <summary>
		/// Builds the analog program for a gyro axis in non-tilt use. It returns null for any
		/// button that is not a gyro tilt direction. The axis read runs once during setup and again
		/// on each pass through the body, which is guarded by a variable test.
		/// </summary>
		public static byte[] GyroMouseMacroAnalogTemplate(ushort controllerIndexBitmask, JALRALIA_GAMEPAD_STICK_DEFLECTION mouseStickDeflection, GamepadButton gamepadButton, ushort sensitivity, byte command, byte modeIndex)
		{
			List<byte[]> list = new List<byte[]>();
			if (!gamepadButton.IsAnyGyroTiltDirection())
			{
				return null;
			}
			byte[] axisRead;
			// Left/right and lean left/right share one layout built around SetVarGlobalBitToLocal,
			// with the two read opcodes swapped between them. Up/down uses a single m_get_gyro_x
			// read.
			switch (gamepadButton)
			{
			case GamepadButton.BTN_GYRO_TILT_LEFT:
			case GamepadButton.BTN_GYRO_TILT_RIGHT:
			{
				List<byte[]> axisReadParts = new List<byte[]>();
				// GetFirstNonZeroBitFromBitmask picks one controller bit from the mask for the
				// variable copy, while the read opcodes below receive the whole 16-bit mask.
				axisReadParts.Add(MacroCompiler.SetVarGlobalBitToLocal(22, 142, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));
				axisReadParts.Add(new byte[]
				{
					127,
					142,
					0,
					0,
					7,
					0,
					31,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					142,
					11,
					4,
					0,
					30,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					142
				});
				axisRead = (from x in axisReadParts.SelectMany((byte[] x) => x)
				select x).ToArray<byte>();
				break;
			}
			case GamepadButton.BTN_GYRO_TILT_UP:
			case GamepadButton.BTN_GYRO_TILT_DOWN:
				axisRead = new byte[]
				{
					(byte)REWASD_MACRO_COMMAND.m_get_gyro_x,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					142
				};
				break;
			case GamepadButton.BTN_GYRO_TILT_LEAN_LEFT:
			case GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT:
			{
				List<byte[]> axisReadParts = new List<byte[]>();
				axisReadParts.Add(MacroCompiler.SetVarGlobalBitToLocal(22, 142, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));
				axisReadParts.Add(new byte[]
				{
					127,
					142,
					0,
					0,
					7,
					0,
					30,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					142,
					11,
					4,
					0,
					31,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					142
				});
				axisRead = (from x in axisReadParts.SelectMany((byte[] x) => x)
				select x).ToArray<byte>();
				break;
			}
			default:
				return null;
			}
			// The setup writes the sensitivity as a little-endian ushort and a flag that is 1 only
			// when command is 58 or higher, matching CompileMouseAnalogBytes, which switches to
			// wheelDeflection at that same threshold.
			List<byte[]> setupParts = new List<byte[]>();
			byte[] variableInit = new byte[]
			{
				113,
				64,
				0,
				0,
				113,
				67,
				0,
				0
			};
			variableInit[2] = (byte)(sensitivity % 256);
			variableInit[3] = (byte)(sensitivity / 256);
			variableInit[6] = (byte)((command >= 58) ? 1 : 0);
			setupParts.Add(variableInit);
			setupParts.Add(axisRead);
			byte[] setupBytes = (from x in setupParts.SelectMany((byte[] x) => x)
			select x).ToArray<byte>();
			list.Add(MacroCompiler.InitDeflection(ref mouseStickDeflection));
			list.Add(setupBytes);
			// headerLength covers the deflection init plus the setup, so the closing jump measures
			// back to the point just after them.
			int headerLength = (from x in list.SelectMany((byte[] x) => x)
			select x).ToArray<byte>().Length;
			// The body starts by copying a global bit into a variable that the
			// m_if_var_equal_ushort test below compares with 1.
			list.Add(MacroCompiler.SetVarGlobalBitToLocal(23, 143, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));
			list.Add(axisRead);
			// The right, up and lean-right directions use 140 here and every other direction uses
			// 141, so one block layout serves both signs of the axis.
			byte signTest = 141;
			if (gamepadButton == GamepadButton.BTN_GYRO_TILT_RIGHT || gamepadButton == GamepadButton.BTN_GYRO_TILT_UP || gamepadButton == GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT)
			{
				signTest = 140;
			}
			byte[] signCheck = new byte[]
			{
				129,
				149,
				142,
				signTest,
				149,
				3,
				0,
				11,
				0,
				0
			};
			byte[] moveBlock = new byte[]
			{
				138,
				149,
				129,
				150,
				149,
				129,
				154,
				149,
				170,
				154,
				4,
				50,
				127,
				150,
				0,
				0,
				6,
				0,
				132,
				149,
				154,
				133,
				149,
				150,
				132,
				149,
				64,
				121,
				149,
				232,
				3,
				123,
				149,
				1,
				0,
				22,
				0,
				127,
				149,
				0,
				0,
				18,
				0,
				125,
				149,
				1,
				0,
				10,
				0,
				125,
				150,
				1,
				0,
				4,
				0,
				115,
				149,
				1,
				0,
				command,
				149
			};
			// The last two bytes of signCheck carry moveBlock's length, little-endian, so the two blocks
			// must stay adjacent and in this order.
			signCheck[signCheck.Length - 2] = (byte)(moveBlock.Length % 256);
			signCheck[signCheck.Length - 1] = (byte)(moveBlock.Length / 256);
			// This length covers signCheck plus moveBlock together. Changing either block changes this
			// value automatically.
			list.Add(new byte[]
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
			// A pause chunk ends each pass before the optional mode check.
			list.Add(new byte[]
			{
				(byte)REWASD_MACRO_COMMAND.m_pause_ushort,
				2,
				0
			});
			// The mode check is added only for modeIndex values 1 to 4; 0 and anything above 4
			// leave it out.
			if (modeIndex >= 1 && modeIndex <= 4)
			{
				byte[] modeCheck = MacroCompiler.CompileModeCheck(modeIndex);
				byte[] modeBlock = new byte[1];
				// The last two bytes of modeCheck are overwritten with the length of modeBlock,
				// here 1, which is a single zero byte.
				modeCheck[modeCheck.Length - 2] = (byte)(modeBlock.Length % 256);
				modeCheck[modeCheck.Length - 1] = (byte)(modeBlock.Length / 256);
				list.Add(modeCheck);
				list.Add(modeBlock);
			}
			int listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref list, 0, list.Count);
			// Same offset formula as the digital template; any chunk added after this point and
			// before the jump would make the offset wrong.
			int jumpOffset = headerLength - (listRangeElementsTotalSize + 3);
			byte jumpLow = (byte)(jumpOffset & 255);
			byte jumpHigh = (byte)(jumpOffset >> 8 & 255);
			list.Add(new byte[]
			{
				(byte)REWASD_MACRO_COMMAND.m_jmp,
				jumpLow,
				jumpHigh
			});
			return (from x in list.SelectMany((byte[] x) => x)
			select x).ToArray<byte>();
		}

		/// <summary>
		/// Builds the analog program for sticks, triggers, tilt axes and gyro axes. It returns null
		/// for unsupported buttons and for lean directions in tilt mode. Unlike the gyro template,
		/// the axis read belongs only to the body, so it runs on every pass.
		/// </summary>
		public static byte[] MouseMacroAnalogTemplate(ushort controllerIndexBitmask, bool isTiltMode, JALRALIA_GAMEPAD_STICK_DEFLECTION mouseStickDeflection, GamepadButton gamepadButton, ushort sensitivity, byte command, byte curve, byte modeIndex)
		{
			List<byte[]> list = new List<byte[]>();
			byte[] axisRead;
			List<byte[]> axisReadParts;
			// Each case yields an axis read with the 16-bit mask written low byte first. Paired
			// directions share one read; the sign is chosen later by patching moveBlock.
			switch (gamepadButton)
			{
			case GamepadButton.BTN_LEFT_THUMBSTICK_LEFT:
			case GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT:
				axisRead = new byte[]
				{
					(byte)REWASD_MACRO_COMMAND.m_get_left_stick_x,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					62
				};
				break;
			case GamepadButton.BTN_LEFT_THUMBSTICK_UP:
			case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN:
				axisRead = new byte[]
				{
					(byte)REWASD_MACRO_COMMAND.m_get_left_stick_y,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					62
				};
				break;
			case GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT:
			case GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT:
				axisRead = new byte[]
				{
					(byte)REWASD_MACRO_COMMAND.m_get_right_stick_x,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					62
				};
				break;
			case GamepadButton.BTN_RIGHT_THUMBSTICK_UP:
			case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN:
				axisRead = new byte[]
				{
					(byte)REWASD_MACRO_COMMAND.m_get_right_stick_y,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					62
				};
				break;
			case GamepadButton.BTN_LEFT_TRIGGER:
				axisRead = new byte[]
				{
					(byte)REWASD_MACRO_COMMAND.m_get_left_trigger,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					62
				};
				break;
			case GamepadButton.BTN_RIGHT_TRIGGER:
				axisRead = new byte[]
				{
					(byte)REWASD_MACRO_COMMAND.m_get_right_trigger,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					62
				};
				break;
			case GamepadButton.BTN_GYRO_TILT_LEFT:
			case GamepadButton.BTN_GYRO_TILT_RIGHT:
				// In tilt mode a dedicated tilt read is used. Otherwise the read has the same
				// two-opcode layout as the gyro template, apart from its final byte.
				if (isTiltMode)
				{
					axisRead = new byte[]
					{
						(byte)REWASD_MACRO_COMMAND.m_get_tilt_x,
						(byte)(controllerIndexBitmask % 256),
						(byte)(controllerIndexBitmask / 256),
						62
					};
				}
				else
				{
					axisReadParts = new List<byte[]>();
					axisReadParts.Add(MacroCompiler.SetVarGlobalBitToLocal(22, 142, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));
					axisReadParts.Add(new byte[]
					{
						127,
						142,
						0,
						0,
						7,
						0,
						31,
						(byte)(controllerIndexBitmask % 256),
						(byte)(controllerIndexBitmask / 256),
						62,
						11,
						4,
						0,
						30,
						(byte)(controllerIndexBitmask % 256),
						(byte)(controllerIndexBitmask / 256),
						62
					});
					axisRead = (from x in axisReadParts.SelectMany((byte[] x) => x)
					select x).ToArray<byte>();
				}
				break;
			case GamepadButton.BTN_GYRO_TILT_UP:
			case GamepadButton.BTN_GYRO_TILT_DOWN:
				if (isTiltMode)
				{
					axisRead = new byte[]
					{
						(byte)REWASD_MACRO_COMMAND.m_get_tilt_y,
						(byte)(controllerIndexBitmask % 256),
						(byte)(controllerIndexBitmask / 256),
						62
					};
				}
				else
				{
					axisRead = new byte[]
					{
						(byte)REWASD_MACRO_COMMAND.m_get_gyro_x,
						(byte)(controllerIndexBitmask % 256),
						(byte)(controllerIndexBitmask / 256),
						62
					};
				}
				break;
			case GamepadButton.BTN_GYRO_TILT_LEAN_LEFT:
			case GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT:
				// Lean directions have no tilt-mode read, so no program is built for them.
				if (isTiltMode)
				{
					return null;
				}
				axisReadParts = new List<byte[]>();
				axisReadParts.Add(MacroCompiler.SetVarGlobalBitToLocal(22, 142, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));
				axisReadParts.Add(new byte[]
				{
					127,
					142,
					0,
					0,
					7,
					0,
					30,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					62,
					11,
					4,
					0,
					31,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					62
				});
				axisRead = (from x in axisReadParts.SelectMany((byte[] x) => x)
				select x).ToArray<byte>();
				break;
			default:
				return null;
			}
			// Six 4-byte assignments. Sensitivity goes to bytes 10 and 11, curve to byte 18, and
			// the wheel flag (command of 58 or higher) to byte 22; the other values stay 0.
			byte[] variableInit = new byte[]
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
			variableInit[10] = (byte)(sensitivity % 256);
			variableInit[11] = (byte)(sensitivity / 256);
			variableInit[18] = curve;
			variableInit[22] = (byte)((command >= 58) ? 1 : 0);
			list.Add(MacroCompiler.InitDeflection(ref mouseStickDeflection));
			list.Add(variableInit);
			// headerLength covers only the deflection init and variableInit; the gyro variable
			// copy added below belongs to the body.
			int headerLength = (from x in list.SelectMany((byte[] x) => x)
			select x).ToArray<byte>().Length;
			if (gamepadButton.IsGyroTiltDirection())
			{
				list.Add(MacroCompiler.SetVarGlobalBitToLocal(23, 143, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));
			}
			// The offset bytes come from Constants.CalculateMouseDeltaOffset rather than a
			// parameter, and are split little-endian as in the digital template.
			byte offset0 = (byte)(Constants.CalculateMouseDeltaOffset & 255L);
			byte offset1 = (byte)(Constants.CalculateMouseDeltaOffset >> 8 & 255L);
			byte offset2 = (byte)(Constants.CalculateMouseDeltaOffset >> 16 & 255L);
			byte offset3 = (byte)(Constants.CalculateMouseDeltaOffset >> 24 & 255L);
			byte[] moveBlock = new byte[]
			{
				141,
				62,
				7,
				0,
				113,
				60,
				0,
				0,
				11,
				39,
				0,
				138,
				62,
				129,
				70,
				62,
				184,
				129,
				63,
				70,
				170,
				63,
				4,
				50,
				127,
				63,
				0,
				0,
				229,
				byte.MaxValue,
				132,
				62,
				63,
				133,
				62,
				70,
				127,
				62,
				0,
				0,
				218,
				byte.MaxValue,
				167,
				68,
				offset0,
				offset1,
				offset2,
				offset3,
				command,
				69,
				17,
				61,
				4,
				2,
				0
			};
			// Positive stick directions and both triggers change byte 0 from 141 to 140 and byte 2
			// from 7 to 9. The sticks and triggers here never satisfy the gyro test below, so the
			// patch is applied at most once per call.
			if (gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT || gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_UP || gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT || gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_UP || gamepadButton == GamepadButton.BTN_LEFT_TRIGGER || gamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
			{
				moveBlock[0] = 140;
				moveBlock[2] += 2;
			}
			if (gamepadButton.IsAnyGyroTiltDirection())
			{
				if (isTiltMode)
				{
					// In tilt mode the patched directions are right and down, while the non-tilt
					// branch patches right, up and lean-right.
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
				// This length spans the input block and moveBlock, which are appended right after it
				// and must stay in that order.
				list.Add(new byte[]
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
			// Optional mode check, built and patched the same way as in the gyro template.
			if (modeIndex >= 1 && modeIndex <= 4)
			{
				byte[] modeCheck = MacroCompiler.CompileModeCheck(modeIndex);
				byte[] modeBlock = new byte[1];
				modeCheck[modeCheck.Length - 2] = (byte)(modeBlock.Length % 256);
				modeCheck[modeCheck.Length - 1] = (byte)(modeBlock.Length / 256);
				list.Add(modeCheck);
				list.Add(modeBlock);
			}
			// With no gyro guard and no mode check, the body is the axis read plus the 55-byte
			// moveBlock, and the jump returns to the end of the header.
			int listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref list, 0, list.Count);
			int jumpOffset = headerLength - (listRangeElementsTotalSize + 3);
			byte jumpLow = (byte)(jumpOffset & 255);
			byte jumpHigh = (byte)(jumpOffset >> 8 & 255);
			list.Add(new byte[]
			{
				(byte)REWASD_MACRO_COMMAND.m_jmp,
				jumpLow,
				jumpHigh
			});
			return (from x in list.SelectMany((byte[] x) => x)
			select x).ToArray<byte>();
		}

		/// <summary>
		/// Entry point for analog mouse mappings. It returns null when mappedKeysByte is not an
		/// analog mouse byte. Otherwise it normalizes inputs, derives the command and delegates to
		/// one template; that template's null result for an unsupported button is passed through
		/// unchanged.
		/// </summary>
		public static byte[] CompileMouseAnalogBytes(ushort controllerIndexBitmask, bool isTiltMode, byte mappedKeysByte, GamepadButton gamepadButton, JALRALIA_GAMEPAD_STICK_DEFLECTION mouseStickDeflection, byte mouseSensitivity = 4, byte wheelDeflection = 13, REWASD_CURVE_TYPE curve = REWASD_CURVE_TYPE.XBEliteCurveParabolic, byte modeIndex = 0)
		{
			if (!KeyScanCodeV2.IsMappedKeyByteMouseAnalog(mappedKeysByte))
			{
				return null;
			}
			// A zero NewValue in the first horizontal point is replaced by the second point's
			// TravelDistance and NewValue before the deflection reaches a template.
			if (mouseStickDeflection.HorizontalPoint[0].NewValue == 0)
			{
				mouseStickDeflection.HorizontalPoint[0].TravelDistance = mouseStickDeflection.HorizontalPoint[1].TravelDistance;
				mouseStickDeflection.HorizontalPoint[0].NewValue = mouseStickDeflection.HorizontalPoint[1].NewValue;
			}
			// Sensitivity ends up in 1–32: 0 becomes the default of 4, and values above 32 are
			// clamped to 32.
			if (mouseSensitivity == 0)
			{
				mouseSensitivity = 4;
			}
			if (mouseSensitivity > 32)
			{
				mouseSensitivity = 32;
			}
			// The command is the mapped byte shifted from a base of 240 to a base of 54; for
			// example, 243 gives 57 and 244 gives 58.
			byte command = (byte)(mappedKeysByte - 240 + 54);
			byte sensitivity;
			// Commands below 58 use mouseSensitivity. From 58 up, wheelDeflection is used instead
			// and is neither defaulted nor clamped.
			if (command < 58)
			{
				sensitivity = mouseSensitivity;
			}
			else
			{
				sensitivity = wheelDeflection;
			}
			byte[] macroBytes;
			// Gyro directions go to the gyro template only outside tilt mode; tilt-mode gyro,
			// sticks and triggers all use MouseMacroAnalogTemplate, which alone receives the
			// curve.
			if (gamepadButton.IsAnyGyroTiltDirection() && !isTiltMode)
			{
				macroBytes = MacroCompilerVirtualMouse.GyroMouseMacroAnalogTemplate(controllerIndexBitmask, mouseStickDeflection, gamepadButton, sensitivity, command, modeIndex);
			}
			else
			{
				macroBytes = MacroCompilerVirtualMouse.MouseMacroAnalogTemplate(controllerIndexBitmask, isTiltMode, mouseStickDeflection, gamepadButton, sensitivity, command, (byte)curve, modeIndex);
			}
			return macroBytes;
		}

		/// <summary>
		/// Of these numeric constants, only MOUSE_WHEEL_DELTA is visible outside the class.
		/// </summary>
		private const byte MOUSE_TIMER_PERIOD = 2;
		private const byte MOUSE_SPEED_XY_FACTOR = 250;
		public const byte MOUSE_WHEEL_DELTA = 120;
		private const ushort MOUSE_SPEED_WHEEL_FACTOR = 720;
		private const ushort MOUSE_SPEED_MULTIPLIER = 32768;
	}
}
