using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Dratavo.AddOns
{
    [DataContract(Namespace = "Dratavo.AddOns")]
    public class FingerprintMatch
    {
        /// <summary>
        /// Id of the project, normally referred to as the AddOnId
        /// </summary>
        [DataMember]
        public int Id { get; set; }
        /// <summary>
        /// Dratavo.AddOns.AddOnFile that matched.
        /// </summary>
        [DataMember]
        public AddOnFile File { get; set; }

        [DataMember]
        public List<AddOnFile> LatestFiles { get; set; }

        public FingerprintMatch()
        {
        }

        public FingerprintMatch(AddOn pAddOn, AddOnFile pFile)
        {
            this.Id = pAddOn.Id;
            this.File = pFile;
            this.LatestFiles = pAddOn.LatestFiles;
        }

        /// <summary>
        /// If all the fingerprints in the match exist in the list passed, then it's an exact match to the user's install.
        /// </summary>
        public bool IsExactMatch(List<long> pFingerprints)
        {
            foreach (long fingerprint in this.File.Fingerprints)
            {
                if (!pFingerprints.Contains(fingerprint))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// returns the 'list' of fingerprints from the passed 'list' that match, but aren't an exact match.
        /// </summary>
        public List<long> GetPartialMatchFingerprints(List<long> pFingerprints)
        {
            List<long> fingerprints = new List<long>();
            foreach (long fingerprint in this.File.Fingerprints)
            {
                if (pFingerprints.Contains(fingerprint))
                {
                    fingerprints.Add(fingerprint);
                }
            }
            return fingerprints;
        }
    }
}
