using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using XBEliteWPF.Infrastructure.KeyBindings.XB;

namespace XBEliteWPF.Infrastructure.KeyBindings.ControllerBindings
{
    /// <summary>
    /// The binding of a keyboard key or mouse button in a collection's peripheral bindings.
    /// </summary>
    [Serializable]
    public class ControllerBinding
    {
        public XBBinding XBBinding { get; set; }

        public ControllerBindingsCollection HostCollection { get; }

        public ControllerBinding(XBBinding xbBinding, ControllerBindingsCollection hostCollection)
        {
            XBBinding = xbBinding;
            HostCollection = hostCollection;
        }
    }

    [Serializable]
    public class ControllerBindingsCollection : ObservableCollection<ControllerBinding>
    {
        /// <summary>
        /// While true, changes raise no CollectionChanged.
        /// </summary>
        public bool SuppressNotification { get; set; }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!SuppressNotification)
            {
                base.OnCollectionChanged(e);
            }
        }
    }
}
