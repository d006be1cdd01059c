/*
 * Base for views shown in the main window's content area. Setting ViewModel moves the
 * ClosedRequest subscription from the old model to the new one and makes the model the data
 * context. A close request empties the main container. ShowPage puts this view into the container
 * on the UI thread and clears the chat table being watched.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Views
{
    /// <summary>
    /// 客户端展示视图
    /// </summary>
    public abstract class ClientContentView : UserControl,IMainClientContentView, IPage
    {

        private IPageViewModel _viewModel;

        /// <summary>
        /// 视图模型
        /// </summary>
        public IPageViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                // The equality check keeps a repeated assignment from subscribing the same handler
                // twice. Unhooking runs while ViewModel still returns the old model, and hooking
                // runs once it returns the new one.
                if (_viewModel != value)
                {
                    OnViewModelChanging();
                    _viewModel = value;
                    DataContext = _viewModel;
                    OnViewModelChanged();
                }
            }
        }


        /// <summary>
        /// 当视图模型发生改变后
        /// </summary>
        protected virtual void OnViewModelChanged()
        {
            if (ViewModel != null)
            {
                ViewModel.ClosedRequest += OnClosedRequest;
            }
        }


        /// <summary>
        /// 当视图模型将要发生改变之时
        /// </summary>
        protected virtual void OnViewModelChanging()
        {
            if (ViewModel != null)
            {
                ViewModel.ClosedRequest -= OnClosedRequest;
            }
        }
        /// <summary>
        /// 当客户端内容关闭后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        protected virtual void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            var window = MainWindow.Instance;
            if (window != null)
            {
                // Dispatcher.Invoke runs the change on this view's UI thread and blocks the caller
                // until it is done.
                Dispatcher.Invoke(() =>
                {
                    window.MainContaner.Content = null;
                });
            }
        }



        /// <summary>
        /// 显示页面
        /// </summary>
        /// <returns></returns>
        public async Task ShowPageAsync()
        {
            // ShowPage runs on a thread-pool thread and reaches the UI only through
            // Dispatcher.Invoke, which is why its container update goes through the dispatcher.
            await Task.Run(() =>
            {
                ShowPage();
            });
        }

        /// <summary>
        /// 展示页面
        /// </summary>
        public virtual void ShowPage()
        {
            var window = MainWindow.Instance;
            if (window != null)
            {
                Dispatcher.Invoke(() =>
                {
                    window.MainContaner.Content = this;
                });
            }

            //修改聊天表
            var messageManager = (IMessageManager)AppManager.Instance.GetManager<IMessageManager>();
            if(messageManager != null)
            {
                messageManager.WatchingChatTable = null;
            }
        }

        void IPage.SetOnwer(IPage onwer)
        {

        }
    }
}
