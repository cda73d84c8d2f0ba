using System;

namespace EvtaZa.RalroRen.Structures
{
    /// <summary>
    /// A device property's key: format id and property id.
    /// </summary>
    [Serializable]
    public struct PropertyKey
    {
        public Guid FormatId;
        public int PropertyId;

        public PropertyKey(Guid formatId, int propertyId)
        {
            FormatId = formatId;
            PropertyId = propertyId;
        }
    }
}
