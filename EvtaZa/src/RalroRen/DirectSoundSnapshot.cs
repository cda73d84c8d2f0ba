/*
 * Holds audio devices keyed by id, along with a default render device and a default capture
 * device. The setters are internal, so code outside the assembly can only read them. GetDevice
 * looks up a single device by its id.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using EvtaZa.RalroRen.Interfaces;
using EvtaZa.Common;

namespace EvtaZa.RalroRen
{
	public class DirectSoundSnapshot
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DirectSoundSnapshot()
		{
			
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AudioDeviceInfo GetDevice(string id)
		{
			AudioDeviceInfo device;
			// Devices must be assigned before this call. A missing id yields null rather than an
			// exception, while a null id makes the dictionary throw.
			if (Devices.TryGetValue(id, out device))
			{
				return device;
			}
			return null;
		}

		public Dictionary<string, AudioDeviceInfo> Devices { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] internal set; }
		public AudioDeviceInfo DefaultRenderDevice { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] internal set; }
		public AudioDeviceInfo DefaultCaptureDevice { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] internal set; }
	}
}
