using System;

namespace EvtaZa.Common.Interfaces
{
    /// <summary>
    /// A capture source: raises DataAvailable with recorded chunks between StartRecording and
    /// StopRecording, and RecordingStopped once capture has ended.
    /// </summary>
    public interface IWaveIn : IDisposable
    {
        event EventHandler<WaveInEventArgs> DataAvailable;
        event EventHandler<SoundStoppedEventArgs> RecordingStopped;
        event EventHandler<SkewCalculatedEventArgs> SkewCalculated;
        event EventHandler<CaptureStartedEventArgs> CaptureStarted;

        WaveFormat WaveFormat { get; set; }
        IVolumeController DeviceVolume { get; }
        bool DeviceIsActive { get; }
        bool DeviceHasFaulted { get; }

        void StartRecording();
        void StopRecording();
    }
}
