/*
 * Two additional modes with explicit values 0 and 1, both described as "Unknown".
 */
using System.ComponentModel;

namespace XBEliteWPF.Enums
{
    public enum ControllerBindingFrameAdditionalModes
    {
        [Description("Unknown")]
        ControllerWizard = 0,

        [Description("Unknown")]
        MouseDirections = 1
    }
}
