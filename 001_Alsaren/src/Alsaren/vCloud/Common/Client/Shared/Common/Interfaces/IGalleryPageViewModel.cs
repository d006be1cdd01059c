/*
 * Internal page view model for picking gallery images: an OK command, the selected paths and a
 * multi-pick flag.
 */
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    internal interface IGalleryPageViewModel : IPageViewModel
    {
        ButtonCommand OkCommand { get; }

        List<string> SelectedImagePaths { get; }

        /// <summary>
        /// Is support multi pick.
        /// </summary>
        bool IsMultiPick { get; }
    }
}
