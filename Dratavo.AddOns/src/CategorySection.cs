/*
 * Type with no members, marked serializable in the Dratavo.AddOns data contract namespace.
 */
using System;
using System.Runtime.Serialization;

namespace Dratavo.AddOns
{
    [Serializable]
    [DataContract(Namespace = "Dratavo.AddOns")]
    public class CategorySection
    {
    }
}
