/*
 * Wraps one audio endpoint device. An Initialize overload takes either a device ID or an existing
 * IMMDevice, records the device's ID and opens an audio client, level meter, session manager,
 * endpoint volume and property store from it, each exposed as a wrapper property. The IMMDevice
 * members simply forward to the stored interface. The private initializers call Activate on this
 * object, so the stored interface must be set before any of them runs. Dispose releases the
 * wrappers first and the device interface last.
 */
namespace EvtaZa.CoreAudio.Devices {
	using System;
	using System.Runtime.InteropServices;

	using EvtaZa.CoreAudio.Sessions;
	using EvtaZa.CoreAudio.Interfaces;
	
	/// <summary>
	/// Implements IMMDevice by forwarding to the stored interface, so an instance can be passed
	/// wherever a raw device interface is expected.
	/// </summary>
	public class CoreDevice: IMMDevice, IDisposable {
		
		/// <summary>
		/// Stays null after the parameterless constructor until an Initialize overload sets it;
		/// every forwarding method and initializer dereferences it.
		/// </summary>
		IMMDevice deviceInterface;
		
		public CoreAudioClient     AudioClient { get; private set; }
		public CoreMeterInfo       AudioMeterInfo { get; private set; }
		public CorePropertyStore   PropertyStore { get; private set; }
		
		public CoreSessionManager  SessionManager { get; private set; }

		public CoreAudioEndpointVolume AudioEndpointVolume { get; private set; }
		
		public String DeviceID { get; private set; }
		
		public CoreDevice () {
		}
		
		/// <summary>
		/// Only stores the interface; DeviceID and the wrapper properties stay null until an
		/// Initialize overload is called.
		/// </summary>
		public CoreDevice (IMMDevice deviceInstance) {
			this.deviceInterface = deviceInstance;
		}
		
		#region -- methods --

		/// <summary>
		/// Initializes the current IMMDevice interface with the specified device ID.
		/// </summary>
		/// 
		/// <param name="deviceID">The device ID used to initialize the current IMMDevice interface.</param>
		public void Initialize (String deviceID) {
			this.Initialize(deviceID, Guid.Empty);
		}
		
		/// <summary>
		/// Initializes the current IMMDevice interface with the specified device ID.
		/// </summary>
		/// 
		/// <param name="deviceID">The device ID used to initialize the current IMMDevice interface.</param>
		/// <param name="sessionID">A GUID that represents an audio session; it is not used by the initialization.</param>
		public void Initialize (String deviceID, Guid sessionID) {
            // Resolves the ID to a device interface and then runs the interface overload, which
            // assigns the same interface to the field again and reads the ID back from the device.
            deviceInterface = IMMDeviceEx.GetDevice(deviceID);
			this.Initialize(deviceInterface, sessionID);
		}
		
		/// <summary>
		/// Initializes the current IMMDevice interface with the specified device interface.
		/// </summary>
		/// 
		/// <param name="deviceInstance">The driver instance backing the IMMDevice interface.</param>
		public void Initialize (IMMDevice deviceInstance) {
			this.Initialize(deviceInstance, Guid.Empty);
		}
		
		/// <summary>
		/// Initializes the current IMMDevice interface with the specified deviceInstance driver.
		/// </summary>
		/// 
		/// <param name="deviceInstance">The driver instance backing the IMMDevice interface.</param>
		/// <param name="sessionID">A GUID that represents an audio session; it is not used by the initialization.</param>
		public void Initialize (IMMDevice deviceInstance, Guid sessionID) {
			// Get the device ID and save it.
			String deviceID = null;
			// The stored ID is read from the device itself, so both Initialize paths end up with
			// the device's own ID.
			deviceInstance.GetId(out deviceID);
			this.DeviceID = deviceID;
			
			// Must be assigned before the initializers below, because they activate through
			// Activate and GetPropertyStore, both of which use this field.
			this.deviceInterface = deviceInstance;
			
			//Initialize the properties
			this.AudioClient        = this.InitializeAudioClient();
			// If any activation fails, ThrowExceptionForHR throws; properties assigned before the
			// failure stay set and the later ones stay null.
			this.AudioMeterInfo     = this.InitializeAudioMeterInfo();
			this.PropertyStore      = this.InitializePropertyStore();
			
			this.SessionManager     = this.InitializeSessionManager();
			
			this.AudioEndpointVolume = this.InitializeAudioEndpointVolume();
		}
		#endregion
		
		#region -- initialize methods --
		private CoreAudioClient InitializeAudioClient () {
			
			object obj;
			// A failing HRESULT becomes an exception here; on success the object is cast directly,
			// so an object that is not an IAudioClient would throw InvalidCastException.
			Marshal.ThrowExceptionForHR(this.Activate(new Guid(CoreGuids.IID_AudioClient), (uint) CLSCTX.ALL, IntPtr.Zero, out obj));
			
			return new CoreAudioClient((IAudioClient) obj);
		}
		
		/// <summary>
		/// Gets the CoreAudioMeterInformation interface from the current IMMDevice interface.
		/// </summary>
		/// 
		/// <returns>The driver instance of the CoreAudioMeterInformation interface.</returns>
		private CoreMeterInfo InitializeAudioMeterInfo () {
			
			object obj;
			Marshal.ThrowExceptionForHR(this.Activate(new Guid(CoreGuids.IID_AudioMeterInformation), (uint) CLSCTX.ALL, IntPtr.Zero, out obj));
			
			return new CoreMeterInfo((IAudioMeterInformation) obj);
		}
		
		/// <summary>
		/// Gets the PropertyStore interface from the device.
		/// </summary>
		/// 
		/// <returns>The IPropertyStore interface of the current device.</returns>
		private CorePropertyStore InitializePropertyStore () {
			// Opens the store with access mode 0 through the shared static helper in
			// CoreDeviceClient.
			return CoreDeviceClient.GetPropertyStore(this.deviceInterface);
		}
		
		private CoreSessionManager InitializeSessionManager () {
			
			object obj;
			Marshal.ThrowExceptionForHR(this.Activate(new Guid(CoreGuids.IID_SessionManager), (uint)CLSCTX.ALL, IntPtr.Zero, out obj));
			
			return new CoreSessionManager((IAudioSessionManager) obj);
		}
		
		private CoreAudioEndpointVolume InitializeAudioEndpointVolume () {
			
			object obj;
			// Unlike the other activations in this class, this one requests only the in-process
			// server context.
			Marshal.ThrowExceptionForHR(this.Activate(new Guid(CoreGuids.IID_AudioEndpointVolume), (UInt32) CLSCTX.INPROC_SERVER, IntPtr.Zero, out obj));
			
			return new CoreAudioEndpointVolume((IAudioEndpointVolume) obj);
		}
		#endregion

		#region -- imm device --
		/// <summary>
		/// Activates the specified driver from the device pointer.
		/// </summary>
		/// 
		/// <param name="interfaceId">The identifier of the driver that should be activated.</param>
		/// <param name="classContext">The class context used to create the driver instance.</param>
		/// <param name="activationParams">The activation parameters for the driver.</param>
		/// <param name="instancePtr">The activated driver instance.</param>
		public int Activate (Guid interfaceId, uint classContext, [Optional] IntPtr activationParams, out object instancePtr) {
			// Throws NullReferenceException if no device interface has been set yet.
			return deviceInterface.Activate(interfaceId, classContext, activationParams, out instancePtr);
		}
		
		/// <summary>
		/// Gets the IPropertyStore interface from the current device.
		/// </summary>
		/// 
		/// <param name="accessMode">Access mode used to open the driver.</param>
		/// <param name="properties">Gets the current property driver object.</param>
		public int OpenPropertyStore (uint accessMode, out IPropertyStore properties) {
			return deviceInterface.OpenPropertyStore(accessMode, out properties);
		}
		
		/// <summary>
		/// Gets the device ID of the current driver.
		/// </summary>
		/// 
		/// <param name="strId">Gets the current device ID.</param>
		public int GetId (out String strId) {
			return deviceInterface.GetId(out strId);
		}
		
		/// <summary>
		/// Gets the current driver state.
		/// </summary>
		/// 
		/// <param name="deviceState">A value with the current driver state.</param>
		public int GetState (out UInt32 deviceState) {
			return deviceInterface.GetState(out deviceState);
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Releases all resource used by the <see cref="T:CoreDevice"/> driver.
		/// Call <see cref="M:Dispose"/> when you are finished using the <see cref="T:CoreDevice"/> driver.
		/// The <see cref="M:Dispose"/> method leaves the <see cref="T:CoreDevice"/> driver in an unusable
		/// state. After calling <see cref="M:Dispose"/>, you must release all references
		/// to the <see cref="T:CoreDevice"/> driver so the garbage collector can reclaim the memory that
		/// the <see cref="T:CoreDevice"/> driver was occupying.
		/// </summary>
		public void Dispose () {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:CoreDevice"/> driver and, optionally,
		/// releases the managed resources.
		/// </summary>
		/// 
		/// <param name="disposing">
		///	true to release both managed and unmanaged resources; false to release
		/// only unmanaged resources.
		/// </param>
		protected virtual void Dispose (bool disposing) {
			
			// Each wrapper is disposed and its property cleared, so a second call skips it; the
			// same objects are released whether the disposing flag is true or false.
			if (AudioClient != null) {
				AudioClient.Dispose();
				AudioClient = null;
			}
			
			if (AudioMeterInfo != null) {
				AudioMeterInfo.Dispose();
				AudioMeterInfo = null;
			}
			
			if (PropertyStore != null) {
				PropertyStore.Dispose();
				PropertyStore = null;
			}
			
			if (SessionManager != null) {
				SessionManager.Dispose();
				SessionManager = null;
			}
			
			if (AudioEndpointVolume != null) {
				AudioEndpointVolume.Dispose();
				AudioEndpointVolume = null;
			}
			
			// The device interface is released last, after every object activated from it has been
			// disposed.
			if (deviceInterface != null) {
				ComObject.Release(deviceInterface);
				deviceInterface = null;
			}
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="T:CoreDevice"/> driver is reclaimed by garbage collection.
		/// </summary>
		~CoreDevice () {
			this.Dispose(false);
		}

		#endregion
	}
}
