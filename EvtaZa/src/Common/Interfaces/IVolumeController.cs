using System;

namespace EvtaZa.Common.Interfaces
{
    /// <summary>
    /// A device or session volume: level (0..1) and mute, released by Dispose.
    /// </summary>
    public interface IVolumeController : IDisposable
    {
        float Volume { get; set; }
        bool IsMuted { get; set; }
    }

    /// <summary>
    /// Marks a device client whose device lists can be read from several threads at once.
    /// </summary>
    public interface IConcurrentDeviceClient
    {
    }
}
