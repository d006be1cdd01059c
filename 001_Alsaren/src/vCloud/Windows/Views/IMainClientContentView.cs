namespace vCloud.Windows.Views
{
    /// <summary>
    /// 客户端主区域展示视图（ClientContentView 所实现的标记接口）
    /// </summary>
    public interface IMainClientContentView
    {
    }
}
