using System;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    /// <summary>
    /// Page previewing a teaching PDF; OnPDFFileReady hands the viewer the local path of the file
    /// once it is there.
    /// </summary>
    internal class TeachingPDFPreviewViewModel : BasePageViewModel, ITeachingPDFPreviewViewModel
    {
        public event Action<string> OnPDFFileReady;
    }
}
