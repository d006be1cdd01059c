/*
 * Lays client models out in a line whose column count is settable.
 */
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Line viewmodel dynamic contain controls.
    /// </summary>
    public interface ILineViewModel
    {
        int ColumnNums { get; set; }

        /// <summary>
        /// Receives the models to place, as any enumerable of IClientModel.
        /// </summary>
        void Initialize(IEnumerable<IClientModel> models);
    }
}
