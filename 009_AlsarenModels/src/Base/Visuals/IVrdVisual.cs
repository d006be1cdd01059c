namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// 定义 <see cref="IVisual"/> 的 Vrd 部分.
    /// </summary>
    public interface IVrdVisual
    {
        /// <summary>
        /// 记录进度中.
        /// </summary>
        IStorageSession StoreSession { get; }

        /// <summary>
        /// 开始存储新图像.
        /// </summary>
        /// <param name="session">记录session.</param>
        void StartStoreSession(IStorageSession session);
    }
}
