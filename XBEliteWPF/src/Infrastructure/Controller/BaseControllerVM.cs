using JalraLia.NET.Common.ViewModel.BindableBase;
using XBEliteWPF.Enums;

namespace XBEliteWPF.Infrastructure.Controller
{
    /// <summary>
    /// A device as the program shows it: one controller, or several joined into one composite
    /// device. Ids holds the service id of each controller it consists of.
    /// </summary>
    public abstract class BaseControllerVM : ZBindableBase
    {
        /// <summary>
        /// The service id the device is known by in the program's saved settings.
        /// </summary>
        public abstract ulong ControllerId { get; }

        public ulong[] Ids { get; protected set; }

        public ControllerFamily ControllerFamily { get; protected set; }

        public int ConsistsOfControllersNumber
        {
            get { return Ids.Length; }
        }
    }
}
