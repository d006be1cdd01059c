namespace Alsaren.Services.StorageVolumeService.Utilities
{
    /// <summary>
    /// The connector of a display path, as QueryDisplayConfig reports it
    /// (DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY); USB is a display attached through an indirect (USB) adapter.
    /// </summary>
    public enum VideoOutputTechnology : uint
    {
        HD15 = 0,
        SVideo = 1,
        CompositeVideo = 2,
        ComponentVideo = 3,
        DVI = 4,
        HDMI = 5,
        LVDS = 6,
        DJpn = 8,
        SDI = 9,
        DisplayPortExternal = 10,
        DisplayPortEmbedded = 11,
        UDIExternal = 12,
        UDIEmbedded = 13,
        SDTVDongle = 14,
        Miracast = 15,
        USB = 16,
        Internal = 0x80000000,
        Other = 0xFFFFFFFF,
    }
}
