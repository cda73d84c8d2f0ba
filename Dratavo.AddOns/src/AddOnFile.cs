using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dratavo.AddOns
{
    [Serializable]
    [DataContract(Namespace = "Dratavo.AddOns")]
    public class AddOnFile
    {
        /// <summary>
        /// fingerprints of every file in the package.
        /// </summary>
        [DataMember]
        public List<long> Fingerprints { get; set; }

        /// <summary>
        /// key is the top-level folder name, value its sorted fingerprints (FuzzyMatch binary searches them).
        /// </summary>
        [DataMember]
        public Dictionary<String, List<long>> FolderFingerprints { get; set; }

        public AddOnFile()
        {
            this.Fingerprints = new List<long>();
            this.FolderFingerprints = new Dictionary<String, List<long>>(StringComparer.OrdinalIgnoreCase);
        }
    }
}
