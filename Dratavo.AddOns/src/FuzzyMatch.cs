/*
 * Counts how many given fingerprints occur in one folder's fingerprint list of an add-on file, and
 * carries the add-on's id, that file and its latest files. The constructor takes the list from the
 * file's FolderFingerprints by folder name. FuzzyMatchCount then tests each given value against
 * that list by binary search.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Dratavo.AddOns;
using System.Runtime.Serialization;

namespace Dratavo.AddOns
{
    [DataContract(Namespace = "Dratavo.AddOns")]
    public class FuzzyMatch
    {
        #region Private Members

        private List<long> mFingerprints;

        #endregion

        #region Public Properties

        [DataMember]
        public Int32 Id { get; set; }

        [DataMember]
        public AddOnFile File { get; set; }

        [DataMember]
        public List<AddOnFile> LatestFiles { get; set; }

        public List<long> Fingerprints
        {
            get
            {
                return this.mFingerprints;
            }

        }

        #endregion

        

        #region Operations

        private bool IsFuzzyMatch(long fingerprint)
        {
            // BinarySearch gives correct answers only when mFingerprints is sorted ascending,
            // because nothing here sorts it.
            return this.mFingerprints.BinarySearch(fingerprint) >= 0;
        }

        public Int32 FuzzyMatchCount(List<long> pFingerprints)
        {
            // Each duplicate in pFingerprints counts on its own, so [5, 5, 9] checked against [5]
            // gives 2.
            return pFingerprints.FindAll(IsFuzzyMatch).Count;
        }
        #endregion

        #region Construction 

        public FuzzyMatch(String pFolderName, AddOn pAddOn, AddOnFile pAddOnFile)
        {
            this.LatestFiles = pAddOn.LatestFiles;
            this.Id = pAddOn.Id;
            this.File = pAddOnFile;
            // The list is shared with the file and not copied, so later changes to it change the
            // result of FuzzyMatchCount.
            this.mFingerprints = pAddOnFile.FolderFingerprints[pFolderName];

        }

        #endregion
    }
}
