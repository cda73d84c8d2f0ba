using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Dratavo.AddOns
{
    [DataContract(Namespace = "Dratavo.AddOns")]
    public class FingerprintMatchResult
    {
        /// <summary>
        /// True os the request was able to complete with the remote server, this is ONLY valid for the FingerprintMatchRequest version of this.
        /// If the client downloaded the cache, this value is meaningless because the request is complete.  So if the client downloaded the file
        /// the cache is already built.
        /// </summary>
        [DataMember]
        public bool IsCacheBuilt { get; set; }
        /// <summary>
        /// Exact (or perfect) matches found.
        /// </summary>
        [DataMember]
        public List<FingerprintMatch> ExactMatches { get; set; }
        /// <summary>
        /// all the fingerprints that are exact matches
        /// </summary>
        public List<long> ExactFingerprints { get; set; }
        /// <summary>
        /// partial (or sub sets) matches found.
        /// </summary>
        [DataMember]
        public List<FingerprintMatch> PartialMatches { get; set; }
        /// <summary>
        /// key is the dratavo project Id.
        /// </summary>
        public Dictionary<Int32, List<long>> PartialMatchFingerprints { get; set; }
        /// <summary>
        /// original fingerprints submitted.
        /// </summary>
        public List<long> InstalledFingerprints { get; set; }

        private bool IsUnmatched(long fingerprint)
        {
            return !ExactFingerprints.Contains(fingerprint);
        }

        /// <summary>
        /// returns a list of fingerprints that aren't matched and are to be installed
        /// </summary>
        public List<long> UnmatchedFingerprints
        {
            get
            {
                return this.InstalledFingerprints.FindAll(IsUnmatched);
            }
        }

        public FingerprintMatchResult()
        {
            this.InstalledFingerprints = new List<long>();
            this.ExactMatches = new List<FingerprintMatch>();
            this.PartialMatches = new List<FingerprintMatch>();
            this.ExactFingerprints = new List<long>();
            this.PartialMatchFingerprints = new Dictionary<int, List<long>>();
        }
    }
}
