/*
 * Describes a JSON feed file that holds a timestamp and an array of items. Because member
 * serialization is opt-in, only those two properties are written. Subclasses override
 * RelativeFolderPath, RelativeUrlPath and FileName. FullRelativeFilePath, FullRelativeUrlPath and
 * GetUri are built from those overrides, so calling them on a type that leaves a needed member
 * unoverridden throws NotImplementedException.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Dratavo.AddOns
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class FeedFile<TItem>
    {
        [JsonProperty("timestamp")]
        public Int64 Timestamp { get; set; }

        [JsonProperty("data")]
        public TItem[] Data { get; set; }

        public virtual Int32 Version
        {
            // Version has no JsonProperty, so it is a fixed value per type and never goes into the
            // JSON.
            get { return 10; }
        }

        public virtual String RelativeFolderPath
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public virtual String RelativeUrlPath
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public virtual String FileName
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public String FullRelativeFilePath
        {
            get
            {
                return Path.Combine(this.RelativeFolderPath, this.FileName);
            }
        }

        public String FullRelativeUrlPath
        {
            get
            {
                return Path.Combine(this.RelativeUrlPath, this.FileName);
            }
        }

        public Uri GetUri(Uri baseUri)
        {
            // A relative path resolves against baseUri by standard URI rules: a base ending in
            // /a/b combined with c.json gives /a/c.json, so the base needs a trailing slash to
            // keep its last segment.
            return new Uri(baseUri, this.FullRelativeUrlPath);
        }
    }
}
