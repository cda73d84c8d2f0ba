/*
 * Feeds rendered frames to a native buffer, takes captured bytes, and accepts the stream format.
 */
using System;
using EvtaZa.Common.Structures;

namespace EvtaZa.CoreAudio.Interfaces
{
	public interface ICoreAudioSource
	{
		void RenderData(uint frameCount, ref IntPtr data, out uint flags);
		bool CaptureData(uint frameCount, byte[] data);
		void SetFormat(WaveFormat format);
	}
}
