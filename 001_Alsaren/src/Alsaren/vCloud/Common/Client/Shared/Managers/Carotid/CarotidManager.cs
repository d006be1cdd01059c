using System;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.DownloadArgs;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Carotid
{
    /// <summary>
    /// Written for the build (ICarotidManager had no implementation, and the start's Parse3DModelManager asks for it):
    /// the carotid exam chosen for display and its 3D file downloads. Nothing in the client chooses a carotid exam yet
    /// (no job makes the carotid display page), so none is chosen and no download is reported.
    /// </summary>
    public class CarotidManager : ClientManager, ICarotidManager
    {
        public event EventHandler SelectedExamDataChanged;

        public event EventHandler<ICarotid3DDownloadArgs> Carotid3DFileDownloaded;

        public string CurrentSelectedExamDataId => CurrentExamData?.Id;

        public CarotidExamData CurrentExamData { get; private set; }
    }
}
