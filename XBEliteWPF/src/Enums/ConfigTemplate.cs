/*
 * Template choices: None, which is 0 and the default, then Desktop and VirtualGamepad.
 */
namespace XBEliteWPF.Enums
{
    public enum ConfigTemplate
    {
        None,
        Desktop,
        VirtualGamepad,
    }
}
