namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// 客户端主区域展示视图（ClientContentView 所实现的标记接口）: the UI manager keeps the last one shown as the main content page.
    /// </summary>
    public interface IMainClientContentView
    {
    }
}
