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
	/// Builds the byte-code for emulating a mouse. Each template returns one flattened program, or
	/// null when the input cannot be mapped.
	/// </summary>
	public static class MacroCompilerVirtualMouse
	{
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
		/// Emits the program for button-driven mouse movement. It is followed by optional
		/// key-combination condition records and a closing backward offset.
		/// </summary>
		public static byte[] MouseMacroDigitalTemplate(ref List<MaskItemCondition> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList, byte mouseCommand, byte mouseDeflection, byte mouseSensitivity, byte mouseAcceleration, byte mouseCurveDigital, byte mouseWheelDigital, long calculateMouseDeltaOffset)
		{
			List<byte[]> list = new List<byte[]>();
			byte[] item = new byte[]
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
			// The header length is captured before anything else is added. The closing offset is
			// measured back to the end of this header, so the header bytes run only once.
			int num = item.Length;
			list.Add(item);
			// The offset is split into four little-endian bytes. Only the low 32 bits of the long
			// are kept.
			byte b = (byte)(calculateMouseDeltaOffset & 255L);
			byte b2 = (byte)(calculateMouseDeltaOffset >> 8 & 255L);
			byte b3 = (byte)(calculateMouseDeltaOffset >> 16 & 255L);
			byte b4 = (byte)(calculateMouseDeltaOffset >> 24 & 255L);
			byte[] item2 = new byte[]
			{
				167,
				68,
				b,
				b2,
				b3,
				b4,
				mouseCommand,
				69,
				17,
				61,
				4,
				2,
				0
			};
			list.Add(item2);
			// When the whole condition set fails validation, no condition records are emitted at
			// all, rather than only the valid ones.
			if (maskItemConditions.Count > 0 && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList))
			{
				int num2 = 0;
				foreach (MaskItemCondition temp in maskItemConditions)
				{
					int num3 = -1;
					// A condition that matches neither branch keeps -1 and emits no bytes. It
					// still consumes its slot in the parallel lists.
					if (temp.ControllerFamily.IsGamepad() && XBUtils.IsGamepadButtonIndexValid(temp.GamepadButton, controllerTypeList[num2], temp.IsTiltMode, false))
					{
						num3 = (byte)XBUtils.GetGamepadButtonIndex(temp.GamepadButton, controllerTypeList[num2], temp.IsTiltMode, false);
					}
					else if (temp.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(temp.KeyScanCode))
					{
						// The peripheral index is stored one lower than GetIndex returns.
						num3 = (byte)(KeyScanCodeV2.GetIndex(temp.KeyScanCode) - 1);
					}
					if (num3 != -1)
					{
						// The controller bitmask is split little-endian into two bytes. Values of
						// 65536 or more would not fit.
						byte[] item3 = new byte[]
						{
							19,
							(byte)(controllerBitmaskList[num2] % 256),
							(byte)(controllerBitmaskList[num2] / 256),
							(byte)num3,
							0,
							1,
							0,
							0
						};
						// The counter advances for every condition, accepted or skipped. It
						// therefore stays aligned with controllerTypeList and
						// controllerBitmaskList by position, so those lists must be parallel to
						// maskItemConditions.
						num2++;
						list.Add(item3);
					}
					else
					{
						num2++;
					}
				}
			}
			int listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref list, 0, list.Count);
			// The value is negative: the length of the header minus everything emitted so far,
			// minus the three bytes of this closing record. With no conditions that is 45 - (45 +
			// 13 + 3) = -16, written little-endian as 0xF0, 0xFF.
			int num4 = num - (listRangeElementsTotalSize + 3);
			byte b5 = (byte)(num4 & 255);
			byte b6 = (byte)(num4 >> 8 & 255);
			byte[] item4 = new byte[]
			{
				11,
				b5,
				b6
			};
			list.Add(item4);
			return (from x in list.SelectMany((byte[] x) => x)
			select x).ToArray<byte>();
		}

		/// <summary>
		/// Emits the gyro program used outside tilt mode. Left/right and lean directions draw from
		/// two sources in swapped order.
		/// </summary>
		public static byte[] GyroMouseMacroAnalogTemplate(ushort controllerIndexBitmask, JALRALIA_GAMEPAD_STICK_DEFLECTION mouseStickDeflection, GamepadButton gamepadButton, ushort sensitivity, byte command, byte modeIndex)
		{
			List<byte[]> list = new List<byte[]>();
			// Any button other than a gyro tilt direction yields null, as does the default case
			// below.
			if (!gamepadButton.IsAnyGyroTiltDirection())
			{
				return null;
			}
			byte[] array;
			switch (gamepadButton)
			{
			case GamepadButton.BTN_GYRO_TILT_LEFT:
			case GamepadButton.BTN_GYRO_TILT_RIGHT:
			{
				List<byte[]> list2 = new List<byte[]>();
				list2.Add(MacroCompiler.SetVarGlobalBitToLocal(22, 142, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));
				list2.Add(new byte[]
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
				array = (from x in list2.SelectMany((byte[] x) => x)
				select x).ToArray<byte>();
				break;
			}
			case GamepadButton.BTN_GYRO_TILT_UP:
			case GamepadButton.BTN_GYRO_TILT_DOWN:
				array = new byte[]
				{
					29,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					142
				};
				break;
			case GamepadButton.BTN_GYRO_TILT_LEAN_LEFT:
			case GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT:
			{
				List<byte[]> list2 = new List<byte[]>();
				list2.Add(MacroCompiler.SetVarGlobalBitToLocal(22, 142, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));
				list2.Add(new byte[]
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
				array = (from x in list2.SelectMany((byte[] x) => x)
				select x).ToArray<byte>();
				break;
			}
			default:
				return null;
			}
			List<byte[]> list3 = new List<byte[]>();
			byte[] item = new byte[]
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
			item[2] = (byte)(sensitivity % 256);
			item[3] = (byte)(sensitivity / 256);
			// The flag is 1 exactly when the command is 58 or above, matching the wheel split in
			// CompileMouseAnalogBytes.
			item[6] = (byte)((command >= 58) ? 1 : 0);
			list3.Add(item);
			list3.Add(array);
			byte[] array2 = (from x in list3.SelectMany((byte[] x) => x)
			select x).ToArray<byte>();
			list.Add(MacroCompiler.InitDeflection(ref mouseStickDeflection));
			list.Add(array2);
			// Only the deflection and header are measured here. The bytes added below fall inside
			// the repeating part.
			int num = (from x in list.SelectMany((byte[] x) => x)
			select x).ToArray<byte>().Length;
			list.Add(MacroCompiler.SetVarGlobalBitToLocal(23, 143, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));
			list.Add(array);
			// The right, up and lean-right directions use 140 instead of 141. The left, down and
			// lean-left directions keep 141.
			byte b = 141;
			if (gamepadButton == GamepadButton.BTN_GYRO_TILT_RIGHT || gamepadButton == GamepadButton.BTN_GYRO_TILT_UP || gamepadButton == GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT)
			{
				b = 140;
			}
			byte[] array3 = new byte[]
			{
				129,
				149,
				142,
				b,
				149,
				3,
				0,
				11,
				0,
				0
			};
			byte[] array4 = new byte[]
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
			// The last two bytes of array3 carry array4's length, little-endian, so the two blocks
			// must stay adjacent and in this order.
			array3[array3.Length - 2] = (byte)(array4.Length % 256);
			array3[array3.Length - 1] = (byte)(array4.Length / 256);
			// This length covers array3 plus array4 together. Changing either block changes this
			// value automatically.
			list.Add(new byte[]
			{
				127,
				143,
				1,
				0,
				(byte)((array3.Length + array4.Length) % 256),
				(byte)((array3.Length + array4.Length) / 256)
			});
			list.Add(array3);
			list.Add(array4);
			byte[] item2 = new byte[]
			{
				4,
				2,
				0
			};
			list.Add(item2);
			if (modeIndex >= 1 && modeIndex <= 4)
			{
				byte[] array5 = MacroCompiler.CompileModeCheck(modeIndex);
				byte[] array6 = new byte[1];
				// The mode check's last two bytes are overwritten with the length of the one-byte
				// block that follows it (1, 0). Only mode indexes 1 through 4 emit this check; any
				// other value, including 0, emits none.
				array5[array5.Length - 2] = (byte)(array6.Length % 256);
				array5[array5.Length - 1] = (byte)(array6.Length / 256);
				list.Add(array5);
				list.Add(array6);
			}
			int listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref list, 0, list.Count);
			int num2 = num - (listRangeElementsTotalSize + 3);
			byte b2 = (byte)(num2 & 255);
			byte b3 = (byte)(num2 >> 8 & 255);
			byte[] item3 = new byte[]
			{
				11,
				b2,
				b3
			};
			list.Add(item3);
			return (from x in list.SelectMany((byte[] x) => x)
			select x).ToArray<byte>();
		}

		/// <summary>
		/// Emits the analog program for sticks, triggers and gyro or tilt input, with optional
		/// shift-mode checks.
		/// </summary>
		public static byte[] MouseMacroAnalogTemplate(ushort controllerIndexBitmask, bool isTiltMode, JALRALIA_GAMEPAD_STICK_DEFLECTION mouseStickDeflection, GamepadButton gamepadButton, ushort sensitivity, byte command, byte curve, byte modeIndex)
		{
			List<byte[]> list = new List<byte[]>();
			byte[] array;
			List<byte[]> list2;
			switch (gamepadButton)
			{
			case GamepadButton.BTN_LEFT_THUMBSTICK_LEFT:
			case GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT:
				array = new byte[]
				{
					23,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					62
				};
				break;
			case GamepadButton.BTN_LEFT_THUMBSTICK_UP:
			case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN:
				array = new byte[]
				{
					24,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					62
				};
				break;
			case GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT:
			case GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT:
				array = new byte[]
				{
					26,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					62
				};
				break;
			case GamepadButton.BTN_RIGHT_THUMBSTICK_UP:
			case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN:
				array = new byte[]
				{
					27,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					62
				};
				break;
			case GamepadButton.BTN_LEFT_TRIGGER:
				array = new byte[]
				{
					21,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					62
				};
				break;
			case GamepadButton.BTN_RIGHT_TRIGGER:
				array = new byte[]
				{
					22,
					(byte)(controllerIndexBitmask % 256),
					(byte)(controllerIndexBitmask / 256),
					62
				};
				break;
			case GamepadButton.BTN_GYRO_TILT_LEFT:
			case GamepadButton.BTN_GYRO_TILT_RIGHT:
				if (isTiltMode)
				{
					array = new byte[]
					{
						35,
						(byte)(controllerIndexBitmask % 256),
						(byte)(controllerIndexBitmask / 256),
						62
					};
				}
				else
				{
					list2 = new List<byte[]>();
					list2.Add(MacroCompiler.SetVarGlobalBitToLocal(22, 142, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));
					list2.Add(new byte[]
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
					array = (from x in list2.SelectMany((byte[] x) => x)
					select x).ToArray<byte>();
				}
				break;
			case GamepadButton.BTN_GYRO_TILT_UP:
			case GamepadButton.BTN_GYRO_TILT_DOWN:
				if (isTiltMode)
				{
					array = new byte[]
					{
						36,
						(byte)(controllerIndexBitmask % 256),
						(byte)(controllerIndexBitmask / 256),
						62
					};
				}
				else
				{
					array = new byte[]
					{
						29,
						(byte)(controllerIndexBitmask % 256),
						(byte)(controllerIndexBitmask / 256),
						62
					};
				}
				break;
			case GamepadButton.BTN_GYRO_TILT_LEAN_LEFT:
			case GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT:
				// Lean directions have no tilt-mode form, so tilt mode returns null.
				if (isTiltMode)
				{
					return null;
				}
				list2 = new List<byte[]>();
				list2.Add(MacroCompiler.SetVarGlobalBitToLocal(22, 142, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));
				list2.Add(new byte[]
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
				array = (from x in list2.SelectMany((byte[] x) => x)
				select x).ToArray<byte>();
				break;
			default:
				return null;
			}
			byte[] array2 = new byte[]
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
			// Indexes 10, 11, 18 and 22 are the value slots of the sensitivity, curve and
			// wheel-flag records. They must track any change to this layout.
			array2[10] = (byte)(sensitivity % 256);
			array2[11] = (byte)(sensitivity / 256);
			array2[18] = curve;
			array2[22] = (byte)((command >= 58) ? 1 : 0);
			byte[] array3 = array2;
			list.Add(MacroCompiler.InitDeflection(ref mouseStickDeflection));
			list.Add(array3);
			int num = (from x in list.SelectMany((byte[] x) => x)
			select x).ToArray<byte>().Length;
			// Gyro directions need the extra setup bit and the length record below; sticks and
			// triggers skip both.
			if (gamepadButton.IsGyroTiltDirection())
			{
				list.Add(MacroCompiler.SetVarGlobalBitToLocal(23, 143, MacroCompiler.GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));
			}
			byte b = (byte)(Constants.CalculateMouseDeltaOffset & 255L);
			byte b2 = (byte)(Constants.CalculateMouseDeltaOffset >> 8 & 255L);
			byte b3 = (byte)(Constants.CalculateMouseDeltaOffset >> 16 & 255L);
			byte b4 = (byte)(Constants.CalculateMouseDeltaOffset >> 24 & 255L);
			byte[] array4 = new byte[]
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
				b,
				b2,
				b3,
				b4,
				command,
				69,
				17,
				61,
				4,
				2,
				0
			};
			// Positive stick directions and both triggers switch the first byte to 140 and add 2
			// to the byte at index 2. These two edits always go together.
			if (gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT || gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_UP || gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT || gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_UP || gamepadButton == GamepadButton.BTN_LEFT_TRIGGER || gamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
			{
				array4[0] = 140;
				array4[2] += 2;
			}
			if (gamepadButton.IsAnyGyroTiltDirection())
			{
				// In tilt mode, right and down take the switched form. Outside tilt mode, right,
				// up and lean-right take it instead.
				if (isTiltMode)
				{
					if (gamepadButton == GamepadButton.BTN_GYRO_TILT_RIGHT || gamepadButton == GamepadButton.BTN_GYRO_TILT_DOWN)
					{
						array4[0] = 140;
						array4[2] += 2;
					}
				}
				else if (gamepadButton == GamepadButton.BTN_GYRO_TILT_RIGHT || gamepadButton == GamepadButton.BTN_GYRO_TILT_UP || gamepadButton == GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT)
				{
					array4[0] = 140;
					array4[2] += 2;
				}
			}
			if (gamepadButton.IsGyroTiltDirection())
			{
				// This length spans the input block and array4, which are appended right after it
				// and must stay in that order.
				list.Add(new byte[]
				{
					127,
					143,
					1,
					0,
					(byte)((array.Length + array4.Length) % 256),
					(byte)((array.Length + array4.Length) / 256)
				});
			}
			list.Add(array);
			list.Add(array4);
			if (modeIndex >= 1 && modeIndex <= 4)
			{
				byte[] array5 = MacroCompiler.CompileModeCheck(modeIndex);
				byte[] array6 = new byte[1];
				array5[array5.Length - 2] = (byte)(array6.Length % 256);
				array5[array5.Length - 1] = (byte)(array6.Length / 256);
				list.Add(array5);
				list.Add(array6);
			}
			int listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref list, 0, list.Count);
			// This is the same backward offset as in the digital template. It is measured from the
			// end of the deflection and variable setup, so that setup runs once and the rest
			// repeats. Any block added between those two points changes the offset automatically.
			int num2 = num - (listRangeElementsTotalSize + 3);
			byte b5 = (byte)(num2 & 255);
			byte b6 = (byte)(num2 >> 8 & 255);
			byte[] item = new byte[]
			{
				11,
				b5,
				b6
			};
			list.Add(item);
			return (from x in list.SelectMany((byte[] x) => x)
			select x).ToArray<byte>();
		}

		public static byte[] CompileMouseAnalogBytes(ushort controllerIndexBitmask, bool isTiltMode, byte mappedKeysByte, GamepadButton gamepadButton, JALRALIA_GAMEPAD_STICK_DEFLECTION mouseStickDeflection, byte mouseSensitivity = 4, byte wheelDeflection = 13, REWASD_CURVE_TYPE curve = REWASD_CURVE_TYPE.XBEliteCurveParabolic, byte modeIndex = 0)
		{
			if (!KeyScanCodeV2.IsMappedKeyByteMouseAnalog(mappedKeysByte))
			{
				return null;
			}
			// A zero first horizontal point takes both the travel distance and the value of the
			// second point before the deflection is encoded.
			if (mouseStickDeflection.HorizontalPoint[0].NewValue == 0)
			{
				mouseStickDeflection.HorizontalPoint[0].TravelDistance = mouseStickDeflection.HorizontalPoint[1].TravelDistance;
				mouseStickDeflection.HorizontalPoint[0].NewValue = mouseStickDeflection.HorizontalPoint[1].NewValue;
			}
			// Sensitivity is kept in 1..32: zero becomes the default 4, and anything above 32 is
			// capped at 32.
			if (mouseSensitivity == 0)
			{
				mouseSensitivity = 4;
			}
			if (mouseSensitivity > 32)
			{
				mouseSensitivity = 32;
			}
			// Byte arithmetic wraps around, so this is meaningful only for the mapped key bytes
			// accepted by the check above. For example, 244 gives 58, which selects the wheel
			// branch and sets the flag that the templates derive from command >= 58.
			byte b = (byte)(mappedKeysByte - 240 + 54);
			byte b2;
			// Below 58 the clamped sensitivity is used. From 58 upward, wheelDeflection is passed
			// as the sensitivity value instead.
			if (b < 58)
			{
				b2 = mouseSensitivity;
			}
			else
			{
				b2 = wheelDeflection;
			}
			byte[] array;
			// Gyro directions outside tilt mode take the dedicated gyro template. Tilt mode and
			// all sticks and triggers take the general analog template, which also handles gyro
			// input in tilt mode.
			if (gamepadButton.IsAnyGyroTiltDirection() && !isTiltMode)
			{
				array = MacroCompilerVirtualMouse.GyroMouseMacroAnalogTemplate(controllerIndexBitmask, mouseStickDeflection, gamepadButton, (ushort)b2, b, modeIndex);
			}
			else
			{
				array = MacroCompilerVirtualMouse.MouseMacroAnalogTemplate(controllerIndexBitmask, isTiltMode, mouseStickDeflection, gamepadButton, b2, b, (byte)curve, modeIndex);
			}
			return array;
		}

		private const byte MOUSE_TIMER_PERIOD = 2;
		private const byte MOUSE_SPEED_XY_FACTOR = 250;
		public const byte MOUSE_WHEEL_DELTA = 120;
		private const ushort MOUSE_SPEED_WHEEL_FACTOR = 720;
		private const ushort MOUSE_SPEED_MULTIPLIER = 32768;
	}
}
