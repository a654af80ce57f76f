/*
 * Holds a fixed table of mappable inputs (keyboard keys, mouse axes, wheel and buttons, virtual
 * gamepad controls) and the helpers that classify an entry or a raw integer code against that
 * table. An entry's code is its position in SCAN_CODE_TABLE, so GetIndex and the index-based
 * checks convert between objects and codes. The named static fields are picked out of the table as
 * the class initializes, either by position or by gamepad button. The Is* properties read
 * Category, Key, GamepadButton or the entry's own index. Serialization stores only that index, and
 * deserialization hands back the table instance so identity comparisons keep working.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Input;
using XBEliteWPF.Enums;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes
{
    /// <summary>
    /// One entry of the scan-code table. An entry's index in SCAN_CODE_TABLE is its code: 1 to 0xED
    /// are keyboard keys by their set-1 scan code (extended E0 keys at 0x80 + code), 0xF0 to 0xF7 the
    /// mouse axes and wheel, 0xF8 to 0xFC the mouse buttons, and from 0x100 on the virtual gamepad
    /// buttons. Index 0 is NoMap and the last entry is NoInheritance.
    /// </summary>
    [Serializable]
    public class KeyScanCodeV2 : BaseRewasdMapping, IObjectReference
    {
        /// <summary>
        /// First code of the analog mouse block. IsMappedKeyByteMouseAnalog tests the range from
        /// here to MOUSE_ANALOG_LAST, and IsMappedKeyByteMouseDirection takes only the first four
        /// codes of it, 0xF0 to 0xF3.
        /// </summary>
        public const int MOUSE_ANALOG_FIRST = 0xF0;
        /// <summary>
        /// Last analog mouse code, inclusive. Codes 0xF4 to 0xF7, which lie past the four direction
        /// codes, are the ones IsMouseWheel reports as wheel.
        /// </summary>
        public const int MOUSE_ANALOG_LAST = 0xF7;
        /// <summary>
        /// First code of the mouse button block, directly after the analog block. The table is laid
        /// out so that the entry at this index has category MouseDigital.
        /// </summary>
        public const int MOUSE_DIGITAL_FIRST = 0xF8;
        /// <summary>
        /// Last mouse button code, inclusive. The table entries from here up to 0xFF are empty
        /// fillers that keep the gamepad block starting at 0x100.
        /// </summary>
        public const int MOUSE_DIGITAL_LAST = 0xFC;

        /// <summary>
        /// The category set at construction. Most of the Is* properties and the gamepad lookups
        /// decide their result from this value, so changing an entry's category changes how every
        /// helper classifies it.
        /// </summary>
        public KeyScanCodeCategory Category { get; }

        /// <summary>
        /// The WPF key of a keyboard entry, or Key.None when there is none. Empty slots, mouse
        /// entries, gamepad entries and entries such as Yen, Num =, Num Enter, Power and Wake all
        /// carry Key.None, so FindKeyScanCodeByKey cannot reach those entries.
        /// </summary>
        public Key Key { get; }

        /// <summary>
        /// The virtual gamepad button for gamepad entries. It stays BTN_NOT_SELECTED for every
        /// other entry, and FindGamepadButtonByKeyScanCode reads it only when the category is
        /// Gamepad.
        /// </summary>
        public GamepadButton GamepadButton { get; }

        /// <summary>
        /// Key and gamepadButton default to "none" values, so a keyboard entry passes only a key
        /// and a gamepad entry only a button. The pcKeyCategory argument goes to the base class,
        /// and all other base arguments are passed as null.
        /// </summary>
        public KeyScanCodeV2(string description, KeyScanCodeCategory category, Key key = Key.None,
            GamepadButton gamepadButton = GamepadButton.BTN_NOT_SELECTED, PCKeyCategory pcKeyCategory = PCKeyCategory.Normal)
            : base(description, null, null, null, pcKeyCategory)
        {
            // Category, Key and GamepadButton are get-only and assigned once here, so an entry in
            // the shared table cannot be changed after construction.
            Category = category;
            Key = key;
            GamepadButton = gamepadButton;
        }

        /// <summary>
        /// Holds the code read back from the stream until GetRealObject resolves it. It is -1 on
        /// instances built by the public constructor, and it is never written out, because
        /// GetObjectData stores the index under "Index" instead.
        /// </summary>
        [NonSerialized]
        private readonly int _readIndex = -1;

        /// <summary>
        /// Deserialization constructor. It runs the base read first and then takes the stored code.
        /// If the "Index" entry is missing, GetInt32 throws a SerializationException.
        /// </summary>
        protected KeyScanCodeV2(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The value is kept unchecked at this point. GetKeyScanCodeByIndex rejects an
            // out-of-range value later, in GetRealObject.
            _readIndex = info.GetInt32("Index");
        }

        /// <summary>
        /// Writes the base data and then the entry's position in the table. The position, not the
        /// entry's fields, is what identifies the entry when it is read back.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data goes first so that the reading constructor, which also calls its base
            // first, sees the same layout.
            base.GetObjectData(info, context);
            // GetIndex does a linear search by reference. An instance that is not in the table is
            // written as -1, and reading that value back yields the deserialized copy itself.
            info.AddValue("Index", GetIndex(this));
        }

        /// <summary>
        /// A code read back stands for its entry of the table, since lookups go by identity.
        /// </summary>
        public object GetRealObject(StreamingContext context)
        {
            // Example: a stored Index of 0xDB resolves to the same object as LWin. An index of -1,
            // or one at or past the table length, makes the lookup return null, so the freshly
            // read copy is kept.
            return GetKeyScanCodeByIndex(_readIndex) ?? this;
        }

        /// <summary>
        /// Position in this array is the code, so inserting or removing an entry shifts every later
        /// code. That would break stored Index values, the fixed indexes used by the fields below,
        /// and the MOUSE_* constants. Empty, unnamed entries fill unused codes to keep the
        /// positions stable. The array must be declared before the fields below, because static
        /// fields initialize in textual order and those fields read it.
        /// </summary>
        public static readonly KeyScanCodeV2[] SCAN_CODE_TABLE = new KeyScanCodeV2[]
        {
            /* 0x00 */ new KeyScanCodeV2("Unmapped", KeyScanCodeCategory.Empty),
            /* 0x01 */ new KeyScanCodeV2("Esc", KeyScanCodeCategory.KeyboardStandart, Key.Escape),
            /* 0x02 */ new KeyScanCodeV2("1", KeyScanCodeCategory.KeyboardStandart, Key.D1),
            /* 0x03 */ new KeyScanCodeV2("2", KeyScanCodeCategory.KeyboardStandart, Key.D2),
            /* 0x04 */ new KeyScanCodeV2("3", KeyScanCodeCategory.KeyboardStandart, Key.D3),
            /* 0x05 */ new KeyScanCodeV2("4", KeyScanCodeCategory.KeyboardStandart, Key.D4),
            /* 0x06 */ new KeyScanCodeV2("5", KeyScanCodeCategory.KeyboardStandart, Key.D5),
            /* 0x07 */ new KeyScanCodeV2("6", KeyScanCodeCategory.KeyboardStandart, Key.D6),
            /* 0x08 */ new KeyScanCodeV2("7", KeyScanCodeCategory.KeyboardStandart, Key.D7),
            /* 0x09 */ new KeyScanCodeV2("8", KeyScanCodeCategory.KeyboardStandart, Key.D8),
            /* 0x0A */ new KeyScanCodeV2("9", KeyScanCodeCategory.KeyboardStandart, Key.D9),
            /* 0x0B */ new KeyScanCodeV2("0", KeyScanCodeCategory.KeyboardStandart, Key.D0),
            /* 0x0C */ new KeyScanCodeV2("-", KeyScanCodeCategory.KeyboardStandart, Key.OemMinus),
            /* 0x0D */ new KeyScanCodeV2("=", KeyScanCodeCategory.KeyboardStandart, Key.OemPlus),
            /* 0x0E */ new KeyScanCodeV2("Backspace", KeyScanCodeCategory.KeyboardStandart, Key.Back),
            /* 0x0F */ new KeyScanCodeV2("Tab", KeyScanCodeCategory.KeyboardStandart, Key.Tab),
            /* 0x10 */ new KeyScanCodeV2("Q", KeyScanCodeCategory.KeyboardStandart, Key.Q),
            /* 0x11 */ new KeyScanCodeV2("W", KeyScanCodeCategory.KeyboardStandart, Key.W),
            /* 0x12 */ new KeyScanCodeV2("E", KeyScanCodeCategory.KeyboardStandart, Key.E),
            /* 0x13 */ new KeyScanCodeV2("R", KeyScanCodeCategory.KeyboardStandart, Key.R),
            /* 0x14 */ new KeyScanCodeV2("T", KeyScanCodeCategory.KeyboardStandart, Key.T),
            /* 0x15 */ new KeyScanCodeV2("Y", KeyScanCodeCategory.KeyboardStandart, Key.Y),
            /* 0x16 */ new KeyScanCodeV2("U", KeyScanCodeCategory.KeyboardStandart, Key.U),
            /* 0x17 */ new KeyScanCodeV2("I", KeyScanCodeCategory.KeyboardStandart, Key.I),
            /* 0x18 */ new KeyScanCodeV2("O", KeyScanCodeCategory.KeyboardStandart, Key.O),
            /* 0x19 */ new KeyScanCodeV2("P", KeyScanCodeCategory.KeyboardStandart, Key.P),
            /* 0x1A */ new KeyScanCodeV2("[", KeyScanCodeCategory.KeyboardStandart, Key.OemOpenBrackets),
            /* 0x1B */ new KeyScanCodeV2("]", KeyScanCodeCategory.KeyboardStandart, Key.OemCloseBrackets),
            /* 0x1C */ new KeyScanCodeV2("Enter", KeyScanCodeCategory.KeyboardStandart, Key.Return),
            /* 0x1D */ new KeyScanCodeV2("Left Ctrl", KeyScanCodeCategory.KeyboardStandart, Key.LeftCtrl),
            /* 0x1E */ new KeyScanCodeV2("A", KeyScanCodeCategory.KeyboardStandart, Key.A),
            /* 0x1F */ new KeyScanCodeV2("S", KeyScanCodeCategory.KeyboardStandart, Key.S),
            /* 0x20 */ new KeyScanCodeV2("D", KeyScanCodeCategory.KeyboardStandart, Key.D),
            /* 0x21 */ new KeyScanCodeV2("F", KeyScanCodeCategory.KeyboardStandart, Key.F),
            /* 0x22 */ new KeyScanCodeV2("G", KeyScanCodeCategory.KeyboardStandart, Key.G),
            /* 0x23 */ new KeyScanCodeV2("H", KeyScanCodeCategory.KeyboardStandart, Key.H),
            /* 0x24 */ new KeyScanCodeV2("J", KeyScanCodeCategory.KeyboardStandart, Key.J),
            /* 0x25 */ new KeyScanCodeV2("K", KeyScanCodeCategory.KeyboardStandart, Key.K),
            /* 0x26 */ new KeyScanCodeV2("L", KeyScanCodeCategory.KeyboardStandart, Key.L),
            /* 0x27 */ new KeyScanCodeV2(";", KeyScanCodeCategory.KeyboardStandart, Key.OemSemicolon),
            /* 0x28 */ new KeyScanCodeV2("'", KeyScanCodeCategory.KeyboardStandart, Key.OemQuotes),
            /* 0x29 */ new KeyScanCodeV2("`", KeyScanCodeCategory.KeyboardStandart, Key.OemTilde),
            /* 0x2A */ new KeyScanCodeV2("Left Shift", KeyScanCodeCategory.KeyboardStandart, Key.LeftShift),
            /* 0x2B */ new KeyScanCodeV2("\\", KeyScanCodeCategory.KeyboardStandart, Key.OemPipe),
            /* 0x2C */ new KeyScanCodeV2("Z", KeyScanCodeCategory.KeyboardStandart, Key.Z),
            /* 0x2D */ new KeyScanCodeV2("X", KeyScanCodeCategory.KeyboardStandart, Key.X),
            /* 0x2E */ new KeyScanCodeV2("C", KeyScanCodeCategory.KeyboardStandart, Key.C),
            /* 0x2F */ new KeyScanCodeV2("V", KeyScanCodeCategory.KeyboardStandart, Key.V),
            /* 0x30 */ new KeyScanCodeV2("B", KeyScanCodeCategory.KeyboardStandart, Key.B),
            /* 0x31 */ new KeyScanCodeV2("N", KeyScanCodeCategory.KeyboardStandart, Key.N),
            /* 0x32 */ new KeyScanCodeV2("M", KeyScanCodeCategory.KeyboardStandart, Key.M),
            /* 0x33 */ new KeyScanCodeV2(",", KeyScanCodeCategory.KeyboardStandart, Key.OemComma),
            /* 0x34 */ new KeyScanCodeV2(".", KeyScanCodeCategory.KeyboardStandart, Key.OemPeriod),
            /* 0x35 */ new KeyScanCodeV2("/", KeyScanCodeCategory.KeyboardStandart, Key.OemQuestion),
            /* 0x36 */ new KeyScanCodeV2("Right Shift", KeyScanCodeCategory.KeyboardStandart, Key.RightShift),
            /* 0x37 */ new KeyScanCodeV2("Num *", KeyScanCodeCategory.KeyboardStandart, Key.Multiply),
            /* 0x38 */ new KeyScanCodeV2("Left Alt", KeyScanCodeCategory.KeyboardStandart, Key.LeftAlt),
            /* 0x39 */ new KeyScanCodeV2("Space", KeyScanCodeCategory.KeyboardStandart, Key.Space),
            /* 0x3A */ new KeyScanCodeV2("Caps Lock", KeyScanCodeCategory.KeyboardStandart, Key.Capital),
            /* 0x3B */ new KeyScanCodeV2("F1", KeyScanCodeCategory.KeyboardStandart, Key.F1),
            /* 0x3C */ new KeyScanCodeV2("F2", KeyScanCodeCategory.KeyboardStandart, Key.F2),
            /* 0x3D */ new KeyScanCodeV2("F3", KeyScanCodeCategory.KeyboardStandart, Key.F3),
            /* 0x3E */ new KeyScanCodeV2("F4", KeyScanCodeCategory.KeyboardStandart, Key.F4),
            /* 0x3F */ new KeyScanCodeV2("F5", KeyScanCodeCategory.KeyboardStandart, Key.F5),
            /* 0x40 */ new KeyScanCodeV2("F6", KeyScanCodeCategory.KeyboardStandart, Key.F6),
            /* 0x41 */ new KeyScanCodeV2("F7", KeyScanCodeCategory.KeyboardStandart, Key.F7),
            /* 0x42 */ new KeyScanCodeV2("F8", KeyScanCodeCategory.KeyboardStandart, Key.F8),
            /* 0x43 */ new KeyScanCodeV2("F9", KeyScanCodeCategory.KeyboardStandart, Key.F9),
            /* 0x44 */ new KeyScanCodeV2("F10", KeyScanCodeCategory.KeyboardStandart, Key.F10),
            /* 0x45 */ new KeyScanCodeV2("Num Lock", KeyScanCodeCategory.KeyboardStandart, Key.NumLock),
            /* 0x46 */ new KeyScanCodeV2("Scroll Lock", KeyScanCodeCategory.KeyboardStandart, Key.Scroll),
            /* 0x47 */ new KeyScanCodeV2("Num 7", KeyScanCodeCategory.KeyboardStandart, Key.NumPad7),
            /* 0x48 */ new KeyScanCodeV2("Num 8", KeyScanCodeCategory.KeyboardStandart, Key.NumPad8),
            /* 0x49 */ new KeyScanCodeV2("Num 9", KeyScanCodeCategory.KeyboardStandart, Key.NumPad9),
            /* 0x4A */ new KeyScanCodeV2("Num -", KeyScanCodeCategory.KeyboardStandart, Key.Subtract),
            /* 0x4B */ new KeyScanCodeV2("Num 4", KeyScanCodeCategory.KeyboardStandart, Key.NumPad4),
            /* 0x4C */ new KeyScanCodeV2("Num 5", KeyScanCodeCategory.KeyboardStandart, Key.NumPad5),
            /* 0x4D */ new KeyScanCodeV2("Num 6", KeyScanCodeCategory.KeyboardStandart, Key.NumPad6),
            /* 0x4E */ new KeyScanCodeV2("Num +", KeyScanCodeCategory.KeyboardStandart, Key.Add),
            /* 0x4F */ new KeyScanCodeV2("Num 1", KeyScanCodeCategory.KeyboardStandart, Key.NumPad1),
            /* 0x50 */ new KeyScanCodeV2("Num 2", KeyScanCodeCategory.KeyboardStandart, Key.NumPad2),
            /* 0x51 */ new KeyScanCodeV2("Num 3", KeyScanCodeCategory.KeyboardStandart, Key.NumPad3),
            /* 0x52 */ new KeyScanCodeV2("Num 0", KeyScanCodeCategory.KeyboardStandart, Key.NumPad0),
            /* 0x53 */ new KeyScanCodeV2("Num .", KeyScanCodeCategory.KeyboardStandart, Key.Decimal),
            /* 0x54 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x55 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x56 */ new KeyScanCodeV2("<>", KeyScanCodeCategory.KeyboardStandart, Key.OemBackslash),
            /* 0x57 */ new KeyScanCodeV2("F11", KeyScanCodeCategory.KeyboardStandart, Key.F11),
            /* 0x58 */ new KeyScanCodeV2("F12", KeyScanCodeCategory.KeyboardStandart, Key.F12),
            /* 0x59 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x5A */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x5B */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x5C */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x5D */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x5E */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x5F */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x60 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x61 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x62 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x63 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x64 */ new KeyScanCodeV2("F13", KeyScanCodeCategory.KeyboardStandart, Key.F13),
            /* 0x65 */ new KeyScanCodeV2("F14", KeyScanCodeCategory.KeyboardStandart, Key.F14),
            /* 0x66 */ new KeyScanCodeV2("F15", KeyScanCodeCategory.KeyboardStandart, Key.F15),
            /* 0x67 */ new KeyScanCodeV2("F16", KeyScanCodeCategory.KeyboardStandart, Key.F16),
            /* 0x68 */ new KeyScanCodeV2("F17", KeyScanCodeCategory.KeyboardStandart, Key.F17),
            /* 0x69 */ new KeyScanCodeV2("F18", KeyScanCodeCategory.KeyboardStandart, Key.F18),
            /* 0x6A */ new KeyScanCodeV2("F19", KeyScanCodeCategory.KeyboardStandart, Key.F19),
            /* 0x6B */ new KeyScanCodeV2("F20", KeyScanCodeCategory.KeyboardStandart, Key.F20),
            /* 0x6C */ new KeyScanCodeV2("F21", KeyScanCodeCategory.KeyboardStandart, Key.F21),
            /* 0x6D */ new KeyScanCodeV2("F22", KeyScanCodeCategory.KeyboardStandart, Key.F22),
            /* 0x6E */ new KeyScanCodeV2("F23", KeyScanCodeCategory.KeyboardStandart, Key.F23),
            /* 0x6F */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x70 */ new KeyScanCodeV2("Kana", KeyScanCodeCategory.KeyboardStandart, Key.KanaMode),
            /* 0x71 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x72 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x73 */ new KeyScanCodeV2("Abnt C1", KeyScanCodeCategory.KeyboardStandart, Key.AbntC1),
            /* 0x74 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x75 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x76 */ new KeyScanCodeV2("F24", KeyScanCodeCategory.KeyboardStandart, Key.F24),
            /* 0x77 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x78 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x79 */ new KeyScanCodeV2("Convert", KeyScanCodeCategory.KeyboardStandart, Key.ImeConvert),
            /* 0x7A */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x7B */ new KeyScanCodeV2("No Convert", KeyScanCodeCategory.KeyboardStandart, Key.ImeNonConvert),
            /* 0x7C */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x7D */ new KeyScanCodeV2("Yen", KeyScanCodeCategory.KeyboardStandart, Key.None),
            /* 0x7E */ new KeyScanCodeV2("Abnt C2", KeyScanCodeCategory.KeyboardStandart, Key.AbntC2),
            /* 0x7F */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x80 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x81 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x82 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x83 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x84 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x85 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x86 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x87 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x88 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x89 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x8A */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x8B */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x8C */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x8D */ new KeyScanCodeV2("Num =", KeyScanCodeCategory.KeyboardStandart, Key.None),
            /* 0x8E */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x8F */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x90 */ new KeyScanCodeV2("Previous Track", KeyScanCodeCategory.KeyboardConsumer, Key.MediaPreviousTrack),
            /* 0x91 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x92 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x93 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x94 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x95 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x96 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x97 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x98 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x99 */ new KeyScanCodeV2("Next Track", KeyScanCodeCategory.KeyboardConsumer, Key.MediaNextTrack),
            /* 0x9A */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x9B */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x9C */ new KeyScanCodeV2("Num Enter", KeyScanCodeCategory.KeyboardStandart, Key.None),
            /* 0x9D */ new KeyScanCodeV2("Right Ctrl", KeyScanCodeCategory.KeyboardStandart, Key.RightCtrl),
            /* 0x9E */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x9F */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xA0 */ new KeyScanCodeV2("Mute", KeyScanCodeCategory.KeyboardConsumer, Key.VolumeMute),
            /* 0xA1 */ new KeyScanCodeV2("Calculator", KeyScanCodeCategory.KeyboardConsumer, Key.LaunchApplication2),
            /* 0xA2 */ new KeyScanCodeV2("Play/Pause", KeyScanCodeCategory.KeyboardConsumer, Key.MediaPlayPause),
            /* 0xA3 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xA4 */ new KeyScanCodeV2("Media Stop", KeyScanCodeCategory.KeyboardConsumer, Key.MediaStop),
            /* 0xA5 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xA6 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xA7 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xA8 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xA9 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xAA */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xAB */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xAC */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xAD */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xAE */ new KeyScanCodeV2("Volume Down", KeyScanCodeCategory.KeyboardConsumer, Key.VolumeDown),
            /* 0xAF */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xB0 */ new KeyScanCodeV2("Volume Up", KeyScanCodeCategory.KeyboardConsumer, Key.VolumeUp),
            /* 0xB1 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xB2 */ new KeyScanCodeV2("Web Home", KeyScanCodeCategory.KeyboardConsumer, Key.BrowserHome),
            /* 0xB3 */ new KeyScanCodeV2("Num ,", KeyScanCodeCategory.KeyboardStandart, Key.Separator),
            /* 0xB4 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xB5 */ new KeyScanCodeV2("Num /", KeyScanCodeCategory.KeyboardStandart, Key.Divide),
            /* 0xB6 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xB7 */ new KeyScanCodeV2("Print Screen", KeyScanCodeCategory.KeyboardStandart, Key.PrintScreen),
            /* 0xB8 */ new KeyScanCodeV2("Right Alt", KeyScanCodeCategory.KeyboardStandart, Key.RightAlt),
            /* 0xB9 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xBA */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xBB */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xBC */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xBD */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xBE */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xBF */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xC0 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xC1 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xC2 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xC3 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xC4 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xC5 */ new KeyScanCodeV2("Pause", KeyScanCodeCategory.KeyboardStandart, Key.Pause),
            /* 0xC6 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xC7 */ new KeyScanCodeV2("Home", KeyScanCodeCategory.KeyboardStandart, Key.Home),
            /* 0xC8 */ new KeyScanCodeV2("Up", KeyScanCodeCategory.KeyboardStandart, Key.Up),
            /* 0xC9 */ new KeyScanCodeV2("Page Up", KeyScanCodeCategory.KeyboardStandart, Key.PageUp),
            /* 0xCA */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xCB */ new KeyScanCodeV2("Left", KeyScanCodeCategory.KeyboardStandart, Key.Left),
            /* 0xCC */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xCD */ new KeyScanCodeV2("Right", KeyScanCodeCategory.KeyboardStandart, Key.Right),
            /* 0xCE */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xCF */ new KeyScanCodeV2("End", KeyScanCodeCategory.KeyboardStandart, Key.End),
            /* 0xD0 */ new KeyScanCodeV2("Down", KeyScanCodeCategory.KeyboardStandart, Key.Down),
            /* 0xD1 */ new KeyScanCodeV2("Page Down", KeyScanCodeCategory.KeyboardStandart, Key.PageDown),
            /* 0xD2 */ new KeyScanCodeV2("Insert", KeyScanCodeCategory.KeyboardStandart, Key.Insert),
            /* 0xD3 */ new KeyScanCodeV2("Delete", KeyScanCodeCategory.KeyboardStandart, Key.Delete),
            /* 0xD4 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xD5 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xD6 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xD7 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xD8 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xD9 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xDA */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xDB */ new KeyScanCodeV2("Left Win", KeyScanCodeCategory.KeyboardStandart, Key.LWin),
            /* 0xDC */ new KeyScanCodeV2("Right Win", KeyScanCodeCategory.KeyboardStandart, Key.RWin),
            /* 0xDD */ new KeyScanCodeV2("Menu", KeyScanCodeCategory.KeyboardStandart, Key.Apps),
            /* 0xDE */ new KeyScanCodeV2("Power", KeyScanCodeCategory.KeyboardSystem, Key.None),
            /* 0xDF */ new KeyScanCodeV2("Sleep", KeyScanCodeCategory.KeyboardSystem, Key.Sleep),
            /* 0xE0 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xE1 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xE2 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xE3 */ new KeyScanCodeV2("Wake", KeyScanCodeCategory.KeyboardSystem, Key.None),
            /* 0xE4 */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xE5 */ new KeyScanCodeV2("Web Search", KeyScanCodeCategory.KeyboardConsumer, Key.BrowserSearch),
            /* 0xE6 */ new KeyScanCodeV2("Web Favorites", KeyScanCodeCategory.KeyboardConsumer, Key.BrowserFavorites),
            /* 0xE7 */ new KeyScanCodeV2("Web Refresh", KeyScanCodeCategory.KeyboardConsumer, Key.BrowserRefresh),
            /* 0xE8 */ new KeyScanCodeV2("Web Stop", KeyScanCodeCategory.KeyboardConsumer, Key.BrowserStop),
            /* 0xE9 */ new KeyScanCodeV2("Web Forward", KeyScanCodeCategory.KeyboardConsumer, Key.BrowserForward),
            /* 0xEA */ new KeyScanCodeV2("Web Back", KeyScanCodeCategory.KeyboardConsumer, Key.BrowserBack),
            /* 0xEB */ new KeyScanCodeV2("My Computer", KeyScanCodeCategory.KeyboardConsumer, Key.LaunchApplication1),
            /* 0xEC */ new KeyScanCodeV2("Mail", KeyScanCodeCategory.KeyboardConsumer, Key.LaunchMail),
            /* 0xED */ new KeyScanCodeV2("Media Select", KeyScanCodeCategory.KeyboardConsumer, Key.SelectMedia),
            /* 0xEE */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xEF */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xF0 */ new KeyScanCodeV2("MOUSE_X_LEFT", KeyScanCodeCategory.MouseAnalog, pcKeyCategory: PCKeyCategory.MouseAnalog),
            /* 0xF1 */ new KeyScanCodeV2("MOUSE_X_RIGHT", KeyScanCodeCategory.MouseAnalog, pcKeyCategory: PCKeyCategory.MouseAnalog),
            /* 0xF2 */ new KeyScanCodeV2("MOUSE_Y_UP", KeyScanCodeCategory.MouseAnalog, pcKeyCategory: PCKeyCategory.MouseAnalog),
            /* 0xF3 */ new KeyScanCodeV2("MOUSE_Y_DOWN", KeyScanCodeCategory.MouseAnalog, pcKeyCategory: PCKeyCategory.MouseAnalog),
            /* 0xF4 */ new KeyScanCodeV2("MOUSE_WHEEL_LEFT", KeyScanCodeCategory.MouseAnalog, pcKeyCategory: PCKeyCategory.MouseAnalog),
            /* 0xF5 */ new KeyScanCodeV2("MOUSE_WHEEL_RIGHT", KeyScanCodeCategory.MouseAnalog, pcKeyCategory: PCKeyCategory.MouseAnalog),
            /* 0xF6 */ new KeyScanCodeV2("MOUSE_WHEEL_UP", KeyScanCodeCategory.MouseAnalog, pcKeyCategory: PCKeyCategory.MouseAnalog),
            /* 0xF7 */ new KeyScanCodeV2("MOUSE_WHEEL_DOWN", KeyScanCodeCategory.MouseAnalog, pcKeyCategory: PCKeyCategory.MouseAnalog),
            /* 0xF8 */ new KeyScanCodeV2("MOUSE_BTN_1", KeyScanCodeCategory.MouseDigital, pcKeyCategory: PCKeyCategory.MouseDigital),
            /* 0xF9 */ new KeyScanCodeV2("MOUSE_BTN_2", KeyScanCodeCategory.MouseDigital, pcKeyCategory: PCKeyCategory.MouseDigital),
            /* 0xFA */ new KeyScanCodeV2("MOUSE_BTN_3", KeyScanCodeCategory.MouseDigital, pcKeyCategory: PCKeyCategory.MouseDigital),
            /* 0xFB */ new KeyScanCodeV2("MOUSE_BTN_4", KeyScanCodeCategory.MouseDigital, pcKeyCategory: PCKeyCategory.MouseDigital),
            /* 0xFC */ new KeyScanCodeV2("MOUSE_BTN_5", KeyScanCodeCategory.MouseDigital, pcKeyCategory: PCKeyCategory.MouseDigital),
            /* 0xFD */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xFE */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0xFF */ new KeyScanCodeV2("", KeyScanCodeCategory.Empty),
            /* 0x100 */ new KeyScanCodeV2("A", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BUTTON_1, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x101 */ new KeyScanCodeV2("B", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BUTTON_2, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x102 */ new KeyScanCodeV2("X", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BUTTON_3, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x103 */ new KeyScanCodeV2("Y", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BUTTON_4, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x104 */ new KeyScanCodeV2("LB", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BUTTON_5, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x105 */ new KeyScanCodeV2("RB", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BUTTON_6, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x106 */ new KeyScanCodeV2("Back", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BUTTON_7, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x107 */ new KeyScanCodeV2("Start", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BUTTON_8, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x108 */ new KeyScanCodeV2("LS", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BUTTON_9, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x109 */ new KeyScanCodeV2("RS", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BUTTON_10, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x10A */ new KeyScanCodeV2("Guide", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BUTTON_11, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x10B */ new KeyScanCodeV2("DPad Up", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_DPAD_UP, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x10C */ new KeyScanCodeV2("DPad Down", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_DPAD_DOWN, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x10D */ new KeyScanCodeV2("DPad Left", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_DPAD_LEFT, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x10E */ new KeyScanCodeV2("DPad Right", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_DPAD_RIGHT, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x10F */ new KeyScanCodeV2("LT", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_LEFT_TRIGGER, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x110 */ new KeyScanCodeV2("RT", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_RIGHT_TRIGGER, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x111 */ new KeyScanCodeV2("Left Stick Up", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_LEFT_THUMBSTICK_UP, pcKeyCategory: PCKeyCategory.GamepadStick),
            /* 0x112 */ new KeyScanCodeV2("Left Stick Down", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_LEFT_THUMBSTICK_DOWN, pcKeyCategory: PCKeyCategory.GamepadStick),
            /* 0x113 */ new KeyScanCodeV2("Left Stick Left", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_LEFT_THUMBSTICK_LEFT, pcKeyCategory: PCKeyCategory.GamepadStick),
            /* 0x114 */ new KeyScanCodeV2("Left Stick Right", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, pcKeyCategory: PCKeyCategory.GamepadStick),
            /* 0x115 */ new KeyScanCodeV2("Right Stick Up", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_RIGHT_THUMBSTICK_UP, pcKeyCategory: PCKeyCategory.GamepadStick),
            /* 0x116 */ new KeyScanCodeV2("Right Stick Down", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN, pcKeyCategory: PCKeyCategory.GamepadStick),
            /* 0x117 */ new KeyScanCodeV2("Right Stick Left", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT, pcKeyCategory: PCKeyCategory.GamepadStick),
            /* 0x118 */ new KeyScanCodeV2("Right Stick Right", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT, pcKeyCategory: PCKeyCategory.GamepadStick),
            /* 0x119 */ new KeyScanCodeV2("Touchpad Click", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BUTTON_12, pcKeyCategory: PCKeyCategory.Gamepad),
            /* 0x11A */ new KeyScanCodeV2("Touchpad Tap Left", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_TOUCHPAD_TAP_LEFT, pcKeyCategory: PCKeyCategory.GamepadTouchpad),
            /* 0x11B */ new KeyScanCodeV2("Touchpad Tap Right", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_TOUCHPAD_TAP_RIGHT, pcKeyCategory: PCKeyCategory.GamepadTouchpad),
            /* 0x11C */ new KeyScanCodeV2("Touchpad Tap Center", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_TOUCHPAD_TAP_CENTER, pcKeyCategory: PCKeyCategory.GamepadTouchpad),
            /* 0x11D */ new KeyScanCodeV2("Touchpad Two-Finger Tap", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_TOUCHPAD_MULTI_TAP, pcKeyCategory: PCKeyCategory.GamepadTouchpad),
            /* 0x11E */ new KeyScanCodeV2("Touchpad Zoom In", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_TOUCHPAD_ZOOM_IN, pcKeyCategory: PCKeyCategory.GamepadTouchpad),
            /* 0x11F */ new KeyScanCodeV2("Touchpad Zoom Out", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_TOUCHPAD_ZOOM_OUT, pcKeyCategory: PCKeyCategory.GamepadTouchpad),
            /* 0x120 */ new KeyScanCodeV2("Touchpad Swipe Up", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_UP, pcKeyCategory: PCKeyCategory.GamepadTouchpad),
            /* 0x121 */ new KeyScanCodeV2("Touchpad Swipe Down", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_DOWN, pcKeyCategory: PCKeyCategory.GamepadTouchpad),
            /* 0x122 */ new KeyScanCodeV2("Touchpad Swipe Left", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_LEFT, pcKeyCategory: PCKeyCategory.GamepadTouchpad),
            /* 0x123 */ new KeyScanCodeV2("Touchpad Swipe Right", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_RIGHT, pcKeyCategory: PCKeyCategory.GamepadTouchpad),
            /* 0x124 */ new KeyScanCodeV2("Touchpad Two-Finger Swipe Up", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_UP, pcKeyCategory: PCKeyCategory.GamepadTouchpad),
            /* 0x125 */ new KeyScanCodeV2("Touchpad Two-Finger Swipe Down", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_DOWN, pcKeyCategory: PCKeyCategory.GamepadTouchpad),
            /* 0x126 */ new KeyScanCodeV2("Touchpad Two-Finger Swipe Left", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_LEFT, pcKeyCategory: PCKeyCategory.GamepadTouchpad),
            /* 0x127 */ new KeyScanCodeV2("Touchpad Two-Finger Swipe Right", KeyScanCodeCategory.Gamepad, gamepadButton: GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_RIGHT, pcKeyCategory: PCKeyCategory.GamepadTouchpad),
            /* 0x128 */ new KeyScanCodeV2("Do not inherit", KeyScanCodeCategory.GuiReserved),
        };

        /// <summary>
        /// Index 0, the unmapped entry. IsValidIndex and IsValid reject this code, and the find
        /// methods return this entry when nothing matches.
        /// </summary>
        public static readonly KeyScanCodeV2 NoMap = SCAN_CODE_TABLE[0];
        /// <summary>
        /// Taken as the last element, so it moves automatically if entries are added before it.
        /// IsValid rejects it by reference, because IsValidIndex alone accepts its index.
        /// </summary>
        public static readonly KeyScanCodeV2 NoInheritance = SCAN_CODE_TABLE[SCAN_CODE_TABLE.Length - 1];
        /// <summary>
        /// Picked by fixed position, 0xDB. It relies on the table layout and must be updated if
        /// that layout changes.
        /// </summary>
        public static readonly KeyScanCodeV2 LWin = SCAN_CODE_TABLE[0xDB];
        /// <summary>
        /// The four mouse-movement entries start at MOUSE_ANALOG_FIRST.
        /// IsMappedKeyByteMouseDirection treats this code through 0xF3 as direction.
        /// </summary>
        public static readonly KeyScanCodeV2 MouseXLeft = SCAN_CODE_TABLE[0xF0];
        public static readonly KeyScanCodeV2 MouseXRight = SCAN_CODE_TABLE[0xF1];
        /// <summary>
        /// MouseYUp, MouseYDown, MouseWheelUp and MouseWheelDown are the four codes
        /// IsMappedKeyByteMouseAnalogY compares against.
        /// </summary>
        public static readonly KeyScanCodeV2 MouseYUp = SCAN_CODE_TABLE[0xF2];
        public static readonly KeyScanCodeV2 MouseYDown = SCAN_CODE_TABLE[0xF3];
        /// <summary>
        /// The wheel entries, 0xF4 to 0xF7, fall outside the direction range, so IsMouseWheel is
        /// true for them.
        /// </summary>
        public static readonly KeyScanCodeV2 MouseWheelLeft = SCAN_CODE_TABLE[0xF4];
        public static readonly KeyScanCodeV2 MouseWheelRight = SCAN_CODE_TABLE[0xF5];
        public static readonly KeyScanCodeV2 MouseWheelUp = SCAN_CODE_TABLE[0xF6];
        public static readonly KeyScanCodeV2 MouseWheelDown = SCAN_CODE_TABLE[0xF7];
        /// <summary>
        /// Picked by position at MOUSE_DIGITAL_FIRST, the first mouse button entry.
        /// </summary>
        public static readonly KeyScanCodeV2 MouseButtonLeft = SCAN_CODE_TABLE[0xF8];
        /// <summary>
        /// These fields are looked up by gamepad button rather than by position, so they follow the
        /// entry wherever it sits in the gamepad block. They depend on SCAN_CODE_TABLE and NoMap
        /// being initialized above them; otherwise the find would run on a null array. A button
        /// missing from the table would leave the field equal to NoMap.
        /// </summary>
        public static readonly KeyScanCodeV2 GamepadButtonTriggerLeft = FindKeyScanCodeByGamepadButton(GamepadButton.BTN_LEFT_TRIGGER);
        public static readonly KeyScanCodeV2 GamepadButtonTriggerRight = FindKeyScanCodeByGamepadButton(GamepadButton.BTN_RIGHT_TRIGGER);
        /// <summary>
        /// The eight stick-direction fields are resolved the same way. Each one matches exactly one
        /// table entry, the one whose category is Gamepad and whose button is the one named.
        /// </summary>
        public static readonly KeyScanCodeV2 GamepadButtonLeftStickUp = FindKeyScanCodeByGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_UP);
        public static readonly KeyScanCodeV2 GamepadButtonLeftStickDown = FindKeyScanCodeByGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_DOWN);
        public static readonly KeyScanCodeV2 GamepadButtonLeftStickLeft = FindKeyScanCodeByGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_LEFT);
        public static readonly KeyScanCodeV2 GamepadButtonLeftStickRight = FindKeyScanCodeByGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT);
        public static readonly KeyScanCodeV2 GamepadButtonRightStickUp = FindKeyScanCodeByGamepadButton(GamepadButton.BTN_RIGHT_THUMBSTICK_UP);
        public static readonly KeyScanCodeV2 GamepadButtonRightStickDown = FindKeyScanCodeByGamepadButton(GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN);
        public static readonly KeyScanCodeV2 GamepadButtonRightStickLeft = FindKeyScanCodeByGamepadButton(GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT);
        public static readonly KeyScanCodeV2 GamepadButtonRightStickRight = FindKeyScanCodeByGamepadButton(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT);

        /// <summary>
        /// Each of these category properties passes Category to an extension method on
        /// KeyScanCodeCategory, and the result depends entirely on that method.
        /// </summary>
        public bool IsCategoryKeyboardStandart
        {
            get { return Category.IsKeyboardStandart(); }
        }

        public bool IsCategoryKeyboardSystem
        {
            get { return Category.IsKeyboardSystem(); }
        }

        public bool IsCategoryKeyboardConsumer
        {
            get { return Category.IsKeyboardConsumer(); }
        }

        /// <summary>
        /// True for either standard or system keyboard entries. Consumer entries such as Mute or
        /// Web Home are left out, unlike in IsKeyboard.
        /// </summary>
        public bool IsCategoryKeyboardStandartOrSystem
        {
            get { return Category.IsKeyboardStandart() || Category.IsKeyboardSystem(); }
        }

        public bool IsCategoryMouseDigital
        {
            get { return Category.IsMouseDigital(); }
        }

        public bool IsCategoryMouseAnalog
        {
            get { return Category.IsMouseAnalog(); }
        }

        /// <summary>
        /// The peripheral filter used by IsPeripheralValid. Which categories pass is decided by
        /// IsAllKeyboardTypesOrMouse, not by this property's name.
        /// </summary>
        public bool IsCategoryAllKeyboardTypesOrMouseDigital
        {
            get { return Category.IsAllKeyboardTypesOrMouse(); }
        }

        /// <summary>
        /// Any of the three keyboard categories counts. For example, Mute (consumer), Sleep
        /// (system) and A (standard) are all keyboard, while Empty filler entries are not.
        /// </summary>
        public override bool IsKeyboard
        {
            get { return Category.IsKeyboardStandart() || Category.IsKeyboardSystem() || Category.IsKeyboardConsumer(); }
        }

        /// <summary>
        /// Both analog movement and wheel entries, and mouse button entries, count as mouse.
        /// </summary>
        public override bool IsMouse
        {
            get { return Category.IsMouseDigital() || Category.IsMouseAnalog(); }
        }

        public override bool IsMouseDigital
        {
            get { return Category.IsMouseDigital(); }
        }

        /// <summary>
        /// Decided by the entry's position rather than its category, so it costs a linear GetIndex
        /// search on each read. An instance that is not in the table has index -1 and gives false.
        /// </summary>
        public override bool IsMouseDirection
        {
            get { return IsMappedKeyByteMouseDirection(GetIndex(this)); }
        }

        /// <summary>
        /// Analog mouse entries that are not direction entries. Example: MOUSE_WHEEL_UP at 0xF6 is
        /// analog, and 0xF6 is past 0xF3, so this gives true; MOUSE_Y_UP at 0xF2 gives false.
        /// </summary>
        public override bool IsMouseWheel
        {
            get { return Category.IsMouseAnalog() && !IsMouseDirection; }
        }

        /// <summary>
        /// Compares the category directly rather than through an extension method. The
        /// GamepadButton checks below are guarded by this, so a non-gamepad entry's
        /// BTN_NOT_SELECTED value is never tested.
        /// </summary>
        public override bool IsGamepad
        {
            get { return Category == KeyScanCodeCategory.Gamepad; }
        }

        public override bool IsGamepadStick
        {
            get { return IsGamepad && GamepadButton.IsAnyStickDirection(); }
        }

        public override bool IsVirtualTouchpad
        {
            get { return IsGamepad && GamepadButton.IsAnyVirtualTouchpad(); }
        }

        public override bool IsVirtualTouchpadSwipeOrZoom
        {
            get { return IsGamepad && GamepadButton.IsTouchpadSwipeOrZoom(); }
        }

        /// <summary>
        /// Relies on NumPad0 through NumPad9 being consecutive in the WPF Key enum. Num 7 (NumPad7)
        /// gives true. Num * (Multiply) gives false because it lies after NumPad9, and Num Enter
        /// gives false because its Key is None.
        /// </summary>
        public override bool IsMappedToNumKey
        {
            get { return Key >= Key.NumPad0 && Key <= Key.NumPad9; }
        }

        /// <summary>
        /// The entry's code, its index in SCAN_CODE_TABLE; -1 for an entry not in the table.
        /// </summary>
        public static int GetIndex(KeyScanCodeV2 keyScanCode)
        {
            // Array.IndexOf compares by default equality, which for this class is reference
            // identity unless the base class overrides Equals. Deserialized entries are therefore
            // swapped for table instances in GetRealObject, so that they are found here.
            return Array.IndexOf(SCAN_CODE_TABLE, keyScanCode);
        }

        public static bool IsValidIndex(int index)
        {
            // Accepts 1 up to and including the last index. Index 0 (NoMap) is rejected, but
            // NoInheritance's index passes. Callers that must also exclude NoInheritance use
            // IsValid.
            return index > 0 && index < SCAN_CODE_TABLE.Length;
        }

        /// <summary>
        /// Null for an index outside the table.
        /// </summary>
        public static KeyScanCodeV2 GetKeyScanCodeByIndex(int index)
        {
            // Unlike IsValidIndex, this accepts index 0 and returns NoMap for it. Only negative
            // values and values past the end give null.
            if (index < 0 || index >= SCAN_CODE_TABLE.Length)
            {
                return null;
            }
            return SCAN_CODE_TABLE[index];
        }

        /// <summary>
        /// A code that stands for a real key, button or axis: in the table, not NoMap and not
        /// NoInheritance.
        /// </summary>
        public static bool IsValid(KeyScanCodeV2 keyScanCode)
        {
            // Three checks in order: null, the NoInheritance entry by reference, and then a table
            // position from 1 upward. An object outside the table gets index -1 from GetIndex and
            // fails the last check.
            return keyScanCode != null && !ReferenceEquals(keyScanCode, NoInheritance) && IsValidIndex(GetIndex(keyScanCode));
        }

        /// <summary>
        /// A valid keyboard or mouse-button code, which fits the one-byte peripheral index.
        /// </summary>
        public static bool IsPeripheralValid(KeyScanCodeV2 keyScanCode)
        {
            // IsValid runs first, so null and NoMap are rejected before the category property is
            // read. Entries that fail the category test, such as gamepad entries, give false even
            // though they are valid.
            return IsValid(keyScanCode) && keyScanCode.IsCategoryAllKeyboardTypesOrMouseDigital;
        }

        /// <summary>
        /// The first keyboard entry for the key; NoMap when no entry has it.
        /// </summary>
        public static KeyScanCodeV2 FindKeyScanCodeByKey(Key key)
        {
            // The Key.None case returns early. A table scan would give the same result, since
            // index 0 also has Key.None and would match first.
            if (key == Key.None)
            {
                return NoMap;
            }
            // The scan runs from index 0, so if two entries ever shared a key the lower code would
            // win. Empty, mouse and gamepad entries carry Key.None and never match here.
            return Array.Find(SCAN_CODE_TABLE, item => item.Key == key) ?? NoMap;
        }

        /// <summary>
        /// The virtual gamepad entry for the button; NoMap when the virtual gamepad has no such
        /// button.
        /// </summary>
        public static KeyScanCodeV2 FindKeyScanCodeByGamepadButton(GamepadButton gamepadButton)
        {
            // The category test keeps non-gamepad entries out, since they all carry
            // BTN_NOT_SELECTED. Example: BTN_LEFT_TRIGGER gives the LT entry, while
            // BTN_NOT_SELECTED finds no gamepad entry and falls back to NoMap.
            return Array.Find(SCAN_CODE_TABLE, item => item.Category == KeyScanCodeCategory.Gamepad && item.GamepadButton == gamepadButton) ?? NoMap;
        }

        /// <summary>
        /// The gamepad button of a gamepad entry; BTN_NOT_SELECTED for any other entry.
        /// </summary>
        public static GamepadButton FindGamepadButtonByKeyScanCode(KeyScanCodeV2 keyScanCode)
        {
            // Example: the keyboard entry "A" and the gamepad entry "A" share a description, but
            // only the gamepad one passes IsGamepad and returns BUTTON_1.
            if (keyScanCode == null || !keyScanCode.IsGamepad)
            {
                return GamepadButton.BTN_NOT_SELECTED;
            }
            return keyScanCode.GamepadButton;
        }

        /// <summary>
        /// Takes a raw code rather than an entry. IsValidIndex guards the array access, so code 0,
        /// negative codes and codes past the end give false instead of throwing.
        /// </summary>
        public static bool IsMappedKeyByteKeyboard(int mappedKeyByte)
        {
            // Example: 0x1E gives the standard entry for A, so the result is true; an Empty filler
            // at 0x54 gives false.
            return IsValidIndex(mappedKeyByte) && SCAN_CODE_TABLE[mappedKeyByte].IsKeyboard;
        }

        public static bool IsMappedKeyByteMouseAnalog(int mappedKeyByte)
        {
            // A plain range test on the code, with no table access, so it needs no bounds check.
            // Example: 0xF4 passes, while 0xF8 (the first mouse button) does not.
            return mappedKeyByte >= MOUSE_ANALOG_FIRST && mappedKeyByte <= MOUSE_ANALOG_LAST;
        }

        private static bool IsMappedKeyByteMouseDirection(int mappedKeyByte)
        {
            // Covers only the four codes 0xF0 to 0xF3, the X and Y movement entries. The wheel
            // codes above them, up to MOUSE_ANALOG_LAST, fall outside.
            return mappedKeyByte >= MOUSE_ANALOG_FIRST && mappedKeyByte <= MOUSE_ANALOG_FIRST + 3;
        }

        /// <summary>
        /// The vertical mouse codes: mouse up and down, wheel up and down.
        /// </summary>
        public static bool IsMappedKeyByteMouseAnalogY(int mappedKeyByte)
        {
            // Each call runs four linear GetIndex searches. For the current table the matching
            // codes are 0xF2, 0xF3, 0xF6 and 0xF7; for example, 0xF4 (wheel left) gives false.
            return mappedKeyByte == GetIndex(MouseYUp) || mappedKeyByte == GetIndex(MouseYDown) ||
                   mappedKeyByte == GetIndex(MouseWheelUp) || mappedKeyByte == GetIndex(MouseWheelDown);
        }

        /// <summary>
        /// Shared by the virtual gamepad checks below. It turns a raw code into a gamepad button,
        /// or into BTN_NOT_SELECTED when the code cannot be one.
        /// </summary>
        private static GamepadButton GetMappedGamepadButton(int mappedKeyByte)
        {
            // Index 0 and out-of-range codes stop here, before the table is indexed.
            if (!IsValidIndex(mappedKeyByte))
            {
                return GamepadButton.BTN_NOT_SELECTED;
            }
            // A valid code that is not a gamepad entry, such as keyboard code 0x1E, also comes
            // back as BTN_NOT_SELECTED through FindGamepadButtonByKeyScanCode.
            return FindGamepadButtonByKeyScanCode(SCAN_CODE_TABLE[mappedKeyByte]);
        }

        /// <summary>
        /// True when the code's button is a left stick direction, as judged by the
        /// IsLeftStickDirection extension method. Non-gamepad codes reach it as BTN_NOT_SELECTED.
        /// </summary>
        public static bool IsMappedVirtualGamepadLeftStickDirection(int mappedKeyByte)
        {
            return GetMappedGamepadButton(mappedKeyByte).IsLeftStickDirection();
        }

        /// <summary>
        /// The same as the left stick test, but using the IsRightStickDirection extension method.
        /// </summary>
        public static bool IsMappedVirtualGamepadRightStickDirection(int mappedKeyByte)
        {
            return GetMappedGamepadButton(mappedKeyByte).IsRightStickDirection();
        }

        /// <summary>
        /// Either stick, judged by IsAnyStickDirection on the looked-up button.
        /// </summary>
        public static bool IsMappedVirtualGamepadStickDirection(int mappedKeyByte)
        {
            return GetMappedGamepadButton(mappedKeyByte).IsAnyStickDirection();
        }

        /// <summary>
        /// A virtual stick direction or a virtual trigger: the targets an analog source drives
        /// in proportion.
        /// </summary>
        public static bool IsMappedVirtualGamepadDirection(int mappedKeyByte)
        {
            // The button is looked up once and reused for all three comparisons.
            GamepadButton gamepadButton = GetMappedGamepadButton(mappedKeyByte);
            // Triggers are added to the stick directions by exact equality. For example, code
            // 0x10F resolves to BTN_LEFT_TRIGGER and passes through the equality test, whatever
            // the stick check returns.
            return gamepadButton.IsAnyStickDirection() || gamepadButton == GamepadButton.BTN_LEFT_TRIGGER || gamepadButton == GamepadButton.BTN_RIGHT_TRIGGER;
        }
    }
}
