namespace Alsaren.ScanHq
{
    public enum DataTransferMediaEnum
    {
        DSP  = 0,
        ARM = 1,
        Usb_ARM = 2,
        Usb_HH = 3,
        Usb_Android =4,
        WIFI_ARM = 5,
        /// <summary>
        /// Values 100 up to HE_End 120 form a range, so range checks can group the HE media.
        /// </summary>
        MLP_V1 = 90,
        HE_Start = 100,
        /// <summary>
        /// The HE entries that follow count up from 100 to 107, staying under HE_End.
        /// </summary>
        HE_FPGA_IQBF_MLP = HE_Start,      // increasely assigned in order
        HE_FPGA_IQBF_NLP,
        HE_FPGA_RFBF_MLP,
        HE_FPGA_RFBF_NLP,
        HE_SWBF_IQBF_MLP,
        HE_SWBF_IQBF_NLP,
        HE_SWBF_RFBF_MLP,
        HE_SWBF_RFBF_NLP,
        // Upper bounds of the software-beamformer and of the MLP platform ranges (107).
        SW_Platform = HE_SWBF_RFBF_NLP,
        MLP_Platform = HE_SWBF_RFBF_NLP,
        HE_End = 120
    }
}
