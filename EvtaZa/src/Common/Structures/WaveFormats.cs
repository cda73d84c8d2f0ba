/*
 * Wave formats come from NAudio (WaveFormat, WaveFormatExtensible); they are imported by alias,
 * as NAudio.Wave also declares names this library has (IWaveIn, WaveInEventArgs).
 */
global using WaveFormat = NAudio.Wave.WaveFormat;
global using WaveFormatExtensible = NAudio.Wave.WaveFormatExtensible;

namespace EvtaZa.Common.Structures
{
    /// <summary>
    /// NAudio's buffered provider, holding the given number of seconds of audio.
    /// </summary>
    public class BufferedWaveProvider : NAudio.Wave.BufferedWaveProvider
    {
        public BufferedWaveProvider(WaveFormat waveFormat, int seconds)
            : base(waveFormat)
        {
            BufferDuration = System.TimeSpan.FromSeconds(seconds);
        }
    }
}
