/*
 * Records one fingerprint value together with the add-on id, the file id and the folder it belongs
 * to.
 */
using System;
using System.Runtime.Serialization;

namespace Dratavo.AddOns
{
    [DataContract(Namespace = "Dratavo.AddOns")]
    public class IndividualFileFingerprint
    {
        public Int32 AddOnId { get; set; }

        public Int32 FileId { get; set; }

        public long Fingerprint { get; set; }

        public String Folder { get; set; }

        public IndividualFileFingerprint(Int32 pAddOnId, Int32 pFileId, long pFingerprint, String pFolder)
        {
            this.AddOnId = pAddOnId;
            this.FileId = pFileId;
            this.Fingerprint = pFingerprint;
            // Lowercasing with the invariant culture gives Interface and interface the same stored
            // folder, and a null pFolder throws NullReferenceException here.
            this.Folder = pFolder.ToLowerInvariant();
        }
    }
}
