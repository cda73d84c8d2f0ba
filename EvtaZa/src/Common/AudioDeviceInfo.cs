/*
 * Describes one audio input or output device as a serializable value: identity strings, display
 * titles, format, fingerprint, and the kind, state, role and flow enumerations. The setters are
 * internal, so instances are filled in inside the assembly and only read elsewhere. Two instances
 * are equal only when every property matches. The hash uses the fingerprint alone, which stays
 * consistent because equal objects always share a fingerprint.
 */
using System;
using Dratavo.Common;
using EvtaZa.Common.Properties;

namespace EvtaZa.Common
{
    // -----------------------------------------------------------------------

    /// <summary>
    /// This structure contains information about each audio input/output device on the users system
    /// </summary>
    [Serializable]
    public class AudioDeviceInfo
        : IEquatable<AudioDeviceInfo>
    {
        // =======================================================================
        /// <summary>
        /// GUID of the audio input device
        /// </summary>
        [MirroredProperty]
        public System.Guid DeviceGuid { get; internal set; }

        // =======================================================================
        /// <summary>
        /// String representing the ID of the audio input device
        /// </summary>
        public String DeviceID { get; internal set; }

        // =======================================================================
        /// <summary>
        /// Name of the audio input device
        /// </summary>
        [MirroredProperty]
        public string Title { get; internal set; }

        // =======================================================================
        /// <summary>
        /// Description of the audio input device
        /// </summary>
        public string EpDeviceTitle { get; internal set; }

        // =======================================================================
        public string Format { get; internal set; }

        // =======================================================================
        public string Fingerprint { get; internal set; }

        // =======================================================================
        public DeviceKind Kind { get; internal set; }

        // =======================================================================
        public DeviceState State { get; internal set; }

        // =======================================================================
        public DeviceRole Role { get; internal set; }

        // =======================================================================
        public DeviceFlow Flow { get; internal set; }

        // =======================================================================
        /// <summary>
        /// Initializes a new instance of the AudioDeviceInfo class.
        /// </summary>
        public AudioDeviceInfo()
        {
            // Every string starts empty rather than null, so Equals can call Equals on each of
            // them without a null check on a freshly built instance.
            DeviceGuid = System.Guid.Empty;
            DeviceID = string.Empty;
            Title = string.Empty;
            EpDeviceTitle = string.Empty;
            Format = string.Empty;
            Fingerprint = string.Empty;
            Kind = DeviceKind.Unknown;
            State = DeviceState.Unknown;
            Role = DeviceRole.Console;
            Flow = DeviceFlow.All;
        }

        /// <summary>
        /// Hashes only Fingerprint. Objects that are equal by the full comparison always have the
        /// same fingerprint, so they land in the same bucket of a dictionary or hash set.
        /// </summary>
        public override int GetHashCode()
        {
            return Fingerprint.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // The as cast turns null or a non-AudioDeviceInfo argument into null, which the typed
            // overload answers with false.
            return Equals(obj as AudioDeviceInfo);
        }

        public bool Equals(AudioDeviceInfo other)
        {
            if (other != null)
            {
                // String properties are compared with string.Equals, which is ordinal and
                // case-sensitive, so titles that differ only in case make two devices unequal.
                return DeviceGuid.Equals(other.DeviceGuid)
                    && DeviceID.Equals(other.DeviceID)
                    && Title.Equals(other.Title)
                    && EpDeviceTitle.Equals(other.EpDeviceTitle)
                    && Format.Equals(other.Format)
                    && Fingerprint.Equals(other.Fingerprint)
                    && Kind == other.Kind
                    && State == other.State
                    && Role == other.Role
                    && Flow == other.Flow;
            }
            return false;
        }

        /// <summary>
        /// Returns Title, which is an empty string for a default-constructed instance.
        /// </summary>
        public override string ToString()
        {
            return this.Title;
        }
    }
}
