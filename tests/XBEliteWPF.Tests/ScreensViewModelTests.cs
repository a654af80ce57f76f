using System;
using System.IO;
using Unity;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.Controller;
using XBEliteWPF.Services;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils;
using XBEliteWPF.ViewModels;
using Xunit;

namespace XBEliteWPF.Tests
{
    [Collection("ServiceStandIn")]
    public class ScreensViewModelTests : IDisposable
    {
        private readonly IXBServiceCommunicator _communicator = App.XBServiceCommunicator;
        private readonly string _savedDataFolder = App.PROGRAMM_DATA_DIRECTORY_PATH;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ScreensViewModelTests-" + Guid.NewGuid().ToString("N"));

        public ScreensViewModelTests(ServiceStandInFixture standIn)
        {
            App.PROGRAMM_DATA_DIRECTORY_PATH = _folder;
            App.XBServiceCommunicator = standIn.Communicator;
        }

        public void Dispose()
        {
            App.PROGRAMM_DATA_DIRECTORY_PATH = _savedDataFolder;
            App.XBServiceCommunicator = _communicator;
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void SubmitInitializesAndSavesOnlyAnElite2()
        {
            IUnityContainer container = new UnityContainer();
            container.RegisterSingleton<IGamepadService, GamepadService>();
            InitializeElite2VM vm = container.Resolve<InitializeElite2VM>();

            vm.GamepadService.CurrentGamepad = new ControllerVM(1234567, ControllerTypeEnum.XboxOne, 0x045E, 0x02EA);
            vm.SubmitCommand.Execute();
            Assert.Empty(vm.GamepadService.InitializedDevices);

            vm.GamepadService.CurrentGamepad = new ControllerVM(7654321, ControllerTypeEnum.XboxElite2, 0x045E, 0x0B00);
            vm.SubmitCommand.Execute();
            Assert.Equal("7654321", Assert.Single(new GamepadService().InitializedDevices).ID);
        }
    }
}
