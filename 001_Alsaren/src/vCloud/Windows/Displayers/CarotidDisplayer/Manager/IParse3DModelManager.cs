using System;
using System.Drawing;
using vCloud.Windows.Displayers.CarotidDisplayer.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.ImageProcess;
// using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Messages.Carotid; (a namespace of another version: nothing here comes from it)
// using Alsaren.vCloud.Common.Client.Services.Interfaces.Carotid; (a namespace of another version: nothing here comes from it)

namespace vCloud.Windows.Displayers.CarotidDisplayer.Manager
{
    public interface IParse3DModelManager : IClientManager
    {
        event EventHandler<Carotid3DParseArgs> OnCarotid3DParseStateChanged;
        event EventHandler On3DModelDataRelease;
        SurfaceFile SurfaceFile { get; }
        SliceHelper SliceHelper { get; }

        Bitmap GetSurfaceBitmap(CefInputData data);
        /// <summary>
        /// On3DModelDataRelease signals holders of SurfaceFile or SliceHelper that the model data
        /// is gone.
        /// </summary>
        void Release3DModelData();
    }
}
