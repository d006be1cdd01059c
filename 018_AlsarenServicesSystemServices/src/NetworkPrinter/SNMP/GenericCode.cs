using System;

namespace Alsaren.Services.SystemServices.NetworkPrinter.SNMP
{
    /// <summary>
    ///     Enumerator holding trap generic codes
    /// </summary>
    [Serializable]
    public enum GenericCode
    {
        /// <summary>
        ///     SNMP device is reinitialized, configuration might change
        /// </summary>
        ColdStart = 0,
        /// <summary>
        ///     SNMP device is reinitialized, configuration not affected
        /// </summary>
        WarmStart = 1,
        /// <summary>
        ///     Communication link has been broken
        /// </summary>
        LinkDown = 2,
        /// <summary>
        ///     Communication link has been restored
        /// </summary>
        LinkUp = 3,
        /// <summary>
        ///     Unable to properly authenticate message
        /// </summary>
        AuthenticationFailure = 4,
        /// <summary>
        ///     EGP neighbor has been set to “down” state
        /// </summary>
        EgpNeighborLoss = 5,
        /// <summary>
        ///     Specific to enterprise - see agent documentation
        /// </summary>
        EnterpriseSpecific = 6
    }
}
