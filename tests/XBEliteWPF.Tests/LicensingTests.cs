using System.Linq;
using System.Threading.Tasks;
using BelsaZo;
using XBEliteWPF.License.Licensing.ComStructures;
using XBEliteWPF.License.Licensing.Enums;
using XBEliteWPF.Services;
using XBEliteWPF.Services.Interfaces;
using Xunit;

namespace XBEliteWPF.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection share one ServiceStandInFixture instance and do not run
    /// in parallel with each other.
    /// </summary>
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
            var announced = new TaskCompletionSource<LicenseCheckResult>();
            // TrySetResult keeps the first announced result and ignores any later one instead of
            // throwing.
            licensing.OnLicenseChangedCompleted += result => announced.TrySetResult(result);

            await communicator.ReinitService(false);
            await licensing.WaitForLicenseChecked();

            Assert.Equal(LicenseCheckingResultEnum.lcrFailed, (await announced.Task).Result);
            Assert.False(licensing.IsValidLicense);
            Assert.False(licensing.IsMacroFeatureUnlocked);
            Assert.False(await licensing.TryActivateFeatureOnApplyConfig(true, false, false));
            _standIn.WaitForLine(l => l == "LICENSE_CONTROL refused (sub-code 0x01)");
            // A refused licence must not break the connection: GET_VERSION still gets a valid
            // response.
            Assert.True((await communicator.GetVersion()).IsResponseValid);
        }

        [Fact]
        public async Task AnOversizedLicenceRequestIsNotSent()
        {
            var communicator = _standIn.LicensingCommunicator;
            // Only lines logged after this count are checked, since the fixture's log is shared
            // with other tests.
            int before = _standIn.Lines.Length;

            var response = await communicator.LicenseControl(new byte[1], 65529, 0);

            Assert.False(response.IsResponseValid);
            Assert.True((await communicator.GetVersion()).IsResponseValid);
            _standIn.WaitForLine(l => l == "GET_VERSION" && _standIn.Lines.Skip(before).Contains(l));
            Assert.DoesNotContain(_standIn.Lines.Skip(before), l => l.StartsWith("LICENSE_CONTROL"));
        }

        /// <summary>
        /// A service that never answers, as the licensing client gives it when its pipe is not
        /// connected.
        /// </summary>
        private class SilentCommunicator : ILicensingCommunicator
        {
            /// <summary>
            /// The empty accessors drop every handler, so this double never raises the event.
            /// </summary>
            public event LicensingCommunicator.LicensingCommunicatorInitedDelegate LicensingCommunicatorInited { add { } remove { } }
            /// <summary>
            /// GetVersion returns a null task, not a completed one. LicenseControl returns a
            /// response wrapper marked not valid.
            /// </summary>
            public Task<ServiceResponseWrapper<REWASD_GET_VERSION_RESPONSE>> GetVersion() => null;
            public Task ReinitService(bool checkServices = true) => Task.CompletedTask;
            public Task<ServiceLicensingResponseWrapper<REWASD_LICENSE_CONTROL_RESPONSE>> LicenseControl(byte[] buffer, uint inputBufferSize, uint outputBufferSize)
                => Task.FromResult(new ServiceLicensingResponseWrapper<REWASD_LICENSE_CONTROL_RESPONSE>(default(REWASD_LICENSE_CONTROL_RESPONSE), false));
        }

        [Fact]
        public async Task AnUnansweredCheckIsAConnectionError()
        {
            var licensing = new LicensingService(new SilentCommunicator());
            LicenseCheckResult announced = default(LicenseCheckResult);
            // The handler writes a local that is read right after the await, so the event has to
            // fire before CheckLicenseAsync completes.
            licensing.OnLicenseChangedCompleted += result => announced = result;

            await licensing.CheckLicenseAsync();

            Assert.Equal(LicenseCheckingResultEnum.lcrConnectionError, announced.Result);
            Assert.False(licensing.IsValidLicense);
        }
    }
}
