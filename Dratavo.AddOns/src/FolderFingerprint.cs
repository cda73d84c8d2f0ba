/*
 * Pairs a folder name with a list of fingerprint values as a data contract. The constructor sets
 * nothing, so both members stay null until assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dratavo.AddOns
{
    [DataContract]
    public class FolderFingerprint
    {
        [DataMember]
        public String Foldername { get; set; }

        [DataMember]
        public List<long> Fingerprints { get; set; }

        public FolderFingerprint()
        {
        }
    }
}
