/*
 * Holds a game version type's id, slug, validation group name, display name and a numeric status.
 */
using System;

namespace Dratavo.AddOns
{
    public class GameVersionType
    {
        private const Int32 DeletedValue = 2;

        public Int32 ID { get; set; }

        public String Slug { get; set; }

        public String ValidationGroupName { get; set; }
        public String Name { get; set; }
        public Int32 Status { get; set; }

        public Boolean IsDeleted()
        {
            // Only status 2 counts as deleted, so every other value, including an unset 0, returns
            // false.
            return Status == DeletedValue;
        }
    }
}
