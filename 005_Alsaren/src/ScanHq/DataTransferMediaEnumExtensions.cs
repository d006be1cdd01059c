using Alsaren.Infrastructure;

namespace Alsaren.ScanHq
{
    /// <summary>
    /// the enum extension
    /// </summary>
    public static class DataTransferMediaEnumExtensions
    {
        /// <summary>
        /// USB_Arm or USB_HH
        /// </summary>
        public static bool IsUsbFx3(this DataTransferMediaEnum media)
        {
            // Both USB ARM and USB HH count as FX3 USB media.
            return media == DataTransferMediaEnum.Usb_ARM || media == DataTransferMediaEnum.Usb_HH;
        }

        /// <summary>
        /// IQ BF MLP and NLP 
        /// </summary>
        public static bool IsIQBF(this DataTransferMediaEnum media)
        {
            // The same two FPGA media count as IQ BF or Orchid depending on the IQbfEnable product
            // setting, so exactly one of the two is true for them.
            return ResourceManager.GetValue("Product-GeneralSpecification", "IQbfEnable", false) && (media == DataTransferMediaEnum.HE_FPGA_RFBF_MLP || media == DataTransferMediaEnum.HE_FPGA_RFBF_NLP);
        }

        /// <summary>
        /// Return true if this is Orchid BF platform
        /// </summary>
        public static bool IsOrchid(this DataTransferMediaEnum media)
        {
            return !ResourceManager.GetValue("Product-GeneralSpecification", "IQbfEnable", false) && (media == DataTransferMediaEnum.HE_FPGA_RFBF_MLP || media == DataTransferMediaEnum.HE_FPGA_RFBF_NLP);
        }

        /// <summary>
        /// Return true if this is SWBB platform
        /// SW_Low   = HE_SWBF_IQBF_MLP,
        /// SW_High  = HE_SWBF_RFBF_MLP,
        /// SW_Pureft= HE_SWBF_PUREFT_MLP,
        /// SW_Platform = 107
        /// </summary>
        public static bool IsSWBF(this DataTransferMediaEnum media)
        {
			// A range test on enum values; any member added between the two bounds is also counted
			// as SWBF.
			return media >= DataTransferMediaEnum.HE_SWBF_IQBF_MLP &&
                   media <= DataTransferMediaEnum.SW_Platform;
        }

        /// <summary>
        /// Return true if this is high end or MLP platform
        /// </summary>
        public static bool IsHighEndOrMLP(this DataTransferMediaEnum media)
        {
			// Also a range check, from HE_Start to MLP_Platform, plus MLP_V1 outside it.
			return media == DataTransferMediaEnum.MLP_V1 || (media >= DataTransferMediaEnum.HE_Start && media <= DataTransferMediaEnum.MLP_Platform);
        }

        /// <summary>
        /// Return true if this is MLP platform
        /// </summary>
        public static bool IsMLPPlatform(this DataTransferMediaEnum media)
        {
            return media == DataTransferMediaEnum.MLP_V1 || media == DataTransferMediaEnum.HE_Start
                || media == DataTransferMediaEnum.HE_FPGA_RFBF_MLP || media == DataTransferMediaEnum.HE_SWBF_IQBF_MLP
                || media == DataTransferMediaEnum.HE_SWBF_RFBF_MLP;
        }

        /// <summary>
        /// Return true if this is old MLP platform
        /// </summary>
        public static bool IsOldMLP(this DataTransferMediaEnum media)
        {
            return media == DataTransferMediaEnum.MLP_V1;
        }

        /// <summary>
        /// return true if this is USB HH platform
        /// </summary>
        public static bool IsUsb_HH(this DataTransferMediaEnum media)
        {
            // Android USB is treated as a USB HH platform.
            return media == DataTransferMediaEnum.Usb_HH || media == DataTransferMediaEnum.Usb_Android;
        }

        /// <summary>
        /// return true if this is USB HH or WIFI HH platform
        /// </summary>
        public static bool IsPadOrWifi(this DataTransferMediaEnum media)
        {
            return media.IsUsb_HH() || media.IsWifi();
        }

        /// <summary>
        /// Is whether wifi platform
        /// </summary>
        public static bool IsWifi(this DataTransferMediaEnum media)
        {
            return media == DataTransferMediaEnum.WIFI_ARM;
        }
        
        /// <summary>
        /// return true if this is USB_Lc platform
        /// </summary>
        public static bool IsUsb_LC(this DataTransferMediaEnum media)
        {
            return media == DataTransferMediaEnum.Usb_ARM;
        }

        /// <summary>
        /// return true if this is WiFi_HH platform
        /// </summary>
        public static bool IsWiFi_HH(this DataTransferMediaEnum media)
        {
            return media == DataTransferMediaEnum.WIFI_ARM;
        }

        /// <summary>
        /// return true if this is ARM platform
        /// </summary>
        public static bool IsARM_Platform(this DataTransferMediaEnum media)
        {
            return media == DataTransferMediaEnum.ARM;
        }
    }
}
