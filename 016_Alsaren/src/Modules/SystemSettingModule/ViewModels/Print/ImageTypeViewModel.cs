/*
 * Wraps a StoreImageTypeEnum value for display and sets the inherited Description to its label
 * once, at construction.
 */
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Print
{
    ///<summary>
    ///图像类型数据模型
    ///</summary>
    public class ImageTypeViewModel : ViewModel
    {
        ///<summary>
        ///图像类型
        ///</summary>
        public StoreImageTypeEnum ImageTypeEnum { get; private set; }

        //构造图像类型数据
        public ImageTypeViewModel(StoreImageTypeEnum imageTypeEnum)
        {
            ImageTypeEnum = imageTypeEnum;
            Description = GetDescription(imageTypeEnum);
        }

        //取得图像类型描述
        private static string GetDescription(StoreImageTypeEnum imageTypeEnum)
        {
            // JPEG, PNG and BMP map to their literal names, and none of them is translated.
            switch (imageTypeEnum)
            {
                case StoreImageTypeEnum.JPEG:
                    return "JPEG";
                case StoreImageTypeEnum.PNG:
                    return "PNG";
                case StoreImageTypeEnum.BMP:
                    return "BMP";
            }
            // Any unlisted value is labelled PNG, so for such values the label does not name
            // ImageTypeEnum.
            return "PNG";
        }
    }
}
