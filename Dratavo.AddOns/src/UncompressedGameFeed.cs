/*
 * Overrides FileName so this game feed's file is named games.json. Every other path member comes
 * from GameFeed unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Dratavo.AddOns
{
    public class UncompressedGameFeed : GameFeed
    {
        public override string FileName
        {
            get
            {
                return "games.json";
            }
        }
    }
}
