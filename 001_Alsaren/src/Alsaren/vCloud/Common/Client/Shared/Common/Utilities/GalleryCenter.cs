/*
 * Asks the UI manager to show the hint identified by "MaxPickedImagesLimit"; the text that appears
 * depends on that manager.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Utilities
{
    public class GalleryCenter
    {
        public static void ShowMaxPickedImagesLimitMessage()
        {
            AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("MaxPickedImagesLimit");
        }
    }
}
