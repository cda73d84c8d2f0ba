/*
 * Stand-in for the DirectSound device enumeration the legacy (pre-Vista) device client uses.
 * DirectSound can't be had here: the stand-in finds no devices.
 */
using System;
using System.Collections.Generic;

namespace EvtaZa.DirectSound
{
	public class DirectSoundDevice
	{
		public Guid Guid { get; set; }
		public string Description { get; set; }
		public string ModuleName { get; set; }
	}

	public class DirectSoundClient
	{
		private readonly List<DirectSoundDevice> _captureDevices = new List<DirectSoundDevice>();
		private readonly List<DirectSoundDevice> _renderDevices = new List<DirectSoundDevice>();

		public void Initialize()
		{
		}

		public IEnumerable<DirectSoundDevice> GetAllCaptureDevices()
		{
			return _captureDevices;
		}

		public IEnumerable<DirectSoundDevice> GetAllRenderDevices()
		{
			return _renderDevices;
		}
	}
}
