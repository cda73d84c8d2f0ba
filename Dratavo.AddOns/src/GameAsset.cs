/*
 * Holds a game asset's id, owning game id, name and a bitmap. Resource isn't a data member, so
 * data contract serialization drops it, while binary serialization keeps the field.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace Dratavo.AddOns
{
    [Serializable]
    [DataContract]
    public class GameAsset
    {
        private int id;
        private int gameId;
        private string name;
        private Bitmap resource;

        [DataMember]
        public Int32 Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        [DataMember]
        public Int32 GameId
        {
            get { return this.gameId; }
            set { this.gameId = value; }
        }

        [DataMember]
        public String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public Bitmap Resource
        {
            get { return this.resource; }
            set { this.resource = value; }
        }
    }
}
