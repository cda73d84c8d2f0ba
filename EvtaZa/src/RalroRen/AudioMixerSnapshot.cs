using System.Collections.Generic;
using EvtaZa.Common;

namespace EvtaZa.RalroRen
{
    /// <summary>
    /// The mixer client's devices and defaults at one poll.
    /// </summary>
    public class AudioMixerSnapshot
    {
        public List<AudioDeviceInfo> Devices { get; internal set; }
        public AudioDeviceInfo DefaultRenderDevice { get; internal set; }
        public AudioDeviceInfo DefaultCaptureDevice { get; internal set; }
    }

    /// <summary>
    /// Base of the render clients.
    /// </summary>
    public abstract class CRenderClientCr
    {
    }
}
