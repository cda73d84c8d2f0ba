/*
 * Tests AudioDeviceManager, WasapiInEx, CoreDevice and CoreRenderClient against the in-memory
 * device system that AudioSystem.Install sets up. Each test starts with two capture endpoints and
 * two render endpoints, one of each not active, with the mic and speakers as defaults. Tests
 * change devices through _system and read the results back through the manager or the capture
 * objects. Capture tests queue bytes on the mic, collect them from DataAvailable and wait on
 * RecordingStopped, with a 5 s bound on each wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AudioDevices;
using EvtaZa;
using EvtaZa.Common;
using EvtaZa.CoreAudio;
using EvtaZa.CoreAudio.Capture;
using EvtaZa.CoreAudio.Devices;
using EvtaZa.CoreAudio.Interfaces;
using EvtaZa.CoreAudio.Render;
using NAudio.Wave;
using EvtaZa.RalroRen.Interfaces;
using Xunit;

namespace Dratavo.Tests.Audio
{
	/// <summary>The device manager over the stand-in Windows device layer (stubs/AudioDevices).</summary>
	[Collection("AudioDevices")]
	public class AudioDeviceManagerTests : IDisposable
	{
		/// <summary>
		/// The mic's DeviceGuid is expected to be the GUID after the dot in its id.
		/// </summary>
		private const string MicId = "{0.0.1.00000000}.{6f2a1c38-0f3e-4b7a-9d11-2c5e8a7b4d01}";
		private const string HeadsetId = "{0.0.1.00000000}.{9b0c7e52-3a41-4f6d-8e2b-7d4c1a9e6f02}";
		private const string SpeakersId = "{0.0.0.00000000}.{1d8e4f63-7c2b-4a95-b3e1-5f6a2d8c9e03}";
		private const string LineOutId = "{0.0.0.00000000}.{a4c3b2e1-5d6f-4e7a-8b9c-0d1e2f3a4b04}";

		/// <summary>
		/// xUnit makes a new instance for each test, so this setup and the constructor run once per
		/// test and Dispose runs after each one.
		/// </summary>
		private readonly AudioSystem _system = AudioSystem.Install();
		private readonly AudioDeviceManager _manager = new AudioDeviceManager();

		public AudioDeviceManagerTests()
		{
			_system.Add(MicId, "Microphone (USB Audio)", EDataFlow.eCapture);
			_system.Add(HeadsetId, "Headset Microphone (Bluetooth)", EDataFlow.eCapture, DEVICE_STATE.DISABLED);
			_system.Add(SpeakersId, "Speakers (High Definition Audio)", EDataFlow.eRender);
			_system.Add(LineOutId, "Line Out (High Definition Audio)", EDataFlow.eRender, DEVICE_STATE.UNPLUGGED);
			// One SetDefault per flow: the mic becomes the capture default and the speakers the
			// render default.
			_system.SetDefault(MicId);
			_system.SetDefault(SpeakersId);
			// Initialize runs after the devices and defaults exist. Handlers attached later in a
			// test therefore record only that test's own changes.
			_manager.Initialize();
		}

		public void Dispose()
		{
			_manager.Dispose();
		}

		[Fact]
		public void ListsDevicesFilteredByFlowStateAndKind()
		{
			// Only active endpoints come back, whatever the state mask: the disabled headset and the unplugged line out are left out.
			Assert.Equal(new[] { SpeakersId, MicId }, _manager.GetAllDevices().Select(d => d.DeviceID).OrderBy(id => id));
			// Ids are compared as sorted strings, and "{0.0.0" sorts before "{0.0.1", so the
			// speakers come first.
			Assert.Equal(new[] { SpeakersId, MicId }, _manager.GetAllActiveDevices().Select(d => d.DeviceID).OrderBy(id => id));
			Assert.Equal(SpeakersId, _manager.GetAllRenderDevices().Single().DeviceID);

			var mic = _manager.GetActiveCaptureDevices().Single();
			Assert.Equal(MicId, mic.DeviceID);
			Assert.Equal("Microphone (USB Audio)", mic.Title);
			Assert.Equal(new Guid("6f2a1c38-0f3e-4b7a-9d11-2c5e8a7b4d01"), mic.DeviceGuid);
			Assert.Equal(DeviceFlow.Capture, mic.Flow);
			Assert.Equal(DeviceKind.Microphone, mic.Kind);
			Assert.Equal(DeviceState.Active, mic.State);
			Assert.Equal(DeviceKind.Speakers, _manager.GetActiveRenderDevices().Single().Kind);
		}

		[Fact]
		public void DefaultCaptureAndRenderDevices()
		{
			Assert.Equal(MicId, _manager.DefaultCaptureDevice.DeviceID);
			Assert.Equal(SpeakersId, _manager.GetDefaultRenderDevice().DeviceID);
			// The render default is expected in the Communications role.
			Assert.Equal(DeviceRole.Communications, _manager.DefaultRenderDevice.Role);
			Assert.Equal(_manager.DefaultCaptureDevice, _manager.GetDefaultCaptureDevice());
		}

		[Fact]
		public void VolumeAndMuteAreSetAndReadBack()
		{
			var speakers = _manager.DefaultRenderDevice;
			_manager.SetMasterVolume(speakers, 0.25f);
			_manager.SetMuteState(speakers, true);
			// Peak is set straight on the system's device, while volume and mute go through the
			// manager.
			_system.Find(SpeakersId).Peak = 0.75f;

			Assert.Equal(0.25f, _manager.GetMasterVolume(speakers));
			Assert.Equal(0.75f, _manager.GetPeakVolume(speakers));
			// Values written through the controller are expected to stay on the device after the
			// controller is disposed.
			using (var device = _manager.GetDeviceVolumeController(speakers))
			{
				Assert.True(device.IsMuted);
				device.Volume = 0.5f;
				device.IsMuted = false;
			}
			Assert.Equal(0.5f, _manager.GetMasterVolume(speakers));
			Assert.False(_system.Find(SpeakersId).Muted);

			// Session volume is kept apart from master volume: setting the session to 0.3 leaves
			// the master at 0.5.
			using (var session = _manager.GetSessionVolumeController(speakers))
				session.Volume = 0.3f;
			Assert.Equal(0.3f, _system.Find(SpeakersId).Session.Volume);
			Assert.Equal(0.5f, _manager.GetMasterVolume(speakers));
		}

		[Fact]
		public void DeviceChangesArriveAsManagerEvents()
		{
			const string headphonesId = "{0.0.0.00000000}.{c7d6e5f4-a3b2-4c1d-9e8f-7a6b5c4d3e05}";
			var added = new List<ClientNotificationArgs>();
			var defaults = new List<ClientNotificationArgs>();
			var states = new List<ClientNotificationArgs>();
			var removed = new List<ClientNotificationArgs>();
			_manager.DeviceAdded += (s, e) => added.Add(e);
			_manager.DeviceDefaultChanged += (s, e) => defaults.Add(e);
			_manager.DeviceStateChanged += (s, e) => states.Add(e);
			_manager.DeviceRemoved += (s, e) => removed.Add(e);

			// Four changes in order: add, make default, unplug, remove.
			_system.Add(headphonesId, "Headphones (USB Audio)", EDataFlow.eRender);
			_system.SetDefault(headphonesId);
			_system.SetState(headphonesId, DEVICE_STATE.UNPLUGGED);
			_system.Remove(headphonesId);

			var device = added.Single().Source;
			Assert.Equal(DeviceKind.Headphones, device.Kind);
			Assert.Equal(DeviceFlow.Render, device.Flow);
			// The one SetDefault call is expected to raise three default-changed events, all
			// naming the headphones.
			Assert.Equal(3, defaults.Count);
			Assert.All(defaults, e => Assert.Equal(headphonesId, e.Source.DeviceID));
			// Unplugging and removing the headphones is expected to leave them as the render
			// default and leave the capture default unchanged.
			Assert.Equal(headphonesId, _manager.DefaultRenderDevice.DeviceID);
			Assert.Equal(MicId, _manager.DefaultCaptureDevice.DeviceID);
			Assert.Equal(DeviceState.Unplugged, states.Single().Source.State);
			// Once removed the device can't be read: the notification still names it.
			Assert.Equal(headphonesId, removed.Single().Source.DeviceID);
			Assert.Equal(DeviceFlow.Unknown, removed.Single().Source.Flow);
		}

		[Fact]
		public void CaptureRunDeliversTheDevicesSamplesWithMuteLifted()
		{
			var mic = _system.Find(MicId);
			mic.Muted = true;
			// Three packets of 3840 bytes each, which is 20 ms of 48 kHz 16-bit stereo (192000
			// bytes per second) and matches the requested latency of 20. Byte i of packet n is
			// (byte)(i*n); for example, packet 2, byte 200 gives 400, which wraps to 144.
			var packets = Enumerable.Range(1, 3).Select(n => Enumerable.Range(0, 3840).Select(i => (byte) (i * n)).ToArray()).ToList();
			var received = new List<byte>();
			var stopped = new ManualResetEventSlim();
			bool mutedWhileRecording = true;

			using (var capture = new WasapiInEx(_manager.DefaultCaptureDevice, 20))
			{
				capture.DataAvailable += (s, e) =>
				{
					lock (received)
						received.AddRange(e.Buffer.Take(e.BytesRecorded));
				};
				capture.RecordingStopped += (s, e) => stopped.Set();
				// The packets are queued before recording starts and are expected to arrive whole
				// and in order.
				packets.ForEach(mic.Capture);

				capture.StartRecording();
				// Read right after StartRecording: the mic's mute is expected to be lifted while
				// recording and back on after disposal.
				mutedWhileRecording = mic.Muted;
				// If the 5 s wait runs out, the final byte comparison is what fails.
				SpinWait.SpinUntil(() => { lock (received) return received.Count >= 3 * 3840; }, 5000);
				capture.StopRecording();

				Assert.True(stopped.Wait(5000));
				Assert.Equal(MicId, capture.DeviceID);
				Assert.False(capture.DeviceHasFaulted);
			}
			Assert.False(mutedWhileRecording);
			Assert.True(mic.Muted);
			Assert.Equal(packets.SelectMany(p => p), received);
		}

		[Fact]
		public void CaptureInBlocksLongerThanASecondDeliversTheSamples()
		{
			// 1.5 s of the mic's 48 kHz 16-bit stereo: one block of the requested latency.
			var packet = Enumerable.Range(0, 288000).Select(i => (byte) (i * 7)).ToArray();
			var received = new List<byte>();
			var stopped = new ManualResetEventSlim();

			using (var capture = new WasapiInEx(_manager.DefaultCaptureDevice, 1500))
			{
				capture.DataAvailable += (s, e) =>
				{
					lock (received)
						received.AddRange(e.Buffer.Take(e.BytesRecorded));
				};
				capture.RecordingStopped += (s, e) => stopped.Set();
				_system.Find(MicId).Capture(packet);

				capture.StartRecording();
				// Waits for any data at all, or for a stop, because only part of the block is
				// expected.
				SpinWait.SpinUntil(() => { lock (received) return received.Count > 0 || stopped.IsSet; }, 5000);
				capture.StopRecording();

				Assert.True(stopped.Wait(5000));
				Assert.False(capture.DeviceHasFaulted);
			}
			// The output buffer holds one second; the rest waits for the next block.
			Assert.Equal(packet.Take(192000), received);
		}

		[Fact]
		public void CaptureStopsWithTheFaultWhenTheDeviceIsUnplugged()
		{
			var stopped = new ManualResetEventSlim();
			Exception error = null;

			using (var capture = new WasapiInEx(_manager.DefaultCaptureDevice, 20))
			{
				capture.RecordingStopped += (s, e) =>
				{
					error = e.Exception;
					stopped.Set();
				};
				capture.StartRecording();
				// Unplugging while recording is expected to stop the capture, pass an exception to
				// RecordingStopped and set DeviceHasFaulted.
				_system.SetState(MicId, DEVICE_STATE.UNPLUGGED);

				Assert.True(stopped.Wait(5000));
				Assert.True(capture.DeviceHasFaulted);
			}
			Assert.NotNull(error);
		}

		[Fact]
		public void FormatCheckGivesTheDevicesClosestMatch()
		{
			using (var device = new CoreDevice())
			{
				device.Initialize(MicId);
				WaveFormatExtensible closest;
				// 44.1 kHz 16-bit mono is not the mic's format, so the check fails and gives back
				// the mic's mix format as the closest match.
				Assert.False(device.AudioClient.IsFormatSupported(new WaveFormat(44100, 16, 1), out closest));
				Assert.Equal(_system.Find(MicId).MixFormat, closest);
			}
		}

		[Fact]
		public void RenderBufferRequestThatFailsThrows()
		{
			// A request for more frames than the buffer has free fails with AUDCLNT_E_BUFFER_TOO_LARGE.
			var render = new CoreRenderClient(new FullRenderBuffer());
			// The failing HRESULT from GetBuffer is expected to surface as an HResultException.
			Assert.Throws<HResultException>(() => render.GetBuffer(480));
		}

		/// <summary>
		/// GetBuffer always fails with the code named above and a zero pointer; ReleaseBuffer
		/// always returns 0.
		/// </summary>
		private sealed class FullRenderBuffer : IAudioRenderClient
		{
			public int GetBuffer(uint frameCount, out IntPtr dataPointer)
			{
				dataPointer = IntPtr.Zero;
				return unchecked((int) 0x88890006);
			}

			public int ReleaseBuffer(uint frameCount, uint bufferFlag)
			{
				return 0;
			}
		}
	}
}
