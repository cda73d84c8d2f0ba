/*
 * Holds a parsing rule for one file extension: an inclusion pattern and an optional comment-strip
 * pattern. Each pattern is compiled into a Regex on first read, and that Regex is cached in a
 * private field.
 */
using System;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;

namespace Dratavo.AddOns
{
    [Serializable]
    [DataContract(Namespace="Dratavo.AddOns")]

    public class GameFileParsingRule
    {
        [DataMember]
        public String CommentStripPattern { get; set; }

        private Regex commentStripRegex;

        public Regex CommentStripRegex
        {
            get
            {
                // The Regex is built once; setting CommentStripPattern afterwards won't rebuild
                // it, and a null pattern makes this return null.
                if (CommentStripPattern != null && commentStripRegex == null)
                {
                    commentStripRegex = new Regex(CommentStripPattern);
                }
                return commentStripRegex;
            }
        }

        [DataMember]
        public String FileExtension { get; set; }

        [DataMember]
        public String InclusionPattern { get; set; }

        private Regex inclusionRegex;

        public Regex InclusionRegex
        {
            get
            {
                // No null check guards this one, so a null InclusionPattern makes the Regex
                // constructor throw ArgumentNullException on first read.
                if (inclusionRegex == null)
                {
                    inclusionRegex = new Regex(InclusionPattern);
                }
                return inclusionRegex;
            }
        }

        public GameFileParsingRule() { }

        public GameFileParsingRule(String fileExtension, String inclusionPattern, String commentStripPattern)
        {
            if (commentStripPattern != null)
            {
                this.CommentStripPattern = commentStripPattern;
            }

            this.FileExtension = fileExtension;
            this.InclusionPattern = inclusionPattern;
        }
    }
}
