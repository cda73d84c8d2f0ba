/*
 * Three NotificationArgs subclasses, each passing a device id to the base and adding the detail of
 * one kind of change: a raw device-state value, the data flow and role of a new default, or the
 * key of a changed property.
 */
using System;
using EvtaZa.CoreAudio.Structures;

namespace EvtaZa.CoreAudio
{
	public class NotificationStateArgs : NotificationArgs
	{
		/// <summary>
		/// Kept as the raw unsigned value it was given; nothing here maps it to named states.
		/// </summary>
		public uint DeviceState { get; private set; }

		public NotificationStateArgs(String id, uint deviceState)
			: base(id)
		{
			DeviceState = deviceState;
		}
	}

	public class NotificationDefaultArgs : NotificationArgs
	{
		public EDataFlow DataFlow { get; private set; }
		public ERole DeviceRole { get; private set; }

		public NotificationDefaultArgs(String id, EDataFlow dataFlow, ERole deviceRole)
			: base(id)
		{
			DataFlow = dataFlow;
			DeviceRole = deviceRole;
		}
	}

	public class NotificationPropertyArgs : NotificationArgs
	{
		public PROPERTYKEY PropertyKey { get; private set; }

		public NotificationPropertyArgs(String id, PROPERTYKEY propertyKey)
			: base(id)
		{
			PropertyKey = propertyKey;
		}
	}
}
