namespace EvtaZa.CoreAudio.Devices
{
    using System;
    using System.Runtime.InteropServices;
    using EvtaZa.CoreAudio.Interfaces;
    using EvtaZa.CoreAudio.Structures;

    /// <summary>
    /// A device's property store, read for its names, endpoint GUID and instance path. Names and
    /// path read as "" when the device has none; GUID reads as null then.
    /// </summary>
    public class CorePropertyStore : IDisposable
    {
        public static readonly PROPERTYKEY PKEY_Device_FriendlyName = new PROPERTYKEY(new Guid("A45C254E-DF1C-4EFD-8020-67D146A850E0"), 14);
        public static readonly PROPERTYKEY PKEY_DeviceInterface_FriendlyName = new PROPERTYKEY(new Guid("026E516E-B814-414B-83CD-856D6FEF4822"), 2);
        public static readonly PROPERTYKEY PKEY_AudioEndpoint_GUID = new PROPERTYKEY(new Guid("1DA5D803-D492-4EDD-8C23-E0C0FFEE7F0E"), 4);
        public static readonly PROPERTYKEY PKEY_Device_InstanceId = new PROPERTYKEY(new Guid("78C34FC8-104A-4ACA-9EA4-524D52996E57"), 256);

        IPropertyStore propertyStore;

        internal CorePropertyStore(IPropertyStore propertyStore)
        {
            this.propertyStore = propertyStore;
        }

        public string FriendlyName
        {
            get { return GetString(PKEY_Device_FriendlyName) ?? string.Empty; }
        }

        public string InterfaceFriendlyName
        {
            get { return GetString(PKEY_DeviceInterface_FriendlyName) ?? string.Empty; }
        }

        public string GUID
        {
            get { return GetString(PKEY_AudioEndpoint_GUID); }
        }

        public string PortPath
        {
            get { return GetString(PKEY_Device_InstanceId) ?? string.Empty; }
        }

        private string GetString(PROPERTYKEY key)
        {
            IPropertyStore propertyStore = this.propertyStore;
            PROPVARIANT value;
            if (propertyStore == null || propertyStore.GetValue(ref key, out value) != 0)
                return null;
            try
            {
                return value.DataType == VarEnum.VT_LPWSTR ? (string) value.Value : null;
            }
            finally
            {
                try
                {
                    value.Clear();
                }
                catch (DllNotFoundException)
                {
                    // ole32 exists on Windows only.
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && this.propertyStore != null)
            {
                ComObject.Release(this.propertyStore);
                this.propertyStore = null;
            }
        }

        ~CorePropertyStore()
        {
            Dispose(false);
        }
    }
}
