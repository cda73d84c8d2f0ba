/*
 * Formats a WaveFormat as a readable label; for example, 2 channels, 16 bits and 44100 Hz give "…
 * 2 Channels @ 16 Bit 44.1kHz".
 */
using EvtaZa.Common.Structures;

namespace EvtaZa
{
    public static class WaveFormatExtensions
    {
        public static string ToLabel(this WaveFormat format)
        {
            var s = format.Channels > 1 ? "s" : string.Empty;
            return string.Format("{0} {1} Channel{2} @ {3} Bit {4}kHz", 
                format.Encoding, format.Channels, s, format.BitsPerSample, format.SampleRate / 1000.0);
        }
    }

}
