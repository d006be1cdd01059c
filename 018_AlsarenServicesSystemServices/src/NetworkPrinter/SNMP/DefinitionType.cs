using System;

namespace Alsaren.Services.SystemServices.NetworkPrinter.SNMP
{
    /// <summary>
    /// Referencing to Microsoft SMI Compiler definitions
    /// </summary>
    [Serializable]
    public enum DefinitionType
    {

        /// <summary>
        /// The type of MIB definition is unknow
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The definition is an OID value assignment
        /// </summary>
        OidValueAssignment,

        /// <summary>
        /// The definition is a scalar type
        /// </summary>
        Scalar,

        /// <summary>
        /// The definition is a table
        /// </summary>
        Table,

        /// <summary>
        /// The definition is an entry
        /// </summary>
        Entry,

        /// <summary>
        /// The definition is a column of an entry
        /// </summary>
        Column
    }
}
