using System;

namespace Alsaren.Services.SystemServices.NetworkPrinter.SNMP
{
    /// <summary>
    /// Values are the SNMP error-status numbers carried in a response PDU, so they must keep these
    /// numbers. Codes 0–5 are the SNMPv1 set, and 6–18 were added with SNMPv2. A received status is
    /// cast straight to this enum, so numbers outside 0–18 remain unnamed values.
    /// </summary>
    [Serializable]
    public enum ErrorCode : int
    {
        /// <summary> Everything is fine. </summary>
        NoError = 0,

        /// <summary> Returned PDU is too big. </summary>
        TooBig = 1,

        /// <summary> Object does not exist. </summary>
        NoSuchName = 2,

        /// <summary> 	Badly encoded request or variable bindings. </summary>
        BadValue = 3,

        /// <summary> Attempted SET operation with only READ-WRITE in UView Profiles. </summary>
        ReadOnly = 4,

        /// <summary> Some other error that doesn't fit into any other category. </summary>
        GenError = 5,

        /// <summary> Access denied. </summary>
        NoAccess = 6,

        /// <summary> 	SET operation with format incompatible with variable syntax. </summary>
        WrongType = 7,

        /// <summary> SET operation with length incompatible with variable syntax. </summary>
        WrongLength = 8,

        /// <summary>	SET operation with coding incompatible with variable encoding. </summary>
        WrongEncoding = 9,

        /// <summary> SET operation with incorrect variable value. </summary>
        WrongValue = 10,

        /// <summary> Creation of new variables not permitted. </summary>
        NoCreation = 11,

        /// <summary> SET operation failed because of owner conflict with other user. </summary>
        InconsistentValue = 12,

        /// <summary> SET operation failed due to an inability to assign resources to the variable. </summary>
        ResourceUnavailable = 13,

        /// <summary> SET operation failed. </summary>
        CommitFailed = 14,

        /// <summary>	SET operation failed. Not provided by SNMPv2 Agent Object Group. </summary>
        UndoFailed = 15,

        /// <summary>	Access denied because of incorrect community. </summary>
        AuthorizationError = 16,

        /// <summary> Variable is not writable. </summary>
        NotWritable = 17,

        /// <summary> SET operation failed because the instance creation could not be performed.  </summary>
        InconsistentName = 18
    }
}
