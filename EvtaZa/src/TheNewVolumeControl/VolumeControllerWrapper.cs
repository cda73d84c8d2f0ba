/*
 * Forwards volume and mute reads and writes to a held controller; with no controller, reads return
 * 0 or false and writes only log a warning. Dispose releases the controller, then the source, and
 * clears both, so later calls take the no-controller path.
 */
using System;

using Dratavo.Logging;

using EvtaZa.Common.Interfaces;

namespace EvtaZa.TheNewVolumeControl
{
	internal sealed class VolumeControllerWrapper : IVolumeController, IDisposable
	{
		private IDisposable _source;
		private IVolumeController _controller;

		public VolumeControllerWrapper(IDisposable source, IVolumeController controller)
		{
			_source = source;
			_controller = controller;
		}

		public float Volume
		{
			
			get
			{
				// The field is read once, so the null check and the use see the same reference.
				var controller = _controller;
				
				return controller == null ? 0 : controller.Volume;
			}
			

			set
			{
				var controller = _controller;
				
				if (controller != null)
					controller.Volume = value;
				
				else
					Logger.Warn("Attempted to set volume, but no valid VolumeController found.", null);
			}
		}

		public bool IsMuted
		{

			get
			{
				var controller = _controller;

				return controller != null ? controller.IsMuted : false;
			}

			set
			{
				var controller = _controller;

				if (controller != null)
					controller.IsMuted = value;
				else
					Logger.Warn("Attempted to set mute state, but no valid VolumeController found.", null);
			}

		}

		public void Dispose()
		{
			// A second Dispose does nothing, since each field is nulled after its first disposal.
			if (_controller != null)
			{
				_controller.Dispose();
				_controller = null;
			}
			
			if (_source != null)
			{
				_source.Dispose();
				_source = null;
			}
		}
	}
}
