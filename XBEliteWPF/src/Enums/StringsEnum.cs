namespace XBEliteWPF.Enums
{
    /// <summary>
    /// Ids of the program's own localized strings, read through DTLocalization.
    /// </summary>
    public enum StringsEnum
    {
        Unknown,
        NotSelected,
        Gamepad,
        Keyboard,
        Mouse,
        Composite,
        StandardKeyboard,
        MediaKeys,
        ControlKeys,
        FunctionKeys,
        GamingKeys,
        MouseButtons,
        NavigationKeys,
        NumericKeypad,
        SystemKeys,
        TypingKeys
    }
}
