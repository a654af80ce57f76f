/*
 * Holds compile-time string constants named for analytics labels. Because they are const, each
 * value is copied into every assembly that references it when that assembly is compiled, so
 * changing a value requires rebuilding those callers. Several values differ from their constant
 * names, and some pairs differ only in case.
 */
namespace XBEliteWPF.Utils
{
	public static class AnalyticsStrings
	{
		public const string ANALYTICS_ID_GOOGLE_ANALYTICS_ACCOUNT = "UA-00000000-0";

		/// <summary>
		/// These three values keep the same spelling as their constant names, apart from casing.
		/// </summary>
		public const string GUI = "GUI";
		public const string AUTODETECT = "Autodetect";
		public const string LICENSE = "License";

		/// <summary>
		/// These four values are lowercase, unlike most others, so any case-sensitive comparison
		/// must match them exactly.
		/// </summary>
		public const string INSTALL = "install";
		public const string REINSTALL = "reinstall";
		public const string UPDATE = "update";
		public const string UNINSTALL = "uninstall";

		public const string COMPOSITE = "Composite";
		public const string BLACKLIST = "Blacklist";

		/// <summary>
		/// The value is "Apply", not "ApplyConfig", so code matching on the emitted string must use
		/// the value.
		/// </summary>
		public const string APPLY_CONFIG = "Apply";

		/// <summary>
		/// COMBOEDITOR_ERROR and COMBO_EDITOR_ERROR both hold "ComboEditorError", so the emitted
		/// string does not show which constant was used.
		/// </summary>
		public const string COMBOEDITOR_ERROR = "ComboEditorError";
		public const string MANUAL_CONFIGURATION = "ManualConfiguration";

		public const string EULA = "EULA";

		public const string STARTED = "Started";
		public const string FAILED = "Failed";
		public const string CRASHED = "Crashed";
		public const string FINISHED = "Finished";
		public const string CANCELED = "Canceled";
		public const string ACTIVATE = "Activate";
		public const string BUY = "Buy";
		public const string OFFER = "offer";
		/// <summary>
		/// LICENSE_SMALL holds "license", which differs from LICENSE ("License") only in case.
		/// </summary>
		public const string LICENSE_SMALL = "license";
		public const string TRIAL = "Trial";
		public const string FULL_PACK = "fullpack";
		public const string SYSTEM_TYPE = "systemType";
		public const string VIRTUAL_CONTROLLER = "VirtualController";
		public const string YES = "Yes";
		public const string NO = "No";
		public const string PROFILE_REMOVED = "ProfileRemoved";
		public const string COMBO_EDITOR_ERROR = "ComboEditorError";
		public const string KEY = "Key";
		public const string RUMBLE = "Rumble";
		public const string PAUSE = "Pause";
		public const string BREAK = "Break";
		public const string GAMEPAD_NUMBER = "GamepadNumber";
		public const string APPLIED_NUMBER = "AppliedNumber";
        /// <summary>
        /// The value drops the "Err" suffix form: SLOT_SIZE_ERR yields "SlotSizeError".
        /// </summary>
        public const string SLOT_SIZE_ERR = "SlotSizeError";
        public const string TOTAL_SIZE_ERR = "TotalSizeError";
        public const string PROFILE_CREATED = "ProfileCreated";
		public const string PROFILE_NUMBER = "ProfileNumber";
		public const string SHORTCUT = "Shortcut";
		public const string SHORTCUT_AMOUNT = "ShortcutAmount";
		/// <summary>
		/// The value begins with a digit: "4Slots".
		/// </summary>
		public const string FOUR_SLOTS = "4Slots";
		public const string MACROS_AMOUNT = "MacrosAmount";
		public const string SHARE_ERROR = "ShareError";
		public const string MACROS = "Macros";

		public const string ONE_TIME = "OneTime";
		public const string HOLD_UNTIL_RELEASE = "HoldUntilRelease";
		public const string TURBO = "Turbo";
		public const string TOGGLE = "Toggle";
		public const string REPEAT = "Repeat";
		public const string TOTAL_MACRO_AMOUNT = "TotalMacroAmount";
		public const string CONTROLLER = "Controller";
		public const string KEYBOARD = "Keyboard";
		public const string MOUSE = "Mouse";
		public const string ONLY = "only";
		public const string ERROR = "Error";
        public const string BLACKLISTED = "Blacklisted";
        public const string UNBLACKLISTED = "UnBlacklisted";
        public const string UNSUPPORTED = "Unsupported";

        /// <summary>
        /// These values are shorter than the names: KEYBOARD_MOUSE yields "KM" and VIRTUAL_XBOX
        /// yields "Xbox360".
        /// </summary>
        public const string KEYBOARD_MOUSE = "KM";
        public const string VIRTUAL_XBOX = "Xbox360";
        public const string MIXED = "Mixed";

        /// <summary>
        /// Architecture labels are lowercase: "x64" and "x86".
        /// </summary>
        public const string X64 = "x64";
        public const string X86 = "x86";
    }
}
