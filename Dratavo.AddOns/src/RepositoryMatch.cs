/*
 * Holds an add-on id and its latest files as a data contract; LatestFiles stays null until it is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dratavo.AddOns
{
    [DataContract]
    public class RepositoryMatch
    {
        [DataMember]
        public Int32 Id { get; set; }

        [DataMember]
        public List<AddOnFile> LatestFiles { get; set; }

        public RepositoryMatch()
        {
        }
    }
}
