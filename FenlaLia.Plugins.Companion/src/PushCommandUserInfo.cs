/*
 * Holds a user's numeric id and display name as a settable record.
 */
using System.Reflection;

namespace FenlaLia.Plugins.Companion
{
    [Obfuscation(Exclude = true)]
    public partial class PushCommandUserInfo
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
