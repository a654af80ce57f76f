namespace XBEliteWPF.Enums
{
    /// <summary>
    /// Where the mouse buttons start in the key scan code table: mouse button 1 is at index 248.
    /// </summary>
    public enum KeyboardGamepadSeparators
    {
        KEYBOARD_MOUSE_SEPARATOR = 248,
    }
}
