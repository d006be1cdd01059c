using System;
using Alsaren.DataManager.Infrastructure.Records;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// Flow mode features.
    /// </summary>
    public interface IFlow
    {

        #region Properties (2)

        /// <summary>
        /// Gets a value indicating whether [synchro with CF].
        /// </summary>
        /// <value><c>true</c> if [synchro with CF]; otherwise, <c>false</c>.</value>
        [Obsolete]
        Boolean SynchroWithCF { get; }

        #endregion Properties
    }
}
