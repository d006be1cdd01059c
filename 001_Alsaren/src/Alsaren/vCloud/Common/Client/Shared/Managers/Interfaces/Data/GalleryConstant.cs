/*
 * Internal limits for picking images: at most three picks, and the message key used when that
 * limit is passed.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    class GalleryConstant
    {
        public const int MaxSelectLimitCout = 3;
        public const string MaxPickedImagesLimit = "MaxPickedImagesLimit";
    }
}
