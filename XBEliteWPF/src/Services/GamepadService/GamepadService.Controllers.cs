using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.Controller;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Services
{
    public partial class GamepadService
    {
        /// <summary>
        /// The controllers are read from the service now and again whenever the program's
        /// GamepadChanged event is published. Each read waits until the service client is
        /// connected, that is behind the licence check.
        /// </summary>
        private void StartReadingControllers()
        {
            App.EventAggregator.GetEvent<GamepadChanged>().Subscribe(e => ReadControllers());
            ReadControllers();
        }

        /// <summary>
        /// One ControllerVM for each controller the service lists, each reported to the usage
        /// statistics (once per controller: the report marks it in the registry); the first one
        /// becomes current, none when the list is empty.
        /// </summary>
        private async Task ReadControllers()
        {
            List<ControllerVM> controllers = (await App.XBServiceCommunicator.GetControllersList())
                .Select(x => new ControllerVM(x.Id, ControllerTypeEnum.Unknown.ConvertPhysicalTypeToEnum(x.Type), x.VendorId, x.ProductId)).ToList();
            controllers.ForEach(SenderGoogleAnalytics.SendControllerInfoEvent);
            CurrentGamepad = controllers.FirstOrDefault();
        }
    }
}
