/*
 * Models an update manifest: an executable filename plus a list of versions, each pairing a
 * version string with a release type, mapped to XML elements through XmlSerializer. Deserialize
 * builds an instance from raw manifest bytes read through a restricted XmlReader, and Serialize
 * writes the current instance out to a file. The Version property is derived from VersionString on
 * each access rather than stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Dratavo.UpdaterCore
{
    [Serializable]
    public class AppVersion
    {
        private string _version;
        private ReleaseTypes _releaseType;

        [XmlElement("Version")]
        public string VersionString
        {
            get { return _version; }
            set { _version = value; }
        }

        public Version Version
        {
            // Parsed anew on every read, so "1.2.3" yields Major 1, Minor 2, Build 3; a null or
            // malformed string makes the System.Version constructor throw here. Having no setter,
            // this property is skipped by XmlSerializer.
            get { return new Version(VersionString); }
        }

        [XmlElement("ReleaseType")]
        public ReleaseTypes ReleaseType
        {
            get { return _releaseType; }
            set { _releaseType = value; }
        }
    }

    [Serializable]
    public class AppManifest
    {
        private string _executableFilename;
        private List<AppVersion> _versions;

        [XmlElement("ExecutableFilename")]
        public string ExecutableFilename
        {
            get { return _executableFilename; }
            set { _executableFilename = value; }
        }

        /// <summary>
        /// Written as a Versions element wrapping one AppVersion child element per list entry.
        /// </summary>
        [XmlArray("Versions")]
        public List<AppVersion> Versions
        {
            get { return _versions; }
            set { _versions = value; }
        }

        /// <summary>
        /// Deserializes the AppManifest from its binary form.
        /// </summary>
        /// <param name="data">A byte[] containing the content of the manifest.xml.</param>
        /// <returns>The instance of the AppManifest.</returns>
        public static AppManifest Deserialize( byte[] data )
        {
            AppManifest manifest = null;
            XmlSerializer serializer = new XmlSerializer( typeof( AppManifest ) );

            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // With DTDs prohibited, a manifest containing a DOCTYPE fails with an XmlException
            // instead of being processed.
            readerSettings.DtdProcessing = DtdProcessing.Prohibit;
            // A null resolver means no external entities or schemas are fetched while reading.
            readerSettings.XmlResolver = null;

            using ( MemoryStream ms = new MemoryStream( data ) )
            using ( XmlReader reader = XmlReader.Create( ms, readerSettings ) )
            {
                manifest = (AppManifest) serializer.Deserialize( reader );
            }

            return manifest;
        }

        /// <summary>
        /// Serializes the content of an AppManifest instance to manifest.xml.
        /// </summary>
        /// <param name="filePath">The path on disk to save the binary manifest.xml file.</param>
        public void Serialize( string filePath )
        {
            XmlSerializer serializer = new XmlSerializer( typeof( AppManifest ) );

            // This StreamWriter constructor creates the file or overwrites an existing one,
            // writing UTF-8.
            using ( StreamWriter sw = new StreamWriter( filePath ) )
            {
                serializer.Serialize( sw, this );
            }
        }
    }
}
