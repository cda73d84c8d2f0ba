/*
 * Status codes and a serializable record for one folder scan, plus project status, project stage
 * and file status enums. CScanResult holds counts, fingerprints, hashes and timestamps, with no
 * logic of its own.
 */
using System;
using System.Collections.Generic;

namespace Dratavo.Radium.Addons.Migration.ModelsV5
{
    /// <summary>
    /// Values start at 1, so the default 0 of this type matches no named member.
    /// </summary>
    public enum EScanResultStatus
    {
        Success = 1,
        DirectoryNotFound = 2,
        EmptyDirectory = 3,
        SecurityException = 4,
        UnknownException = 5
    }

    [Serializable]
    internal class CScanResult
    {
        public int FileCount { get; set; }
        public string Foldername { get; set; }
        public long Fingerprint { get; set; }
        public int SectionID { get; set; }
        public long FileDateHash { get; set; }
        /// <summary>
        /// Left null on a new object, because nothing here creates the list.
        /// </summary>
        public List<long> IndividualFingerprints { get; set; }
        public EScanResultStatus Status { get; set; }
        public DateTime Timestamp { get; set; }
        public DateTime LastWriteTimeUtc { get; set; }
        public DateTime QueryTimestamp { get; set; }
    }

    /// <summary>
    /// This enum and the two after it also number from 1 without gaps, so the default 0 names no
    /// member in any of them.
    /// </summary>
    internal enum EProjectStatus
    {
        Normal = 1,
        Hidden = 2,
        Deleted = 3,
    }

    internal enum EProjectStage
    {
        Alpha = 1,
        Beta = 2,
        Deleted = 3,
        Inactive = 4,
        Mature = 5,
        Planning = 6,
        Release = 7,
        Abandoned = 8,
    }

    internal enum EFileStatus
    {
        Normal = 1,
        SemiNormal = 2,
        Reported = 3,
        Malformed = 4,
        Locked = 5,
        InvalidLayout = 6,
        Hidden = 7,
        NeedsApproval = 8,
        Deleted = 9,
        UnderReview = 10,
        MalwareDetected = 11,
        WaitingOnProject = 12,
        ClientOnly = 13,
    }
}
