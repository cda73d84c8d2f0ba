using System;
using EvtaZa.Common;
using EvtaZa.RalroRen.Structures;

namespace EvtaZa.RalroRen.Interfaces
{
    /// <summary>
    /// A device notification; Source is null when the device could not be read.
    /// </summary>
    public class ClientNotificationArgs : EventArgs
    {
        public AudioDeviceInfo Source { get; private set; }

        public ClientNotificationArgs()
        {
        }

        public ClientNotificationArgs(AudioDeviceInfo source)
        {
            Source = source;
        }
    }

    /// <summary>
    /// A device property change: the device and the key of the changed property.
    /// </summary>
    public class ClientNotificationPropertyArgs : ClientNotificationArgs
    {
        public PropertyKey PropertyKey { get; private set; }

        public ClientNotificationPropertyArgs()
        {
        }

        public ClientNotificationPropertyArgs(AudioDeviceInfo source, PropertyKey propertyKey)
            : base(source)
        {
            PropertyKey = propertyKey;
        }
    }
}
