/*
 * Attaches a readable description to a field, such as an enum member, and returns that text from
 * ToString, so code that reads the attribute through reflection can display it.
 */
using System;

namespace EvtaZa.Common
{
    // -----------------------------------------------------------------------
    [AttributeUsage( AttributeTargets.Field )]
    public class FieldDescriptionAttribute
        : Attribute
    {
        // =======================================================================
        public string Description { get; private set; }

        // =======================================================================
        public FieldDescriptionAttribute( string description )
            : base()
        {
            this.Description = description;
        }

        // =======================================================================
        public override string ToString()
        {
            return this.Description;
        }
    }
}
