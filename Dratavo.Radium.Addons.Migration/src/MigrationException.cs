/*
 * Exception for a failed conversion, naming the source and target types by full name.
 */
using System;

namespace Dratavo.Radium.Addons.Migration
{
    public class MigrationException : Exception
    {
        public MigrationException( Type tFrom, Type tTo )
            : base( string.Format( "Error migrating from type '{0}' to type '{1}'", tFrom.FullName, tTo.FullName ) )
        {
        }
    }
}
