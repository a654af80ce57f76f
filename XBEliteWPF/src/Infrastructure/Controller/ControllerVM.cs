using XBEliteWPF.Enums;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Infrastructure.Controller
{
    /// <summary>
    /// One controller that the service reports. Its ID is the text of its service id, so a
    /// composite device whose ID holds that text contains it.
    /// </summary>
    public class ControllerVM : BaseControllerVM
    {
        public override ulong ControllerId { get; }

        public ControllerTypeEnum ControllerType { get; }

        public ushort VendorId { get; }

        public ushort ProductId { get; }

        public string ID
        {
            get { return ControllerId.ToString(); }
        }

        public bool IsXboxElite2
        {
            get { return ControllerType.IsXboxElite2(); }
        }

        /// <summary>
        /// The type and the USB vendor and product ids, e.g. "Xbox Elite 2 VID_045E PID_0B00".
        /// </summary>
        public string ControllerInfoString
        {
            get { return ControllerType.GetDescription() + " VID_" + VendorId.ToString("X4") + " PID_" + ProductId.ToString("X4"); }
        }

        public ControllerVM(ulong controllerId, ControllerTypeEnum controllerType, ushort vendorId, ushort productId)
        {
            ControllerId = controllerId;
            ControllerType = controllerType;
            VendorId = vendorId;
            ProductId = productId;
            Ids = new ulong[] { controllerId };
            ControllerFamily = controllerType.GetControllerFamily();
        }
    }
}
