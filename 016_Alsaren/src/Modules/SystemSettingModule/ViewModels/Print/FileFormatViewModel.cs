/*
 * Wraps a StoreFileFormat value for display, pairing it with a label; the label lookup is also
 * public and static, so other code can label a format without creating a view model.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.ImageStorage;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Print
{
    ///<summary>
    ///文件格式数据模型
    ///</summary>
    public class FileFormatViewModel : ViewModel
    {
        ///<summary>
        /// 文件格式键值
        ///</summary>
        public StoreFileFormat FileFormat { get; private set; }

        //构造文件格式数据
        public FileFormatViewModel(StoreFileFormat fileFormat)
        {
            FileFormat = fileFormat;
            Description = GetDescription(FileFormat);
        }

        //文件格式类型描述
        public static string GetDescription(StoreFileFormat fileFormat)
        {
            // VRD and DICOM are shown by their literal names, and only AVI gets a translated
            // label, looked up under the "AviOrImage" key.
            switch (fileFormat)
            {
                case StoreFileFormat.VRD:
                    return "VRD";
                case StoreFileFormat.DICOM:
                    return "DICOM";
                case StoreFileFormat.AVI:
                    return TranslateHelper.Translate("AviOrImage");
            }
            // Any value not listed above falls back to the VRD label.
            return "VRD";
        }
    }
}
