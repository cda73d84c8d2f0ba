/*
 * Data contract for one sync step, an install, a delete or an update of a given add-on and file,
 * with all three values serialized.
 */
using System;
using System.Runtime.Serialization;

namespace Dratavo.Radium.Addons.Migration.ModelsV5
{
    [DataContract]
    internal class CSyncTransaction
    {
        [DataMember]
        public ESyncTransactionType Type { get; set; }
        [DataMember]
        public int AddonID { get; set; }
        [DataMember]
        public int FileID { get; set; }

        public CSyncTransaction(ESyncTransactionType type, int addonID, int fileID)
        {
            Type = type;
            AddonID = addonID;
            FileID = fileID;
        }
    }
}
