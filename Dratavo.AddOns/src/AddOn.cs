/*
 * Data contract holding an integer Id and a list of AddOnFile entries, serializable by
 * data-contract and binary serializers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dratavo.AddOns
{
    [Serializable]
    [DataContract(Namespace = "Dratavo.AddOns")]
    public class AddOn
    {
        [DataMember]
        public Int32 Id { get; set; }

        [DataMember]
        public List<AddOnFile> LatestFiles { get; set; }
    }
}
