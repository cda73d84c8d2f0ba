/*
 * Holds the codes that identify how an audio device is attached, such as built-in, USB, Bluetooth
 * or HDMI. They are compared against a transport-type value read from the hardware layer. Every
 * code except the unknown one is packed from four characters by CoreAudioCommon.FOURCC when the
 * class is first used.
 */
namespace EvtaZa.MacAudio
{
    public static class Transport
    {
        /*!	@defined Audio Device Transport Types
			@abstract Audio device transport types
			@discussion Constants with which to identify the underlying transport types of an AudioDevice
		*/
        public static uint kAudioDeviceTransportTypeUnknown = 0;
        public static uint kAudioDeviceTransportTypeBuiltIn = CoreAudioCommon.FOURCC("bltn");
        public static uint kAudioDeviceTransportTypeAggregate = CoreAudioCommon.FOURCC("grup");
        public static uint kAudioDeviceTransportTypeAutoAggregate = CoreAudioCommon.FOURCC("grpa");
        public static uint kAudioDeviceTransportTypeVirtual = CoreAudioCommon.FOURCC("virt");
        /// <summary>
        /// The trailing space in "pci " and "usb " is part of the four characters and changes the
        /// packed value.
        /// </summary>
        public static uint kAudioDeviceTransportTypePCI = CoreAudioCommon.FOURCC("pci ");
        public static uint kAudioDeviceTransportTypeUSB = CoreAudioCommon.FOURCC("usb ");
        /// <summary>
        /// Characters pack big-endian: "1394" becomes 0x31333934.
        /// </summary>
        public static uint kAudioDeviceTransportTypeFireWire = CoreAudioCommon.FOURCC("1394");
        public static uint kAudioDeviceTransportTypeBluetooth = CoreAudioCommon.FOURCC("blue");
        public static uint kAudioDeviceTransportTypeHDMI = CoreAudioCommon.FOURCC("hdmi");
        public static uint kAudioDeviceTransportTypeDisplayPort = CoreAudioCommon.FOURCC("dprt");
        public static uint kAudioDeviceTransportTypeAirPlay = CoreAudioCommon.FOURCC("airp");
        public static uint kAudioDeviceTransportTypeAVB = CoreAudioCommon.FOURCC("eavb");
        public static uint kAudioDeviceTransportTypeThunderbolt = CoreAudioCommon.FOURCC("thun");
    }
}
