/*
 * Exposes an audio device's ID and whether it is active or faulted.
 */
namespace EvtaZa.CoreAudio.Interfaces
{
    public interface IAudioDeviceConsumer
    {
        string DeviceID { get; }
        bool DeviceIsActive { get; }
        bool DeviceHasFaulted { get; }
    }
}
