/*
 * Extends DratavoCaptureCoreClient and exposes the identifier held in its device info through
 * DeviceID.
 */
using EvtaZa.Common;
using EvtaZa.CoreAudio.Interfaces;
using EvtaZa.RalroRen;

namespace EvtaZa.CoreAudio.Capture
{
  public class WasapiInEx : DratavoCaptureCoreClient, IAudioDeviceConsumer
  {
    private readonly AudioDeviceInfo _deviceInfo;

    public WasapiInEx(AudioDeviceInfo deviceInfo, int latencyMilliseconds, WaveFormat outputFormat = null)
      : base(deviceInfo.DeviceID, latencyMilliseconds, outputFormat)
    {
      _deviceInfo = deviceInfo;
    }

    public string DeviceID {
      get { return _deviceInfo.DeviceID; }
    }
  }
}
