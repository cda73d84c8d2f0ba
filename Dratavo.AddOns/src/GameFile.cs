/*
 * Holds one file entry of a game: its own id, its game's id, a file name, whether it is required,
 * a GameFileType and a GamePlatformType. The class is both binary-serializable and a data
 * contract, and every property is a data member. Both enums start at one, so an unset FileType or
 * PlatformType holds zero, which matches no named member.
 */
using System;
using System.Runtime.Serialization;

namespace Dratavo.AddOns
{
    [Serializable]
    [DataContract]
    public class GameFile
    {
        private Int32 id;
        private Int32 gameId;
        private String fileName;
        private Boolean isRequired;
        private GameFileType fileType;
        private GamePlatformType platformType;
       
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
        public Boolean IsRequired
        {
            get { return this.isRequired; }
            set { this.isRequired = value; }
        }

        [DataMember]
        public String FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        [DataMember]
        public GameFileType FileType
        {
            get { return this.fileType; }
            set { this.fileType = value; }
        }

        [DataMember]
        public GamePlatformType PlatformType
        {
            get { return this.platformType; }
            set { this.platformType = value; }
        }
    }
}
