using System;
using System.Xml.Serialization;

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
    public class AppUpdateFile
    {
        private string _Name;
        private string _hash;
        private bool _needsupdate;

        [XmlAttribute("Name")]
        public string Name
        {
            get { return _Name;}
            set { _Name = value; }
        }

        [XmlAttribute("Hash")]
        public string Hash
        {
            get { return _hash;}
            set { _hash = value; }
        }

        [XmlIgnore]
        public bool NeedsUpdate
        {
            get { return _needsupdate;}
            set { _needsupdate = value; }
        }
    }
}
