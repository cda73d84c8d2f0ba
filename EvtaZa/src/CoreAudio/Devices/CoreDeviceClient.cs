/*
 * Owns the system device enumerator and acts as its notification sink. Initialize creates the
 * enumerator and registers this object, after which the system calls the IMMNotificationClient
 * methods, and each one re-raises the change as a .NET event carrying the device ID and details.
 * The instance lookups (default device, device by ID, active list) and the activation helpers all
 * go through the enumerator or a given device, so Initialize must run first. The static helpers
 * read a device's state, data flow and property store without needing an enumerator. Dispose
 * unregisters the callback before releasing the enumerator.
 */
namespace EvtaZa.CoreAudio.Devices {
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

	using EvtaZa.CoreAudio.Sessions;
	using EvtaZa.CoreAudio.Structures;
	using EvtaZa.CoreAudio.Interfaces;
	
	using EvtaZa.Common;
	
	public class CoreDeviceClient: AudioDeviceClient<IMMDevice>, IMMNotificationClient, IDisposable {
		
		#region -- events --
		public event EventHandler<NotificationArgs> CoreDeviceAdded;
		public event EventHandler<NotificationArgs> CoreDeviceRemoved;
		public event EventHandler<NotificationStateArgs> CoreDeviceStateChanged;
		public event EventHandler<NotificationDefaultArgs> CoreDeviceDefaultChanged;
		public event EventHandler<NotificationPropertyArgs> CoreDevicePropertyChanged;
		#endregion
		
		#region -- properties --
		/// <summary>
		/// Null before Initialize and after Dispose; every instance lookup dereferences it.
		/// </summary>
		public IMMDeviceEnumerator Enumerator { get; private set; }
		#endregion

		#region -- methods --
		public override void Initialize () {

			// Create the enumerator that we'll use to find the device.
			this.Enumerator = this.CreateDeviceEnumerator();

			// Register the device notification callback.
			Marshal.ThrowExceptionForHR(this.Enumerator.RegisterEndpointNotificationCallback(this));
		}
		
		public IMMDevice CreateDevice (EDataFlow direction) {
			
            IMMDevice deviceInterface = default(IMMDevice);
				// Always asks for the eCommunications role, whereas GetDefaultDevice takes the
				// role as an argument.
				this.Enumerator.GetDefaultAudioEndpoint(direction, ERole.eCommunications, out deviceInterface);
            
            return deviceInterface;
		}
		
		public IMMDevice GetDevice (String id){
			IMMDevice deviceInterface = null;
				// Looks up an endpoint by its ID string, such as one delivered in a notification.
				this.Enumerator.GetDevice(id, out deviceInterface);
            
            return deviceInterface;
		}
		
		public IEnumerable<IMMDevice> GetDevices (EDataFlow direction, uint stateMasks, out Int32 count) {
			
			// Get the collection.
			IMMDeviceCollection collection = null;
			// stateMasks decides which endpoints the system puts in the collection; the loop below
			// then keeps only active devices whatever the mask was.
			Marshal.ThrowExceptionForHR(this.Enumerator.EnumAudioEndpoints(direction, stateMasks, out collection));
			 
			uint collectionCount = 0;
			Marshal.ThrowExceptionForHR(collection.GetCount(out collectionCount));
			
			// count reports the full collection size before the active-state filter, so it can
			// exceed the number returned: with three endpoints matching the mask and one of them
			// disabled, count is 3 but only two devices come back.
			count = (Int32) collectionCount;
			
			IList<IMMDevice> devices = new List<IMMDevice>(count);
			
			for (uint index = 0; index < collectionCount; index++) {
				
				IMMDevice deviceInstance = null;
					collection.Item(index, out deviceInstance);
				// GetDeviceState throws on a failing HRESULT, which ends the whole enumeration.
				if (CoreDeviceClient.GetDeviceState(deviceInstance) != DEVICE_STATE.ACTIVE)
					continue;
				
				devices.Add(deviceInstance);
			}
			
			return devices;
		}

		/// <summary>
		/// Gets the default audio driver of the system.
		/// </summary>
		/// 
		/// <param name="flow">Data flow direction of the endpoint device.</param>
		/// <param name="role">Role of the endpoint device in the system.</param>
		/// 
		/// <returns>The default IMMDevice driver of the system with the specified data flow direction and role.</returns>
		public IMMDevice GetDefaultDevice (EDataFlow flow, ERole role) {
			
			IMMDevice device = null;
			// A negative HRESULT, as when there is no default device for that flow and role,
			// yields null instead of an exception.
			int result = this.Enumerator.GetDefaultAudioEndpoint(flow, role, out device);
			
			// No default device.
			if (result < 0) return null;

			return device;
		}
		
		public IAudioClient ActivateDevice (IMMDevice device) {
			
			object obj = null;
            Guid IIDAudioClient = new Guid(CoreGuids.IID_AudioClient);
            // Activation is requested in-process; a failed activation throws, while the as cast
            // returns null if the object is not an IAudioClient.
            Marshal.ThrowExceptionForHR(device.Activate(IIDAudioClient, (uint) CLSCTX.INPROC_SERVER, IntPtr.Zero, out obj));

			return obj as IAudioClient;
		}
		
		/// <summary>
		/// Creates the COM object of the device driver.
		/// </summary>
		/// 
		/// <returns>The new COM object of the device driver.</returns>
		public IMMDeviceEnumerator CreateDeviceEnumerator () {
			// CoreConstants.t_DeviceEnumerator supplies the COM class type, and the new instance
			// is cast directly to the enumerator interface.
			return (IMMDeviceEnumerator) Activator.CreateInstance(CoreConstants.t_DeviceEnumerator);
		}

		public static DEVICE_STATE GetDeviceState (IMMDevice device) {
			
			uint state;
			Marshal.ThrowExceptionForHR(device.GetState(out state));
			
			// State values not defined in DEVICE_STATE map to UNKNOWN rather than being returned
			// as an undefined enum value.
			if (!Enum.IsDefined(CoreConstants.t_DEVICE_STATE, state))
				return DEVICE_STATE.UNKNOWN;

			return (DEVICE_STATE) state;
		}
		
		/// <summary>
		/// Get the data flow direction of the active audio driver.
		/// </summary>
		/// 
		/// <param name="device">The device driver object.</param>
		/// <returns>The data flow direction of the active audio driver.</returns>
		public static EDataFlow GetDeviceFlow (IMMDevice device) {
			
			// eAll is returned when the device object does not implement IMMEndpoint; otherwise
			// GetDataFlow overwrites it.
			EDataFlow flow = EDataFlow.eAll;
			if (device is IMMEndpoint)
				((IMMEndpoint) device).GetDataFlow(out flow);
			
			return flow;
		}
		
		/// <summary>
		/// Gets the PropertyStore object associated with the audio driver.
		/// </summary>
		/// 
		/// <param name="device">The device driver object to view.</param>
		/// <returns>The PropertyStore object associated with the audio driver.</returns>
		public static CorePropertyStore GetPropertyStore (IMMDevice device) {
            IPropertyStore property = null;
            // Access mode 0 is passed to OpenPropertyStore; a failing HRESULT throws before the
            // wrapper is built.
            Marshal.ThrowExceptionForHR(device.OpenPropertyStore(0, out property));
            
			return new CorePropertyStore(property);
		}

		public IAudioMeterInformation GetAudioMeterInformation (IMMDevice device) {
			
            object obj;
            // Activation is requested in-process; the as cast returns null if the object is not an
            // IAudioMeterInformation.
            Marshal.ThrowExceptionForHR(device.Activate(new Guid(CoreGuids.IID_AudioMeterInformation), (UInt32) CLSCTX.INPROC_SERVER, IntPtr.Zero, out obj));
            
			// Return the object as an IAudioMeterInformation interface.
			return (obj as IAudioMeterInformation);
		}
		
		public IAudioEndpointVolume GetAudioEndpointVolume (IMMDevice device) {
			
			object obj = null;
            Guid IIDEndptVol = new Guid(CoreGuids.IID_AudioEndpointVolume);
            // Activation is requested in-process; the as cast returns null if the object is not an
            // IAudioEndpointVolume.
            Marshal.ThrowExceptionForHR(device.Activate(IIDEndptVol, (UInt32) CLSCTX.INPROC_SERVER, IntPtr.Zero, out obj));
            
			return (obj as IAudioEndpointVolume);
		}
		#endregion

		#region IMMNotificationClient implementation
		/// <summary>
		/// Called when a new audio endpoint device is added.
		/// </summary>
		/// 
		/// <param name="deviceId">The device ID of the new device.</param>
		public void OnDeviceAdded(string deviceId) {
			// Handlers run synchronously inside the system callback; with no subscribers the
			// notification is dropped.
			var handler = this.CoreDeviceAdded;
			if (handler != null)
				handler(this, new NotificationArgs(deviceId));
		}

		/// <summary>
		/// Called when an audio endpoint device is removed.
		/// </summary>
		/// 
		/// <param name="deviceId">The device ID of the removed device.</param>
		public void OnDeviceRemoved(string deviceId) {
			if (this.CoreDeviceRemoved != null)
				this.CoreDeviceRemoved(this, new NotificationArgs(deviceId));
		}

		/// <summary>
		///  Called when the state of an audio endpoint device has changed.
		/// </summary>
		/// 
		/// <param name="deviceId">The device ID of the device with the changed state.</param>
		/// <param name="newState">The new state associated with the device.</param>
		public void OnDeviceStateChanged(string deviceId, uint newState) {
			// newState is passed on as the raw value, without the UNKNOWN mapping that
			// GetDeviceState applies.
			if (this.CoreDeviceStateChanged != null)
				this.CoreDeviceStateChanged(this, new NotificationStateArgs(deviceId, newState));
		}

		/// <summary>
		/// Called when the default audio endpoint device for a particular device role has changed.
		/// </summary>
		/// 
		/// <param name="dataFlow">The direction of the data flow.</param>
		/// <param name="deviceRole">The role associated with the event.</param>
		/// <param name="defaultDeviceId">The device ID of the new default device for the role.</param>
		public void OnDefaultDeviceChanged(EDataFlow dataFlow, ERole deviceRole, string defaultDeviceId) {
			// In my crappy tests, defaultDeviceId can contain a valid string AND a null string,
			// so do a small test here to stop that.
			if (defaultDeviceId == null)
				return;
			
			// Raised only for non-null IDs, so subscribers always receive a usable default device
			// ID.
			if (CoreDeviceDefaultChanged != null)
				this.CoreDeviceDefaultChanged(this, new NotificationDefaultArgs(defaultDeviceId, dataFlow, deviceRole));
		}

		/// <summary>
		/// Called when a property value has changed on an audio endpoint device.
		/// </summary>
		/// 
		/// <param name="deviceId">The device ID of the device with the changed property.</param>
		/// <param name="propertyKey">The PROPERTYKEY associated with the change.</param>
		public void OnPropertyValueChanged(string deviceId, PROPERTYKEY propertyKey) {
			// The property key is forwarded unchanged, so subscribers must compare it with the
			// keys they care about.
			if (this.CoreDevicePropertyChanged != null)
				this.CoreDevicePropertyChanged(this, new NotificationPropertyArgs(deviceId, propertyKey));
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Releases all resources used by the <see cref="T:CoreDeviceClient"/>.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:CoreDeviceClient"/> and, optionally,
		/// releases the managed resources.
		/// </summary>
		/// 
		/// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release
        /// only unmanaged resources.
		/// </param>
		protected virtual void Dispose(bool disposing) {

			// The finalizer path does nothing, so the callback and the enumerator are released
			// only by an explicit Dispose.
			if (!disposing)
				return;

			if (this.Enumerator != null) {
				// Unregistering first stops further notification calls before the enumerator is
				// released; clearing the property makes a second Dispose a no-op.
				this.Enumerator.UnregisterEndpointNotificationCallback(this);

				ComObject.Release(this.Enumerator);
				this.Enumerator = null;
			}
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="T:CoreDeviceClient"/> is reclaimed by garbage collection.
		/// </summary>
		~CoreDeviceClient() {
			this.Dispose(false);
		}
		#endregion
	}
}
