/*
 * Stand-in for the Windows audio device layer (MMDevice API, WASAPI), which exists on Windows only:
 * managed objects implementing EvtaZa's own Core Audio interfaces. AudioSystem.Install() makes a new
 * set of endpoints the system that EvtaZa's device enumerators (CoreConstants.t_DeviceEnumerator)
 * see; Add, Remove, SetState, SetName and SetDefault change it and notify the registered
 * IMMNotificationClients, as Windows does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaZa.CoreAudio;
using EvtaZa.CoreAudio.Devices;
using EvtaZa.CoreAudio.Interfaces;

namespace AudioDevices
{
	/// <summary>
	/// Keeps endpoints, per-flow default ids and notification clients under one lock, and applies
	/// each change before notifying. Notify calls the clients synchronously on the caller's thread
	/// from a copy of the list, so a callback can register or unregister clients.
	/// </summary>
	public sealed class AudioSystem
	{
		internal const int S_OK = 0;
		internal const int S_FALSE = 1;
		internal const int E_NOTIMPL = unchecked((int) 0x80004001);
		internal const int E_NOINTERFACE = unchecked((int) 0x80004002);
		internal const int E_NOTFOUND = unchecked((int) 0x80070490);

		private readonly object _lock = new object();
		private readonly List<Endpoint> _endpoints = new List<Endpoint>();
		private readonly Dictionary<EDataFlow, string> _defaults = new Dictionary<EDataFlow, string>();
		private readonly List<IMMNotificationClient> _clients = new List<IMMNotificationClient>();

		/// <summary>The system that new device enumerators see.</summary>
		public static AudioSystem Current { get; private set; }

		public static AudioSystem Install()
		{
			Current = new AudioSystem();
			CoreConstants.t_DeviceEnumerator = typeof(DeviceEnumerator);
			return Current;
		}

		public Endpoint Add(string id, string name, EDataFlow flow, DEVICE_STATE state = DEVICE_STATE.ACTIVE)
		{
			var endpoint = new Endpoint(id, name, flow, state);
			lock (_lock)
				_endpoints.Add(endpoint);
			Notify(c => c.OnDeviceAdded(id));
			return endpoint;
		}

		public void Remove(string id)
		{
			lock (_lock)
				_endpoints.RemoveAll(e => e.Id == id);
			Notify(c => c.OnDeviceRemoved(id));
		}

		public void SetState(string id, DEVICE_STATE state)
		{
			Find(id).State = state;
			Notify(c => c.OnDeviceStateChanged(id, (uint) state));
		}

		public void SetName(string id, string name)
		{
			Find(id).Name = name;
			Notify(c => c.OnPropertyValueChanged(id, CorePropertyStore.PKEY_Device_FriendlyName));
		}

		/// <summary>Makes the device the default of its flow for every role, one notification per role.</summary>
		public void SetDefault(string id)
		{
			var flow = Find(id).Flow;
			lock (_lock)
				_defaults[flow] = id;
			foreach (ERole role in Enum.GetValues(typeof(ERole)))
				Notify(c => c.OnDefaultDeviceChanged(flow, role, id));
		}

		public Endpoint Find(string id)
		{
			lock (_lock)
				return _endpoints.FirstOrDefault(e => e.Id == id);
		}

		internal Endpoint GetDefault(EDataFlow flow)
		{
			string id;
			lock (_lock)
				return _defaults.TryGetValue(flow, out id) ? Find(id) : null;
		}

		internal List<Endpoint> GetEndpoints(EDataFlow flow, uint stateMask)
		{
			lock (_lock)
				return _endpoints.Where(e => (flow == EDataFlow.eAll || e.Flow == flow) && ((uint) e.State & stateMask) != 0).ToList();
		}

		internal void Register(IMMNotificationClient client, bool add)
		{
			lock (_lock)
			{
				if (add)
					_clients.Add(client);
				else
					_clients.Remove(client);
			}
		}

		private void Notify(Action<IMMNotificationClient> notification)
		{
			IMMNotificationClient[] clients;
			lock (_lock)
				clients = _clients.ToArray();
			foreach (var client in clients)
				notification(client);
		}
	}

	/// <summary>The MMDeviceEnumerator: created by EvtaZa through Activator, over the current system.</summary>
	public sealed class DeviceEnumerator : IMMDeviceEnumerator
	{
		private readonly AudioSystem _system = AudioSystem.Current;

		public int EnumAudioEndpoints(EDataFlow dataFlow, uint stateMask, out IMMDeviceCollection devices)
		{
			devices = new DeviceCollection(_system.GetEndpoints(dataFlow, stateMask));
			return AudioSystem.S_OK;
		}

		public int GetDefaultAudioEndpoint(EDataFlow dataFlow, ERole role, out IMMDevice endpoint)
		{
			// Unlike Windows, which can keep a separate default device for each role, the role is
			// ignored and each flow has one default.
			endpoint = _system.GetDefault(dataFlow);
			return endpoint == null ? AudioSystem.E_NOTFOUND : AudioSystem.S_OK;
		}

		public int GetDevice(string id, out IMMDevice device)
		{
			device = _system.Find(id);
			return device == null ? AudioSystem.E_NOTFOUND : AudioSystem.S_OK;
		}

		public int RegisterEndpointNotificationCallback(IMMNotificationClient client)
		{
			_system.Register(client, true);
			return AudioSystem.S_OK;
		}

		public int UnregisterEndpointNotificationCallback(IMMNotificationClient client)
		{
			_system.Register(client, false);
			return AudioSystem.S_OK;
		}
	}

	internal sealed class DeviceCollection : IMMDeviceCollection
	{
		private readonly List<Endpoint> _endpoints;

		public DeviceCollection(List<Endpoint> endpoints)
		{
			_endpoints = endpoints;
		}

		public int GetCount(out uint count)
		{
			count = (uint) _endpoints.Count;
			return AudioSystem.S_OK;
		}

		public int Item(uint index, out IMMDevice device)
		{
			device = index < _endpoints.Count ? _endpoints[(int) index] : null;
			return device == null ? AudioSystem.E_NOTFOUND : AudioSystem.S_OK;
		}
	}
}
