// Stand-in for the host SDK: a plain in-memory host that lets the library run without the
// programming environment. It is not the host; see README.md.
using System;
using System.Collections.Generic;

namespace _3S.CoDeSys.Core.Online
{
    #region Contracts

    public interface IOnlineManager
    {
        event AfterDeviceLoginEventHandler AfterDeviceLogin;
        event AfterDeviceLogoutEventHandler AfterDeviceLogout;

        /// <summary>
        /// The one online device of the given device object.
        /// </summary>
        IOnlineDevice GetOnlineDevice(Guid objectGuid);
    }

    public interface IOnlineDevice
    {
        bool IsConnected { get; }
    }

    public delegate void AfterDeviceLoginEventHandler(object sender, OnlineEventArgs e);

    public delegate void AfterDeviceLogoutEventHandler(object sender, OnlineEventArgs e);

    public class OnlineEventArgs : EventArgs
    {
        public OnlineEventArgs(Guid objectGuid)
        {
            ObjectGuid = objectGuid;
        }

        /// <summary>
        /// The guid of the device object that logged in or out.
        /// </summary>
        public Guid ObjectGuid { get; }
    }

    #endregion Contracts

    #region Stand-in classes

    internal class OnlineDevice : IOnlineDevice
    {
        public bool IsConnected { get; set; }
    }

    internal class OnlineManager : IOnlineManager
    {
        private readonly Dictionary<Guid, OnlineDevice> devices = new Dictionary<Guid, OnlineDevice>();

        public event AfterDeviceLoginEventHandler AfterDeviceLogin;
        public event AfterDeviceLogoutEventHandler AfterDeviceLogout;

        public IOnlineDevice GetOnlineDevice(Guid objectGuid)
        {
            if (!devices.TryGetValue(objectGuid, out var device))
            {
                device = new OnlineDevice();
                devices.Add(objectGuid, device);
            }

            return device;
        }

        internal void SetConnected(Guid objectGuid, bool connected)
        {
            ((OnlineDevice)GetOnlineDevice(objectGuid)).IsConnected = connected;
            if (connected)
            {
                AfterDeviceLogin?.Invoke(this, new OnlineEventArgs(objectGuid));
            }
            else
            {
                AfterDeviceLogout?.Invoke(this, new OnlineEventArgs(objectGuid));
            }
        }
    }

    #endregion Stand-in classes
}
