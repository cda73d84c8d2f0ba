/*
 * Holds one game's settings as a data contract that can also be binary-serialized. These cover
 * identity, lists of assets, files, detection hints, parsing rules and category sections, storage
 * limits, add-on settings filters and feature flags. Field initializers make the lists start
 * empty, the three Supports flags start true and Order start at 10. Those initializers run only on
 * construction. DataContractSerializer and BinaryFormatter create instances without running them,
 * so any value missing from the input stays false, zero or null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dratavo.AddOns
{
    [Serializable]
    [DataContract(Namespace="Dratavo.AddOns")]
    public class Game
    {
        private Int32 id;
        private String name;
        private String slug;
        private DateTime dateModified;

        /// <summary>
        /// New instances expose empty lists, but the setters accept any value, including null, so
        /// readers can't assume a list is present after assignment or deserialization.
        /// </summary>
        private List<GameAsset> gameAssets = new List<GameAsset>();
        private List<GameFile> gameFiles = new List<GameFile>();
        private List<GameDetectionHint> gameDetectionHints = new List<GameDetectionHint>();
        private List<GameFileParsingRule> gameFileParsingRules = new List<GameFileParsingRule>();
        private List<CategorySection> categorySections = new List<CategorySection>();

        public override string ToString()
        {
            // Doubled braces are literal braces in string.Format, so ID 5 with name Foo prints as
            // {5 Foo}.
            return string.Format("{{{0} {1}}}", ID, Name);
        }

        [DataMember]
        public Int32 ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        [DataMember]
        public String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        [DataMember]
        public String Slug
        {
            get { return this.slug; }
            set { this.slug = value; }
        }

        [DataMember]
        public DateTime DateModified
        {
            get { return this.dateModified; }
            set { this.dateModified = value; }
        }

        [DataMember]
        public List<GameAsset> Assets
        {
            get { return this.gameAssets; }
            set { this.gameAssets = value; }
        }

        [DataMember]
        public List<GameFile> GameFiles
        {
            get { return this.gameFiles; }
            set { this.gameFiles = value; }
        }

        [DataMember]
        public List<GameDetectionHint> GameDetectionHints
        {
            get { return this.gameDetectionHints; }
            set { this.gameDetectionHints = value; }
        }

        [DataMember]
        public List<GameFileParsingRule> FileParsingRules
        {
            get { return this.gameFileParsingRules; }
            set { this.gameFileParsingRules = value; }
        }

        [DataMember]
        public List<CategorySection> CategorySections
        {
            get { return this.categorySections; }
            set { this.categorySections = value; }
        }

        [DataMember]
        public Int64 MaxFreeStorage { get; set; }

        [DataMember]
        public Int64 MaxPremiumStorage { get; set; }

        [DataMember]
        public Int64 MaxFileSize { get; set; }


        [DataMember]
        public String AddOnSettingsFolderFilter { get; set; }

        [DataMember]
        public String AddOnSettingsStartingFolder { get; set; }

        [DataMember]
        public String AddOnSettingsFileFilter { get; set; }
      

        [DataMember]
        public String AddOnSettingsFileRemovalFilter { get; set; }


        private bool _supportsAddons = true;
        [DataMember]
        public Boolean SupportsAddons
        {
            get { return this._supportsAddons; }
            set { this._supportsAddons = value; }
        }

        [DataMember]
        public Boolean SupportsVoice
        {
            get { return this._supportsVoice; }
            set { this._supportsVoice = value; }
        }

        private bool _supportsVoice = true;

        private Int32 _order = 10;
        [DataMember]
        public Int32 Order
        {
            get { return this._order; }
            set { this._order = value; }
        }

        private bool _supportsNotifications = true;
        [DataMember]
        public Boolean SupportsNotifications
        {
            get { return this._supportsNotifications; }
            set { this._supportsNotifications = value; }
        }

        [DataMember]
        public Boolean BundleAssets { get; set; }

        [DataMember]
        public Int32 ProfilerAddOnId { get; set; }
    }
}
