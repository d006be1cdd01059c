using System;

namespace ProcessMgr
{
    [Flags]
    public enum HRESULT : int
    {
        /// <summary>
        /// Failed has the high bit set, so it is negative and the only value SUCCEEDED rejects.
        /// </summary>
        Failed = unchecked((int)0x80004005),
        Ok = 0, // the same as SUCCEEDED
        False = 1,
        Redraw = 4,
        Unknown = 8,
        NotForMe = 16,
        NotInit = 32,  //exec invoke after init

        CallbackGeometry = 4096,
        Callback2DFrame = 8192,
        CallbackLayout = 32768,

        // Mask used only for procesor's internal return code: 
        CallbackMask = 8384512,
    }

    [Flags]
    public enum ParamResult : int
    {
        Failed = unchecked((int)0x80004005),
        Ok = 0, // the same as SUCCEEDED
        Redraw = 4,
        /// <summary>
        /// 1028: the Redraw bit plus the sync bit 1024, so masking with Redraw still matches it.
        /// </summary>
        RedrawSync = 1024 + Redraw, // to do the redraw synchro with restart
        Unknown = 8,
        NotForMe = 16,
        NotInit = 32,

        /// <summary>
        /// 68: RedrawAll includes the Redraw bit; RedrawAllSync adds 1024 on top to make 1092.
        /// </summary>
        RedrawAll = 64 + Redraw,
        RedrawAllSync = 1024 + RedrawAll
    }

    [Flags]
    public enum CopyParamResult : int
    {
        Failed = unchecked((int)0x80004005),
        Ok = 0, // the same as SUCCEEDED
        CallbackGeometry = 4096,
        /// <summary>
        /// 2097152, bit 21, clear of the geometry bit 4096.
        /// </summary>
        CallbackScale = 1024 * 1024 * 2,
    }

    [Flags]
    public enum TransactionResult : int
    {
        Failed = unchecked((int)0x80004005),
        Ok = 0, // the same as SUCCEEDED
        Redraw = 4,
        Unknown = 8,
        NotForMe = 16,
        NotInit = 32,
        RedrawAll = 64 + Redraw,
    }

    [Flags]
    public enum UpdateResultEnum : int
    {
        Failed = unchecked((int)0x80004005),
        Ok = 0, // the same as SUCCEEDED
        Redraw = 4,
        Unknown = 8,
        NotForMe = 16,
        NotInit = 32,
        CallbackMask = 8384512
    }
}
