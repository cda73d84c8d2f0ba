/*
 * Defines event-argument types for session volume, mute, display-name and icon-path changes, each
 * carrying the caller's event-context GUID. It also defines a manager wrapper and a new-session
 * notification sink. CoreSessionManager asks its COM session manager for a session-control or
 * simple-volume interface and wraps each result in a fresh object that the caller then owns.
 * CoreSessionNotification receives the COM new-session callback and forwards it, with the raw
 * session interface, to an internal event.
 */
using System;
using EvtaZa.CoreAudio.Interfaces;
using System.Runtime.InteropServices;
using EvtaZa.CoreAudio.Devices;

namespace EvtaZa.CoreAudio.Sessions
{
    public class OnChannelVolumeChangedArgs : EventArgs
    {
        public Guid EventContext { get; private set; }
        public uint ChannelCount { get; private set; }
        public IntPtr NewVolumes { get; private set; }
        public uint ChannelIndex { get; private set; }

        /// <summary>
        /// The volume pointer is stored exactly as received, and this class makes no copy of the
        /// data it points to.
        /// </summary>
        public OnChannelVolumeChangedArgs(uint channelCount, IntPtr newVolumes, uint channelIndex, Guid eventContext)
        {
            EventContext = eventContext;
            ChannelCount = channelCount;
            NewVolumes = newVolumes;
            ChannelIndex = channelIndex;
        }
    }

    public class OnSimpleVolumeChangedArgs : EventArgs
    {
        public Guid EventContext { get; private set; }
        public float Volume { get; private set; }
        public bool IsMuted { get; private set; }

        public OnSimpleVolumeChangedArgs(float volume, bool isMuted, Guid eventContext)
        {
            EventContext = eventContext;
            Volume = volume;
            IsMuted = isMuted;
        }
    }

    public class OnIconPathChangedArgs : EventArgs
    {
        public Guid EventContext { get; private set; }
        public string IconPath { get; private set; }

        public OnIconPathChangedArgs(string iconPath, Guid eventContext)
        {
            EventContext = eventContext;
            IconPath = iconPath;
        }
    }

    public class OnDisplayNameChangedArgs : EventArgs
    {
        public Guid EventContext { get; private set; }
        public string DisplayName { get; private set; }

        public OnDisplayNameChangedArgs(string displayName, Guid eventContext)
        {
            EventContext = eventContext;
            DisplayName = displayName;
        }
    }
    public class CoreSessionManager
        : IDisposable
    {
        private EvtaZa.CoreAudio.Interfaces.IAudioSessionManager _sessionmanager;

        internal CoreSessionManager(IAudioSessionManager mgr)
        {
            this._sessionmanager = mgr;
        }

        /// <summary>
        /// A failing HRESULT throws straight from Marshal.ThrowExceptionForHR, not as
        /// HResultException as in the render wrapper. Both arguments are passed through to the COM
        /// call unchanged.
        /// </summary>
        public CoreSessionControl GetAudioSessionControl(Guid sessionId = default(Guid), uint streamFlags = 0)
        {
            IAudioSessionControl sessioncontrol;
            Marshal.ThrowExceptionForHR(this._sessionmanager.GetAudioSessionControl(sessionId, streamFlags, out sessioncontrol));
            return new CoreSessionControl(sessioncontrol);
        }

        /// <summary>
        /// Each call returns a new wrapper around a new interface, so every result needs its own
        /// Dispose.
        /// </summary>
        public CoreSimpleVolume GetSimpleAudioVolume(Guid sessionId = default(Guid), uint streamFlags = 0)
        {
            ISimpleAudioVolume simplevolume;
            Marshal.ThrowExceptionForHR(this._sessionmanager.GetSimpleAudioVolume(sessionId, streamFlags, out simplevolume));
            return new CoreSimpleVolume(simplevolume);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Same pattern as the render wrapper: it releases only on an explicit Dispose, and setting
        /// the field to null makes repeated calls harmless.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _sessionmanager != null)
            {
                ComObject.Release(_sessionmanager);
                _sessionmanager = null;
            }
        }

        ~CoreSessionManager()
        {
            Dispose(false);
        }
    }

    public class CoreSessionNotification : IAudioSessionNotification
    {
        /// <summary>
        /// The event is internal, so only code in this assembly can subscribe.
        /// </summary>
        internal event EventHandler<NewSessionArgs> OnSessionCreate;
        public void OnSessionCreated(IAudioSessionControl newSession)
        {
            // Copying the delegate to a local avoids a null call if another thread unsubscribes
            // between the check and the invoke. With no subscriber, the notification is dropped
            // and newSession is not released here.
            EventHandler<NewSessionArgs> handler = OnSessionCreate;
            if (handler != null)
                handler(this, new NewSessionArgs(newSession));
        }
    }
    /// <summary>
    /// Session is the raw COM interface rather than a CoreSessionControl wrapper, so handlers
    /// receive it unwrapped.
    /// </summary>
    public class NewSessionArgs : EventArgs
    {
        public IAudioSessionControl Session { get; private set; }

        public NewSessionArgs(IAudioSessionControl session)
        {
            this.Session = session;
        }
    }
}
