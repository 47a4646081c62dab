using System;
using Ixtevik.BMx.Type;

namespace Ixtevik.BMx.Cppcli
{
    /// <summary>
    /// Provides data for the device-list event.
    /// </summary>
    public class DevFinderEventArgs : EventArgs
    {
        /// <summary>
        /// Addition or deletion of uPnP device.
        /// </summary>
        internal UPnPDeviceEventAction action;

        /// <summary>
        /// The device information object of uPnP device.
        /// </summary>
        internal BMxDevInfo deviceInfo;

        /// <summary>
        /// Addition or deletion of uPnP device.
        /// </summary>
        public UPnPDeviceEventAction Action
        {
            // Says whether the device was added or removed.
            get { return this.action; }
        }

        /// <summary>
        /// The device information object of uPnP device.
        /// </summary>
        public BMxDevInfo DeviceInfo
        {
            // Set internally before the event is raised.
            get { return this.deviceInfo; }
        }
    }
}
