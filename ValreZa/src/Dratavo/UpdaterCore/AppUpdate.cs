/*
 * Describes one update release in XML: its version text, release type, main executable name and
 * the list of files with their hashes, in the layout of the example below. XmlSerializer
 * round-trips the public properties. DeployFolder and SourceFolder are marked XmlIgnore and live
 * only in memory. Deserialize builds an instance from downloaded bytes, and Serialize writes one
 * to a file path.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

/* Example XML File
 * 
 * <AppUpdate>
  <Version>1.0.0.0</Version>
  <Files>
    <File Name="First File" Hash="B5586C45FBAC57C5A78451059A059BFFC9BDE8D4"/>
    <File Name="File I" Hash="B5586C45FBAC57C5A78451059A059BFFC9BDE8D4"/>
    <File Name="File II" Hash="B5586C45FBAC57C5A78451059A059BFFC9BDE8D4" />
    <File Name="File III" Hash="B5586C45FBAC57C5A78451059A059BFFC9BDE8D4"/>
    <File Name="File IV" Hash="B5586C45FBAC57C5A78451059A059BFFC9BDE8D4"/>
  </Files>
</AppUpdate>
 * 
 */

namespace Dratavo.UpdaterCore
{
    [Serializable]
    public class AppUpdate
    {
        /// <summary>
        /// Backing fields for the properties below; XmlSerializer reads and writes the public
        /// properties, not these fields.
        /// </summary>
        private string _version;
        private ReleaseTypes _releaseType;
        private string _mainExe;
        private List<AppUpdateFile> _files;
        private string _deployFolder;
        private string _sourceFolder;

        /// <summary>
        /// Stored as text under the element name Version; the read-only Version property below
        /// parses this text.
        /// </summary>
        [XmlElement("Version")]
        public string CurrentVersion
        {
            get { return _version;}
            set { _version = value; }
        }

        public ReleaseTypes ReleaseType
        {
            get{ return _releaseType; }
            set { _releaseType = value; }
        }

        public string MainExectuable
        {
            get{ return _mainExe; }
            set{ _mainExe = value; }
        }

        /// <summary>
        /// Serialized as a Files element that wraps one File element per entry, as in the example
        /// XML.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem("File"), System.Xml.Serialization.XmlArray("Files")]
        public List<AppUpdateFile> Files
        {
            get { return _files;}
            set{ _files = value; }
        }

        /// <summary>
        /// XmlIgnore keeps this out of Serialize output and leaves it unset after Deserialize.
        /// </summary>
        [XmlIgnore]
        public string DeployFolder
        {
            get { return _deployFolder;}
            set { _deployFolder = value; }
        }

        [XmlIgnore]
        public string SourceFolder
        {
            get { return _sourceFolder; }
            set { _sourceFolder = value; }
        }

        public AppUpdate()
        {
            // Ensures Files is non-null on a freshly constructed instance.
            this.Files = new List<AppUpdateFile>();
        }

        public Version Version
        {
            get
            {
                if (this.CurrentVersion == null)
                    return null;

                return new Version(this.CurrentVersion);
            }
        }

        public void Serialize(string output)
        {
            // Create an XmlSerializer object.
            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(AppUpdate));
            // StreamWriter creates the file at output or overwrites an existing one.
            using (StreamWriter sw = new StreamWriter(output))
            {
                ser.Serialize(sw, this);
            }
        }

        public static AppUpdate Deserialize(byte[] data)
        {
            AppUpdate result = null;

            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(AppUpdate));
            MemoryStream file = new MemoryStream(data);

            // Throws for bytes that are not matching XML; GetAppUpdate catches that, logs it and
            // returns null.
            result = (AppUpdate)ser.Deserialize(file);
            file.Close();

            return result;
        }
    }
}
