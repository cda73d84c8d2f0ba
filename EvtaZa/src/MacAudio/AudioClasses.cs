/*
 * Holds Core Audio property selector codes as UInt32 values in two static classes. One class
 * covers hardware-wide properties and the other covers properties of individual audio objects.
 * Each class fills its fields once, in a static constructor, by passing a four-character string to
 * CoreAudioCommon.FOURCC. The runtime runs that constructor before any field of the class is first
 * read, so callers need no setup step. Callers read the fields directly, for example to pick which
 * property to query.
 */
using System;

namespace EvtaZa.MacAudio
{
    /// <summary>
    /// Selectors for system-wide hardware properties such as the device list, the default devices
    /// and plug-ins.
    /// </summary>
    public static class AudioSystemObject
    {
        /// <summary>
        /// The fields below have no initializers, so each one stays zero until this constructor
        /// runs. The runtime triggers it on the first access to any member, so a reader never sees
        /// the zero values.
        /// </summary>
        static AudioSystemObject()
        {
            //  properties

            kAudioHardwarePropertyDevices = CoreAudioCommon.FOURCC("dev#");
            // Each argument is exactly four characters, and a trailing space counts as one of
            // them. "dIn " and "dOut" are therefore both four long, and dropping the space would
            // pass a three-character string.
            kAudioHardwarePropertyDefaultInputDevice = CoreAudioCommon.FOURCC("dIn ");
            kAudioHardwarePropertyDefaultOutputDevice = CoreAudioCommon.FOURCC("dOut");
            kAudioHardwarePropertyDefaultSystemOutputDevice = CoreAudioCommon.FOURCC("sOut");
            kAudioHardwarePropertyTranslateUIDToDevice = CoreAudioCommon.FOURCC("uidd");
            kAudioHardwarePropertyMixStereoToMono = CoreAudioCommon.FOURCC("stmo");
            kAudioHardwarePropertyPlugInList = CoreAudioCommon.FOURCC("plg#");
            kAudioHardwarePropertyTranslateBundleIDToPlugIn = CoreAudioCommon.FOURCC("bidp");
            kAudioHardwarePropertyTransportManagerList = CoreAudioCommon.FOURCC("tmg#");
            kAudioHardwarePropertyTranslateBundleIDToTransportManager = CoreAudioCommon.FOURCC("bidt");
            kAudioHardwarePropertyBoxList = CoreAudioCommon.FOURCC("box#");
            kAudioHardwarePropertyTranslateUIDToBox = CoreAudioCommon.FOURCC("uidb");
            kAudioHardwarePropertyProcessIsMaster = CoreAudioCommon.FOURCC("mast");
            kAudioHardwarePropertyIsInitingOrExiting = CoreAudioCommon.FOURCC("inot");
            kAudioHardwarePropertyUserIDChanged = CoreAudioCommon.FOURCC("euid");
            kAudioHardwarePropertyProcessIsAudible = CoreAudioCommon.FOURCC("pmut");
            kAudioHardwarePropertySleepingIsAllowed = CoreAudioCommon.FOURCC("slep");
            kAudioHardwarePropertyUnloadingIsAllowed = CoreAudioCommon.FOURCC("unld");
            kAudioHardwarePropertyHogModeIsAllowed = CoreAudioCommon.FOURCC("hogr");
            kAudioHardwarePropertyUserSessionIsActiveOrHeadless = CoreAudioCommon.FOURCC("user");
            kAudioHardwarePropertyServiceRestarted = CoreAudioCommon.FOURCC("srst");
            kAudioHardwarePropertyPowerHint = CoreAudioCommon.FOURCC("powh");
        }

        /// <summary>
        /// These are public static fields, not constants or readonly fields, so their values come
        /// from the static constructor at run time. Any code can assign them afterwards, and later
        /// readers would then see the new value.
        /// </summary>
        public static UInt32 kAudioHardwarePropertyDevices;
        public static UInt32 kAudioHardwarePropertyDefaultInputDevice;
        public static UInt32 kAudioHardwarePropertyDefaultOutputDevice;
        public static UInt32 kAudioHardwarePropertyDefaultSystemOutputDevice;
        public static UInt32 kAudioHardwarePropertyTranslateUIDToDevice;
        public static UInt32 kAudioHardwarePropertyMixStereoToMono;
        public static UInt32 kAudioHardwarePropertyPlugInList;
        public static UInt32 kAudioHardwarePropertyTranslateBundleIDToPlugIn;
        public static UInt32 kAudioHardwarePropertyTransportManagerList;
        public static UInt32 kAudioHardwarePropertyTranslateBundleIDToTransportManager;
        public static UInt32 kAudioHardwarePropertyBoxList;
        public static UInt32 kAudioHardwarePropertyTranslateUIDToBox;
        public static UInt32 kAudioHardwarePropertyProcessIsMaster;
        public static UInt32 kAudioHardwarePropertyIsInitingOrExiting;
        public static UInt32 kAudioHardwarePropertyUserIDChanged;
        public static UInt32 kAudioHardwarePropertyProcessIsAudible;
        public static UInt32 kAudioHardwarePropertySleepingIsAllowed;
        public static UInt32 kAudioHardwarePropertyUnloadingIsAllowed;
        public static UInt32 kAudioHardwarePropertyHogModeIsAllowed;
        public static UInt32 kAudioHardwarePropertyUserSessionIsActiveOrHeadless;
        public static UInt32 kAudioHardwarePropertyServiceRestarted;
        public static UInt32 kAudioHardwarePropertyPowerHint;
    }

    /// <summary>
    /// Selectors for properties that apply to any audio object, such as its class, owner, names,
    /// owned objects and identification details.
    /// </summary>
    public static class AudioObject
    {
        /// <summary>
        /// This constructor follows the same pattern as the one above: every field is zero until it
        /// runs on the first access to the class.
        /// </summary>
        static AudioObject()
        {
            kAudioObjectPropertyBaseClass = CoreAudioCommon.FOURCC("bcls");
            kAudioObjectPropertyClass = CoreAudioCommon.FOURCC("clas");
            kAudioObjectPropertyOwner = CoreAudioCommon.FOURCC("stdv");
            kAudioObjectPropertyName = CoreAudioCommon.FOURCC("lnam");
            kAudioObjectPropertyModelName = CoreAudioCommon.FOURCC("lmod");
            kAudioObjectPropertyManufacturer = CoreAudioCommon.FOURCC("lmak");
            kAudioObjectPropertyElementName = CoreAudioCommon.FOURCC("lchn");
            // "lct " and "lcn " each end in a space that makes up the fourth character, so keep
            // the spaces when editing these strings.
            kAudioObjectPropertyElementCategoryName = CoreAudioCommon.FOURCC("lct ");
            kAudioObjectPropertyElementNumberName = CoreAudioCommon.FOURCC("lcn ");
            kAudioObjectPropertyOwnedObjects = CoreAudioCommon.FOURCC("ownd");
            kAudioObjectPropertyIdentify = CoreAudioCommon.FOURCC("iden");
            kAudioObjectPropertySerialNumber = CoreAudioCommon.FOURCC("snum");
            kAudioObjectPropertyFirmwareVersion = CoreAudioCommon.FOURCC("fwvn");
        }

        /// <summary>
        /// These selectors are filled in by the static constructor above and can be reassigned,
        /// because none of them is readonly.
        /// </summary>
        public static UInt32 kAudioObjectPropertyBaseClass;
        public static UInt32 kAudioObjectPropertyClass;
        public static UInt32 kAudioObjectPropertyOwner;
        public static UInt32 kAudioObjectPropertyName;
        public static UInt32 kAudioObjectPropertyModelName;
        public static UInt32 kAudioObjectPropertyManufacturer;
        public static UInt32 kAudioObjectPropertyElementName;
        public static UInt32 kAudioObjectPropertyElementCategoryName;
        public static UInt32 kAudioObjectPropertyElementNumberName;
        public static UInt32 kAudioObjectPropertyOwnedObjects;
        public static UInt32 kAudioObjectPropertyIdentify;
        public static UInt32 kAudioObjectPropertySerialNumber;
        public static UInt32 kAudioObjectPropertyFirmwareVersion;
    }
}
