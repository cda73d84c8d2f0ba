using System;
using System.Runtime.CompilerServices;
using EvtaZa.AudioMixer.Structures;

namespace EvtaZa.CoreAudio
{
    public class NotificationArgs : EventArgs
    {
        private Guid mDeviceGUid;
        private String mDeviceId;

        public Guid DeviceGUid
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return mDeviceGUid;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            internal set
            {
                mDeviceGUid = value;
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
            DeviceID = String.Empty;
            DeviceGUid = Guid.Empty;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NotificationArgs(String id)
        {
            DeviceID = id;
            DeviceGUid = Guid.Empty;
        }
    }
}
