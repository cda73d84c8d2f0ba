/*
 * Links a game version id to a related game version id, under an id of its own.
 */
using System;

namespace Dratavo.AddOns
{
    public class GameVersionMapping
    {
        public Int32 ID { get; set; }
        public Int32 GameVersionID { get; set; }
        public Int32 RelatedGameVersionID { get; set; }
    }
}
