/*
 * Maps readable names to the four-character property codes of audio devices, each stored as a
 * UInt32 in a public static field. A static constructor fills every field once, mostly by passing
 * a four-character string literal to CoreAudioCommon.FOURCC and in five cases by copying a code
 * AudioObject already holds. Because the class declares an explicit static constructor, the
 * runtime runs it once, just before the first read of any field, so callers need no setup call.
 * Several fields end up holding the same number, so a code cannot always be mapped back to one
 * name.
 */
using System;

namespace EvtaZa.MacAudio
{
    /// <summary>
    /// The class is static and holds only fields and their initialiser, so it is never
    /// instantiated. Callers read a field such as AudioDevice.kAudioDevicePropertyMute and hand the
    /// number to whatever query takes a property code. The fields are static fields, not constants,
    /// so they cannot be used as case labels in a C# switch; code that must tell incoming codes
    /// apart has to compare them with == or Equals.
    /// </summary>
    public static class AudioDevice
    {
        /// <summary>
        /// Every field starts at zero and gets its real value in the static constructor below. Any
        /// read of a field triggers that constructor first, so ordinary access never sees the zero.
        /// </summary>
        public static UInt32 kAudioDevicePropertyJackIsConnected;
        public static UInt32 kAudioDevicePropertyVolumeScalar;
        public static UInt32 kAudioDevicePropertyVolumeDecibels;
        public static UInt32 kAudioDevicePropertyVolumeRangeDecibels;
        public static UInt32 kAudioDevicePropertyVolumeScalarToDecibels;
        public static UInt32 kAudioDevicePropertyVolumeDecibelsToScalar;
        public static UInt32 kAudioDevicePropertyStereoPan;
        public static UInt32 kAudioDevicePropertyStereoPanChannels;
        public static UInt32 kAudioDevicePropertyMute;
        public static UInt32 kAudioDevicePropertySolo;
        public static UInt32 kAudioDevicePropertyPhantomPower;
        public static UInt32 kAudioDevicePropertyPhaseInvert;
        public static UInt32 kAudioDevicePropertyClipLight;
        public static UInt32 kAudioDevicePropertyTalkback;
        public static UInt32 kAudioDevicePropertyListenback;
        public static UInt32 kAudioDevicePropertyDataSource;
        public static UInt32 kAudioDevicePropertyDataSources;
        /// <summary>
        /// Holds the same code as kAudioDevicePropertyDataSourceNameForID further down, so the two
        /// compare equal. A chain of equality tests that checks both will always take whichever
        /// comes first.
        /// </summary>
        public static UInt32 kAudioDevicePropertyDataSourceNameForIDCFString;
        public static UInt32 kAudioDevicePropertyDataSourceKindForID;
        public static UInt32 kAudioDevicePropertyClockSource;
        public static UInt32 kAudioDevicePropertyClockSources;
        public static UInt32 kAudioDevicePropertyClockSourceNameForIDCFString;
        public static UInt32 kAudioDevicePropertyClockSourceKindForID;
        public static UInt32 kAudioDevicePropertyPlayThru;
        public static UInt32 kAudioDevicePropertyPlayThruSolo;
        public static UInt32 kAudioDevicePropertyPlayThruVolumeScalar;
        public static UInt32 kAudioDevicePropertyPlayThruVolumeDecibels;
        public static UInt32 kAudioDevicePropertyPlayThruVolumeRangeDecibels;
        public static UInt32 kAudioDevicePropertyPlayThruVolumeScalarToDecibels;
        public static UInt32 kAudioDevicePropertyPlayThruVolumeDecibelsToScalar;
        public static UInt32 kAudioDevicePropertyPlayThruStereoPan;
        public static UInt32 kAudioDevicePropertyPlayThruStereoPanChannels;
        public static UInt32 kAudioDevicePropertyPlayThruDestination;
        public static UInt32 kAudioDevicePropertyPlayThruDestinations;
        public static UInt32 kAudioDevicePropertyPlayThruDestinationNameForIDCFString;
        /// <summary>
        /// These three fields and the three high-pass filter fields after them follow one naming
        /// pattern: a single setting, a plural list of settings, and a name lookup for an ID. Each
        /// pattern gets its own code in the constructor.
        /// </summary>
        public static UInt32 kAudioDevicePropertyChannelNominalLineLevel;
        public static UInt32 kAudioDevicePropertyChannelNominalLineLevels;
        public static UInt32 kAudioDevicePropertyChannelNominalLineLevelNameForIDCFString;
        public static UInt32 kAudioDevicePropertyHighPassFilterSetting;
        public static UInt32 kAudioDevicePropertyHighPassFilterSettings;
        public static UInt32 kAudioDevicePropertyHighPassFilterSettingNameForIDCFString;
        public static UInt32 kAudioDevicePropertySubVolumeScalar;
        public static UInt32 kAudioDevicePropertySubVolumeDecibels;
        public static UInt32 kAudioDevicePropertySubVolumeRangeDecibels;
        public static UInt32 kAudioDevicePropertySubVolumeScalarToDecibels;
        public static UInt32 kAudioDevicePropertySubVolumeDecibelsToScalar;
        public static UInt32 kAudioDevicePropertySubMute;
        public static UInt32 kAudioDevicePropertyConfigurationApplication;
        public static UInt32 kAudioDevicePropertyDeviceUID;
        public static UInt32 kAudioDevicePropertyModelUID;
        public static UInt32 kAudioDevicePropertyTransportType;
        public static UInt32 kAudioDevicePropertyRelatedDevices;
        public static UInt32 kAudioDevicePropertyClockDomain;
        public static UInt32 kAudioDevicePropertyDeviceIsAlive;
        public static UInt32 kAudioDevicePropertyDeviceIsRunning;
        public static UInt32 kAudioDevicePropertyDeviceCanBeDefaultDevice;
        public static UInt32 kAudioDevicePropertyDeviceCanBeDefaultSystemDevice;
        public static UInt32 kAudioDevicePropertyLatency;
        public static UInt32 kAudioDevicePropertyStreams;
        /// <summary>
        /// Uses the kAudioObject prefix although it sits in AudioDevice; it is filled by FOURCC
        /// like its neighbours, not copied from AudioObject.
        /// </summary>
        public static UInt32 kAudioObjectPropertyControlList;
        public static UInt32 kAudioDevicePropertySafetyOffset;
        public static UInt32 kAudioDevicePropertyNominalSampleRate;
        public static UInt32 kAudioDevicePropertyAvailableNominalSampleRates;
        public static UInt32 kAudioDevicePropertyIcon;
        public static UInt32 kAudioDevicePropertyIsHidden;
        public static UInt32 kAudioDevicePropertyPreferredChannelsForStereo;
        public static UInt32 kAudioDevicePropertyPreferredChannelLayout;
        public static UInt32 kAudioDevicePropertyDeviceName;
        /// <summary>
        /// Unlike kAudioDevicePropertyDeviceName, this field is not built from a literal: the
        /// constructor copies AudioObject.kAudioObjectPropertyName into it, so the two names hold
        /// separate codes.
        /// </summary>
        public static UInt32 kAudioDevicePropertyDeviceNameCFString;
        public static UInt32 kAudioDevicePropertyDeviceManufacturer;
        public static UInt32 kAudioDevicePropertyDeviceManufacturerCFString;
        public static UInt32 kAudioDevicePropertyRegisterBufferList;
        public static UInt32 kAudioDevicePropertyBufferSize;
        public static UInt32 kAudioDevicePropertyBufferSizeRange;
        public static UInt32 kAudioDevicePropertyChannelName;
        public static UInt32 kAudioDevicePropertyChannelNameCFString;
        public static UInt32 kAudioDevicePropertyChannelCategoryName;
        public static UInt32 kAudioDevicePropertyChannelCategoryNameCFString;
        public static UInt32 kAudioDevicePropertyChannelNumberName;
        public static UInt32 kAudioDevicePropertyChannelNumberNameCFString;
        public static UInt32 kAudioDevicePropertySupportsMixing;
        public static UInt32 kAudioDevicePropertyStreamFormat;
        public static UInt32 kAudioDevicePropertyStreamFormats;
        public static UInt32 kAudioDevicePropertyStreamFormatSupported;
        public static UInt32 kAudioDevicePropertyStreamFormatMatch;
        /// <summary>
        /// This field and the four ...NameForID fields after it are given the same strings as the
        /// matching ...NameForIDCFString fields above, so each of the five pairs compares equal.
        /// </summary>
        public static UInt32 kAudioDevicePropertyDataSourceNameForID;
        public static UInt32 kAudioDevicePropertyClockSourceNameForID;
        public static UInt32 kAudioDevicePropertyPlayThruDestinationNameForID;
        public static UInt32 kAudioDevicePropertyChannelNominalLineLevelNameForID;
        public static UInt32 kAudioDevicePropertyHighPassFilterSettingNameForID;
        public static UInt32 kAudioDevicePropertyPlugIn;
        public static UInt32 kAudioDevicePropertyDeviceHasChanged;
        public static UInt32 kAudioDevicePropertyDeviceIsRunningSomewhere;
        public static UInt32 kAudioDeviceProcessorOverload;
        public static UInt32 kAudioDevicePropertyIOStoppedAbnormally;
        public static UInt32 kAudioDevicePropertyHogMode;
        public static UInt32 kAudioDevicePropertyBufferFrameSize;
        public static UInt32 kAudioDevicePropertyBufferFrameSizeRange;
        public static UInt32 kAudioDevicePropertyUsesVariableBufferFrameSizes;
        public static UInt32 kAudioDevicePropertyIOCycleUsage;
        public static UInt32 kAudioDevicePropertyStreamConfiguration;
        public static UInt32 kAudioDevicePropertyIOProcStreamUsage;
        /// <summary>
        /// Last field; the constructor assigns it last as well, so its assignments run in the same
        /// order as these declarations.
        /// </summary>
        public static UInt32 kAudioDevicePropertyActualSampleRate;

        /// <summary>
        /// Runs once, on first access to any field, and assigns all of them in one pass. If
        /// CoreAudioCommon.FOURCC or the initialisation of AudioObject throws here, the runtime
        /// reports a TypeInitializationException on that first access and on every later access to
        /// this class, since a failed static constructor is not retried.
        /// </summary>
        static AudioDevice()
        { 
            // Each literal has exactly four characters. How FOURCC turns them into a UInt32 is
            // decided by CoreAudioCommon, so every field here shares that one conversion.
            kAudioDevicePropertyJackIsConnected = CoreAudioCommon.FOURCC("jack");
            kAudioDevicePropertyVolumeScalar = CoreAudioCommon.FOURCC("volm");
            kAudioDevicePropertyVolumeDecibels = CoreAudioCommon.FOURCC("vold");
            // Punctuation such as '-' and '#' counts as an ordinary character of the code.
            // Removing or replacing it would give a different code.
            kAudioDevicePropertyVolumeRangeDecibels = CoreAudioCommon.FOURCC("vdb-");
            // The trailing space is the fourth character. Trimming it would pass a three-character
            // string to FOURCC, which would change the result.
            kAudioDevicePropertyVolumeScalarToDecibels = CoreAudioCommon.FOURCC("v2d ");
            kAudioDevicePropertyVolumeDecibelsToScalar = CoreAudioCommon.FOURCC("d2v ");
            kAudioDevicePropertyStereoPan = CoreAudioCommon.FOURCC("span");
            kAudioDevicePropertyStereoPanChannels = CoreAudioCommon.FOURCC("spn#");
            kAudioDevicePropertyMute = CoreAudioCommon.FOURCC("mute");
            kAudioDevicePropertySolo = CoreAudioCommon.FOURCC("solo");
            kAudioDevicePropertyPhantomPower = CoreAudioCommon.FOURCC("phan");
            kAudioDevicePropertyPhaseInvert = CoreAudioCommon.FOURCC("phsi");
            kAudioDevicePropertyClipLight = CoreAudioCommon.FOURCC("clip");
            kAudioDevicePropertyTalkback = CoreAudioCommon.FOURCC("talb");
            kAudioDevicePropertyListenback = CoreAudioCommon.FOURCC("lsnb");
            kAudioDevicePropertyDataSource = CoreAudioCommon.FOURCC("ssrc");
            kAudioDevicePropertyDataSources = CoreAudioCommon.FOURCC("ssc#");
            kAudioDevicePropertyDataSourceNameForIDCFString = CoreAudioCommon.FOURCC("lscn");
            kAudioDevicePropertyDataSourceKindForID = CoreAudioCommon.FOURCC("lskd");
            kAudioDevicePropertyClockSource = CoreAudioCommon.FOURCC("csrc");
            kAudioDevicePropertyClockSources = CoreAudioCommon.FOURCC("csc#");
            kAudioDevicePropertyClockSourceNameForIDCFString = CoreAudioCommon.FOURCC("cscn");
            kAudioDevicePropertyClockSourceKindForID = CoreAudioCommon.FOURCC("cskd");
            kAudioDevicePropertyPlayThru = CoreAudioCommon.FOURCC("thru");
            kAudioDevicePropertyPlayThruSolo = CoreAudioCommon.FOURCC("thrs");
            kAudioDevicePropertyPlayThruVolumeScalar = CoreAudioCommon.FOURCC("thrm");
            kAudioDevicePropertyPlayThruVolumeDecibels = CoreAudioCommon.FOURCC("thrd");
            kAudioDevicePropertyPlayThruVolumeRangeDecibels = CoreAudioCommon.FOURCC("thd-");
            // These two literals are assigned as written. A change to either one changes only the
            // number stored in that field.
            kAudioDevicePropertyPlayThruVolumeScalarToDecibels = CoreAudioCommon.FOURCC("mv2d");
            kAudioDevicePropertyPlayThruVolumeDecibelsToScalar = CoreAudioCommon.FOURCC("mv2s");
            kAudioDevicePropertyPlayThruStereoPan = CoreAudioCommon.FOURCC("thrp");
            kAudioDevicePropertyPlayThruStereoPanChannels = CoreAudioCommon.FOURCC("tpn#");
            kAudioDevicePropertyPlayThruDestination = CoreAudioCommon.FOURCC("thr#");
            kAudioDevicePropertyPlayThruDestinations = CoreAudioCommon.FOURCC("tds#");
            kAudioDevicePropertyPlayThruDestinationNameForIDCFString = CoreAudioCommon.FOURCC("tdcn");
            kAudioDevicePropertyChannelNominalLineLevel = CoreAudioCommon.FOURCC("nlvl");
            kAudioDevicePropertyChannelNominalLineLevels = CoreAudioCommon.FOURCC("nlv#");
            kAudioDevicePropertyChannelNominalLineLevelNameForIDCFString = CoreAudioCommon.FOURCC("nlcn");
            kAudioDevicePropertyHighPassFilterSetting = CoreAudioCommon.FOURCC("hipf");
            kAudioDevicePropertyHighPassFilterSettings = CoreAudioCommon.FOURCC("hif#");
            kAudioDevicePropertyHighPassFilterSettingNameForIDCFString = CoreAudioCommon.FOURCC("hicn");
            // Starts the sub-volume group, whose codes run from "svlm" to "smut" and mirror the
            // order of the main volume group.
            kAudioDevicePropertySubVolumeScalar = CoreAudioCommon.FOURCC("svlm"); 
            kAudioDevicePropertySubVolumeDecibels = CoreAudioCommon.FOURCC("svld"); 
            kAudioDevicePropertySubVolumeRangeDecibels = CoreAudioCommon.FOURCC("svd-"); 
            kAudioDevicePropertySubVolumeScalarToDecibels = CoreAudioCommon.FOURCC("sv2d"); 
            kAudioDevicePropertySubVolumeDecibelsToScalar = CoreAudioCommon.FOURCC("sd2v"); 
            kAudioDevicePropertySubMute = CoreAudioCommon.FOURCC("smut"); 
            kAudioDevicePropertyConfigurationApplication = CoreAudioCommon.FOURCC("capp"); 
            // The trailing space keeps this code at four characters, the same as in "v2d " and
            // "d2v " above.
            kAudioDevicePropertyDeviceUID = CoreAudioCommon.FOURCC("uid "); 
            kAudioDevicePropertyModelUID = CoreAudioCommon.FOURCC("muid"); 
            kAudioDevicePropertyTransportType = CoreAudioCommon.FOURCC("tran"); 
            kAudioDevicePropertyRelatedDevices = CoreAudioCommon.FOURCC("akin"); 
            kAudioDevicePropertyClockDomain = CoreAudioCommon.FOURCC("clkd"); 
            kAudioDevicePropertyDeviceIsAlive = CoreAudioCommon.FOURCC("livn"); 
            kAudioDevicePropertyDeviceIsRunning = CoreAudioCommon.FOURCC("goin"); 
            kAudioDevicePropertyDeviceCanBeDefaultDevice = CoreAudioCommon.FOURCC("dflt"); 
            kAudioDevicePropertyDeviceCanBeDefaultSystemDevice = CoreAudioCommon.FOURCC("sflt"); 
            kAudioDevicePropertyLatency = CoreAudioCommon.FOURCC("ltnc"); 
            kAudioDevicePropertyStreams = CoreAudioCommon.FOURCC("stm#"); 
            kAudioObjectPropertyControlList = CoreAudioCommon.FOURCC("ctrl"); 
            kAudioDevicePropertySafetyOffset = CoreAudioCommon.FOURCC("saft"); 
            kAudioDevicePropertyNominalSampleRate = CoreAudioCommon.FOURCC("nsrt"); 
            kAudioDevicePropertyAvailableNominalSampleRates = CoreAudioCommon.FOURCC("nsr#"); 
            kAudioDevicePropertyIcon = CoreAudioCommon.FOURCC("icon"); 
            kAudioDevicePropertyIsHidden = CoreAudioCommon.FOURCC("hidn"); 
            kAudioDevicePropertyPreferredChannelsForStereo = CoreAudioCommon.FOURCC("dch2"); 
            kAudioDevicePropertyPreferredChannelLayout = CoreAudioCommon.FOURCC("srnd"); 
            kAudioDevicePropertyDeviceName = CoreAudioCommon.FOURCC("name"); 
            // Copies the current value of AudioObject's field instead of calling FOURCC. Reading
            // AudioObject here runs its own static initialisation first, so AudioObject must be
            // usable before this constructor finishes. UInt32 is a value type, so this field keeps
            // the number it received and does not follow any later change to AudioObject's field.
            kAudioDevicePropertyDeviceNameCFString = AudioObject.kAudioObjectPropertyName; 
            kAudioDevicePropertyDeviceManufacturer = CoreAudioCommon.FOURCC("lmak"); 
            // Like the device-name copy above, this takes the manufacturer code from AudioObject.
            // The older kAudioDevicePropertyDeviceManufacturer keeps its own literal.
            kAudioDevicePropertyDeviceManufacturerCFString = AudioObject.kAudioObjectPropertyManufacturer; 
            kAudioDevicePropertyRegisterBufferList = CoreAudioCommon.FOURCC("rbuf"); 
            kAudioDevicePropertyBufferSize = CoreAudioCommon.FOURCC("bsiz"); 
            // The '#' sits in the third position here, not at the end as in most list codes such
            // as "nsr#" or "stm#".
            kAudioDevicePropertyBufferSizeRange = CoreAudioCommon.FOURCC("bs#r"); 
            kAudioDevicePropertyChannelName = CoreAudioCommon.FOURCC("chnm"); 
            // This and the two channel-name assignments after it also copy values from
            // AudioObject, giving five copied fields in all.
            kAudioDevicePropertyChannelNameCFString = AudioObject.kAudioObjectPropertyElementName; 
            kAudioDevicePropertyChannelCategoryName = CoreAudioCommon.FOURCC("ccat"); 
            kAudioDevicePropertyChannelCategoryNameCFString = AudioObject.kAudioObjectPropertyElementCategoryName; 
            kAudioDevicePropertyChannelNumberName = CoreAudioCommon.FOURCC("cnum"); 
            kAudioDevicePropertyChannelNumberNameCFString = AudioObject.kAudioObjectPropertyElementNumberName; 
            // Another code whose fourth character is a space.
            kAudioDevicePropertySupportsMixing = CoreAudioCommon.FOURCC("mix "); 
            kAudioDevicePropertyStreamFormat = CoreAudioCommon.FOURCC("sdfm"); 
            kAudioDevicePropertyStreamFormats = CoreAudioCommon.FOURCC("sfm#"); 
            // Also ends in a space; "sfsm" on the next line is a separate four-letter code, so
            // dropping the space would not make the two codes the same.
            kAudioDevicePropertyStreamFormatSupported = CoreAudioCommon.FOURCC("sfs "); 
            kAudioDevicePropertyStreamFormatMatch = CoreAudioCommon.FOURCC("sfsm"); 
            // Repeats the literal already given to
            // kAudioDevicePropertyDataSourceNameForIDCFString. The next four lines do the same for
            // the clock source, play-through destination, line level and high-pass filter name
            // fields, so the five pairs hold identical numbers.
            kAudioDevicePropertyDataSourceNameForID = CoreAudioCommon.FOURCC("lscn"); 
            kAudioDevicePropertyClockSourceNameForID = CoreAudioCommon.FOURCC("cscn"); 
            kAudioDevicePropertyPlayThruDestinationNameForID = CoreAudioCommon.FOURCC("tdcn"); 
            kAudioDevicePropertyChannelNominalLineLevelNameForID = CoreAudioCommon.FOURCC("nlcn"); 
            kAudioDevicePropertyHighPassFilterSettingNameForID = CoreAudioCommon.FOURCC("hicn"); 
            kAudioDevicePropertyPlugIn = CoreAudioCommon.FOURCC("plug"); 
            kAudioDevicePropertyDeviceHasChanged = CoreAudioCommon.FOURCC("diff"); 
            kAudioDevicePropertyDeviceIsRunningSomewhere = CoreAudioCommon.FOURCC("gone"); 
            kAudioDeviceProcessorOverload = CoreAudioCommon.FOURCC("over"); 
            kAudioDevicePropertyIOStoppedAbnormally = CoreAudioCommon.FOURCC("stpd"); 
            kAudioDevicePropertyHogMode = CoreAudioCommon.FOURCC("oink"); 
            // Starts the codes for buffer frame size, its range and variable frame sizes. They are
            // separate from "bsiz" and "bs#r" assigned above.
            kAudioDevicePropertyBufferFrameSize = CoreAudioCommon.FOURCC("fsiz"); 
            kAudioDevicePropertyBufferFrameSizeRange = CoreAudioCommon.FOURCC("fsz#"); 
            kAudioDevicePropertyUsesVariableBufferFrameSizes = CoreAudioCommon.FOURCC("vfsz"); 
            kAudioDevicePropertyIOCycleUsage = CoreAudioCommon.FOURCC("ncyc"); 
            kAudioDevicePropertyStreamConfiguration = CoreAudioCommon.FOURCC("slay"); 
            kAudioDevicePropertyIOProcStreamUsage = CoreAudioCommon.FOURCC("suse"); 
            // Final assignment. After this line every field of the class holds a value derived
            // from its literal or copied from AudioObject.
            kAudioDevicePropertyActualSampleRate = CoreAudioCommon.FOURCC("asrt");
        }
    }
}
