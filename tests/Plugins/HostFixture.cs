using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading.Tasks;
using Dratavo.Radium.Overlay;
using Dratavo.Radium.Overlay.Networking;
using Dratavo.Radium.Plugins;
using NorsaRex;
using Xunit;

namespace Dratavo.Tests.Plugins
{
	/// <summary>The host stand-in as Dratavo.exe runs it: overlay service hosted (net.tcp on 127.0.0.1: Mono has no duplex named pipes), plug-ins of its folder composed.</summary>
	public class HostFixture : IDisposable
	{
		public readonly string Address;
		public readonly List<IRadiumPlugin> Plugins;

		public HostFixture()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Address = "net.tcp://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/OverlayService";
			listener.Stop();
			OverlayManager.Instance.Host(new NetTcpBinding(SecurityMode.None), Address);
			Plugins = PluginManager.Instance.Load(PluginManager.CreateCatalog(AppDomain.CurrentDomain.BaseDirectory));
		}

		/// <summary>An overlay of process pid, registered with the host's overlay service.</summary>
		public IOverlayService Connect(OverlayRecorder recorder, int pid)
		{
			// Mono's net.tcp listener now and then leaves an accepted connection waiting: a register not answered in 5 s is tried once more on a new channel.
			for (int attempt = 1; ; attempt++)
			{
				var service = new DuplexChannelFactory<IOverlayService>(recorder, new NetTcpBinding(SecurityMode.None), Address).CreateChannel();
				var register = Task.Run(() => service.Register(pid, "test", true, "game"));
				if (attempt == 2 || register.Wait(TimeSpan.FromSeconds(5)))
				{
					register.Wait();
					return service;
				}
				((ICommunicationObject)service).Abort();
			}
		}

		public void Dispose()
		{
			OverlayManager.Instance.Close();
		}
	}

	[CollectionDefinition("Host")]
	public class HostCollection : ICollectionFixture<HostFixture>
	{
	}

	/// <summary>An overlay that records the events the host sends it.</summary>
	[CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
	public class OverlayRecorder : IOverlayServiceCallback
	{
		readonly BlockingCollection<KeyValuePair<string, object>> events = new BlockingCollection<KeyValuePair<string, object>>();

		/// <summary>The argument of the next event of that name (and match), others skipped; fails after 5 s.</summary>
		public T Next<T>(string name, Func<T, bool> match = null)
		{
			var until = DateTime.UtcNow.AddSeconds(5);
			KeyValuePair<string, object> e;
			while (events.TryTake(out e, TimeSpan.FromTicks(Math.Max(0, (until - DateTime.UtcNow).Ticks))))
				if (e.Key == name && (e.Value == null || e.Value is T) && (match == null || match((T)e.Value)))
					return (T)e.Value;
			throw new Xunit.Sdk.XunitException("The overlay got no " + name);
		}

		void Add(string name, object arg) { events.Add(new KeyValuePair<string, object>(name, arg)); }

		public void TriggerAutoMatchEvent(string eventName, AutoMatchData arg) { Add(eventName, arg); }
		public void TriggerEvent(string eventName, VoiceUserEventData arg) { Add(eventName, arg); }
		public void TriggerEventArray(string eventName, VoiceUserEventData[] arg) { Add(eventName, arg); }
		public void TriggerSingleEvent(string eventName) { Add(eventName, null); }
		public void TriggerStringEvent(string eventName, string arg) { Add(eventName, arg); }
		public void TriggerStringArrayEvent(string eventName, string[] arg) { Add(eventName, arg); }
		public void TriggerRectEvent(string eventName, RectData rect) { Add(eventName, rect); }
		public void TriggerFloatEvent(string eventName, float value) { Add(eventName, value); }
		public void TriggerBoolEvent(string eventName, bool value) { Add(eventName, value); }
	}
}
