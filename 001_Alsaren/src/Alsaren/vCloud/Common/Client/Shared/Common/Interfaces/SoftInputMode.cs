namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// How the layout reacts when the soft keyboard opens; the values are fixed at 0 to 2.
    /// </summary>
    public enum SoftInputMode
    {
        /// <summary>
        ///     普通情况下，当界面拉起键盘时，将布局整体上拉。
        /// </summary>
        Pan = 0,

        /// <summary>
        ///     优先级high。
        ///     当界面拉起键盘时，将布局进行等比压缩。输入框移动到可视区域的最上方。
        /// </summary>
        Resize = 1,

        /// <summary>
        ///     优先级high。
        ///     当界面拉起键盘时，布局内容不会发生变化，输入框被软键盘自动挡住。
        /// </summary>
        Nothing = 2,
    }
}
