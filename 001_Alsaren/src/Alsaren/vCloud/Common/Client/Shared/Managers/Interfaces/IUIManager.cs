using System;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// UI样式管理
    /// </summary>
    public interface IUIManager : IClientManager
    {
        /// <summary>
        /// 当前页面
        /// </summary>
        IPage CurrentPage { get; }

        /// <summary>
        /// The page last shown in the main window's content area (a page marked <see cref="IMainClientContentView"/>).
        /// </summary>
        IPage CurrentMainContentPage { get; }

        /// <summary>
        /// 使用 IOC 的方式注册页面
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="pageCreator">页面的构造方法</param>
        /// <param name="forceRegister">当pageCreator参数为null时，是否强制将该页面从注册中移除</param>
        void RegisterPageCreator<T>(Func<IPage> pageCreator, bool forceRegister = false)
            where T : IPageViewModel;

        /// <summary>
        /// 使用 IOC 的方式注册消息框创建方法
        /// </summary>
        /// <param name="createMessageBoxWindow"></param>
        void RegisterMessageBoxCreator(Func<string, string, MessageBoxButtonEnum, IPage, string, string, IMessageBox> createMessageBoxWindow);

        /// <summary>
        /// 使用 IOC 的模式注册浮动提示信息方法
        /// </summary>
        /// <param name="hintMessageIndicatorCreator"></param>
        void RegisterHintMessageIndicatorCreator(Func<IHintMessageIndicator> hintMessageIndicatorCreator);

        /// <summary>
        /// 显示页面
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataContext">页面的VM</param>
        /// <param name="needCached">是否需要缓存</param>
        /// <param name="needDisposeLastPage">是否需要放弃上一个页面</param>
        Task ShowPageAsync<T>(IPageViewModel dataContext = null, bool needCached = false, bool needDisposeLastPage = true)
            where T : IPageViewModel;

        /// <summary>
        /// 每次页面切换时发生该事件
        /// </summary>
        event EventHandler<TopPageChangedEvent> TopPageChanged;

        /// <summary>
        /// 缓存指定的页面
        /// </summary>
        /// <typeparam name="T"></typeparam>
        void CachePage<T>()
            where T : IPageViewModel;

        /// <summary>
        /// 显示浮动的提示信息
        /// </summary>
        /// <param name="message"></param>
        void ShowHintMessage(string message);

        /// <summary>
        /// 显示消息框
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="messageBoxButtonEnum"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        MessageBoxResult ShowMessageBox(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.Ok, IPage owner = null);

        /// <summary>
        /// 异步显示消息框
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="messageBoxButtonEnum"></param>
        /// <param name="owner"></param>
        /// <param name="negativeText">消极的描述文本</param>
        /// <returns></returns>
        Task<MessageBoxResult> ShowMessageBoxAsync(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.Ok,
            IPage owner = null, string negativeText = "", string positiveText = "");

        /// <summary>
        /// 获取指定页面
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T GetPage<T>() where T : IPageViewModel;
    }
}
