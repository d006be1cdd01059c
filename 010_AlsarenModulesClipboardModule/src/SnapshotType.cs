namespace Alsaren.Modules.ClipboardModule
{
    /// <summary>
    /// snapshot 画像の作成モードを列挙する。
    /// </summary>
    public enum SnapshotType
    {
        /// <summary>
        /// Raw Scan Image のみを収集
        /// </summary>
        ScanImage = 2,

        /// <summary>
        /// Active アプリケーションのみをを収集
        /// </summary>
        ActiveImage = 4,

        /// <summary>
        /// 全アプリケーション、部分的の収集
        /// </summary>
        RawScreen = 16,

        /// <summary>
        /// 全アプリケーション
        /// </summary>
        RelayoutScreen = 32,

        /// <summary>
        /// UserPaper 画像の収集
        /// </summary>
        FullSizeRelayoutScreen = 64,

        /// <summary>
        /// OBGraph 画像の収集
        /// </summary>
        OBGraph      = 128,

        /// <summary>
        /// WorkSheet 画像の収集
        /// </summary>
        WorkSheet    = 256,

    }
}
