using System.Linq;
using System.Threading.Tasks;
using XBEliteWPF.Services;
using Xunit;

namespace XBEliteWPF.Tests
{
    [Collection("ServiceStandIn")]
    public class LicensingTests
    {
        private readonly ServiceStandInFixture _standIn;

        public LicensingTests(ServiceStandInFixture standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public async Task TheStandInsRefusalLeavesNoValidLicence()
        {
            var communicator = _standIn.LicensingCommunicator;
            var licensing = new LicensingService(communicator);

            await communicator.ReinitService(false);
            await licensing.WaitForLicenseChecked();

            Assert.False(licensing.IsValidLicense);
            Assert.False(licensing.IsMacroFeatureUnlocked);
            Assert.False(await licensing.TryActivateFeatureOnApplyConfig(true, false, false));
            _standIn.WaitForLine(l => l == "LICENSE_CONTROL refused (sub-code 0x01)");
            Assert.True((await communicator.GetVersion()).IsResponseValid);
        }

        [Fact]
        public async Task AnOversizedLicenceRequestIsNotSent()
        {
            var communicator = _standIn.LicensingCommunicator;
            int before = _standIn.Lines.Length;

            var response = await communicator.LicenseControl(new byte[1], 65529, 0);

            Assert.False(response.IsResponseValid);
            Assert.True((await communicator.GetVersion()).IsResponseValid);
            _standIn.WaitForLine(l => l == "GET_VERSION" && _standIn.Lines.Skip(before).Contains(l));
            Assert.DoesNotContain(_standIn.Lines.Skip(before), l => l.StartsWith("LICENSE_CONTROL"));
        }
    }
}
