/*
 * Stand-in for the Media Foundation resampler: reads the source through unchanged when the
 * formats match, and otherwise converts channels, rate and sample type with NAudio's managed
 * sample providers.
 */
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace EvtaZa.RalroRen.MediaFoundation
{
	public class MFResampler : IWaveProvider
	{
		private readonly IWaveProvider _output;

		public MFResampler(IWaveProvider source, WaveFormat outputFormat, int outputBlockBytes)
		{
			WaveFormat = outputFormat;
			_output = source.WaveFormat.Equals(outputFormat) ? source : Convert(source, outputFormat);
		}

		public WaveFormat WaveFormat { get; private set; }

		public int Read(byte[] buffer, int offset, int count)
		{
			return _output.Read(buffer, offset, count);
		}

		private static IWaveProvider Convert(IWaveProvider source, WaveFormat format)
		{
			ISampleProvider samples = source.ToSampleProvider();
			if (samples.WaveFormat.Channels == 1 && format.Channels == 2)
				samples = new MonoToStereoSampleProvider(samples);
			else if (samples.WaveFormat.Channels == 2 && format.Channels == 1)
				samples = new StereoToMonoSampleProvider(samples);
			if (samples.WaveFormat.SampleRate != format.SampleRate)
				samples = new WdlResamplingSampleProvider(samples, format.SampleRate);
			return format.Encoding == WaveFormatEncoding.IeeeFloat
				? (IWaveProvider) new SampleToWaveProvider(samples)
				: new SampleToWaveProvider16(samples);
		}
	}
}
