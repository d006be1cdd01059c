using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Feature for adding terminals, assigning them and managing their covers.
    /// </summary>
    public interface IAssignTerminal:IFeature
    {
        event EventHandler<AssignUserTerminalsByAdminArgs> AssignUserTerminalsChanged;

        event EventHandler<AssignTerminalChangedArgs> AssignTerminalChanged;

        /// <summary>
        /// Get cover image async
        /// </summary>
        Task<byte[]> GetCoverImageAsync(string storageUrl, string fileId);

        /// <summary>
        /// Check terminal name is exist.
        /// </summary>
        Task<CheckTerminalResultInfo> CheckTerminalIsExistAsync(string terminalName);

        /// <summary>
        /// Add new terminal info
        /// </summary>
        Task<AddTerminalResultInfo> AddNewTerminalAsync(NewTerminalInfo info, string fileToken);

        /// <summary>
        /// Admin terminal using user account name and password.
        /// </summary>
        Task<AssignResult> AssignTerminalAsync(string terminalName, string terminalPassword);

        /// <summary>
        /// Links the terminal with this unique id (a cart system's ultrasound box) to the account.
        /// </summary>
        Task<AssignResult> AssignTerminalByUniqueIdAsync(string uniqueId);

        /// <summary>
        /// Upload terminal cover image async
        /// </summary>
        Task<string> UploadCoverImageAsync(byte[] imageData);

        /// <summary>
        /// Delete terminal async
        /// </summary>
        Task<bool> DeleteTerminalAsync(string terminalId);

        /// <summary>
        /// Update terminal cover file token
        /// </summary>
        Task<bool> UpdateTermianlCoverFileTokenAsync(string terminalId, string fileToken);

        /// <summary>
        /// Get organization infos async.
        /// </summary>
        Task<IEnumerable<OrganizationInfo>> GetOrganizationInfosAsync(string countryName,string provinceName,string cityName);
    }
}
