/*
 * Holds a detection hint: a HintType that chooses registry or file path, a path string, a key
 * string and HintOption flags. Because HintOptions is a flags enum, setting both options gives 3,
 * and None (0) is what an unset value holds.
 */
using System;
using System.Runtime.Serialization;

namespace Dratavo.AddOns
{
    [Serializable]
    [DataContract]
    public class GameDetectionHint
    {
        private Int32 id;
        private HintType hintType;
        private String hintPath;
        private String hintKey;

        [DataMember]
        public Int32 ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        [DataMember]
        public HintType HintType
        {
            get { return this.hintType; }
            set { this.hintType = value; }
        }

        [DataMember]
        public String HintPath
        {
            get { return this.hintPath; }
            set { this.hintPath = value; }
        }

        [DataMember]
        public String HintKey
        {
            get { return this.hintKey; }
            set { this.hintKey = value; }
        }

        [DataMember]
        public HintOption HintOptions { get; set; }
    }
}
