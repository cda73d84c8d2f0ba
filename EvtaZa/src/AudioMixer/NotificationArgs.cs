/*
 * Carries a device identifier string and a device GUID as event data; the setters are internal, so
 * code outside the assembly can only read both values.
 */
using System;
using System.Runtime.CompilerServices;
using EvtaZa.AudioMixer.Structures;

namespace EvtaZa.CoreAudio
{
    public class NotificationArgs : EventArgs
    {
        private Guid mDeviceGuid;
        private String mDeviceId;

        public Guid DeviceGuid
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return mDeviceGuid;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            internal set
            {
                mDeviceGuid = value;
            }
        }

        public String DeviceID
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return mDeviceId;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            internal set
            {
                mDeviceId = value;
            }
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NotificationArgs()
        {
            // The parameterless form sets both values to empty rather than null, so readers can
            // compare against String.Empty and Guid.Empty.
            DeviceID = String.Empty;
            DeviceGuid = Guid.Empty;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NotificationArgs(String id)
        {
            // The id is stored as given, null included; the GUID stays empty until set internally.
            DeviceID = id;
            DeviceGuid = Guid.Empty;
        }
    }
}
