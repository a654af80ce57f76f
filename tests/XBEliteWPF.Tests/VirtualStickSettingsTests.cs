/*
 * Checks how VirtualStickSettings ties Y deflection to X: radial mode copies X onto Y, and with it
 * off Y is set on its own.
 */
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using Xunit;

namespace XBEliteWPF.Tests
{
    public class VirtualStickSettingsTests
    {
        [Fact]
        public void MaxDeflectionYIsItsOwnValueOnceRadialModeIsOff()
        {
            var settings = new VirtualStickSettings(Stick.Left, null) { IsRadial = false };

            settings.MaxDeflectionY = 20000;

            // X keeps its default of 32768 while only Y changes, which still counts as non-default
            // settings.
            Assert.Equal(32768u, settings.MaxDeflection);
            Assert.Equal(20000u, settings.MaxDeflectionY);
            Assert.True(settings.IsVirtualStickSettingsNonDefault());
        }

        [Fact]
        public void RadialModeCopiesXOntoY()
        {
            var settings = new VirtualStickSettings(Stick.Right, ShiftModificatorNum.Shift1);

            settings.MaxDeflection = 30000;

            Assert.Equal(30000u, settings.MaxDeflectionY);
            Assert.True(settings.IsChanged);
        }
    }
}
