/*
 * Gives managers a shared dispose pattern: Dispose runs the managed hook, then the unmanaged hook,
 * and stops the finalizer, while the finalizer runs only the unmanaged hook.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers
{
    #region 说明

    /**************************************************************************
     * ClientManager是各Manager的基类
     * 1、所有的各类Manager都应该继承ClientManager
     * 2、虚方法OnDisposeManagedResource和OnDisposeUnManagedResource用于释放Manager创建的资源（由Manager的实现方法定义实际要做的工作）
     *    释放托管资源OnDisposeManagedResource、析构函数会释放非托管资源OnDisposeUnManagedResource
     *    调用Dispose方法时会同时调用这俩虚方法
     **************************************************************************/

    #endregion

    public abstract class ClientManager : IClientManager
    {
        #region 构造/析构

        protected ClientManager()
        {
        }

        ~ClientManager()
        {
            // Passing false skips OnDisposeManagedResource, since other managed objects may
            // already have been finalized.
            Dispose(false);
        }

        #endregion

        #region IDisposable接口实现

        private bool _disposed;

        private void Dispose(bool disposing)
        {
            // Repeat calls, whether from Dispose or the finalizer, do nothing after the first.
            if (!_disposed)
            {
                if (disposing)
                {
                    OnDisposeManagedResource();
                }
                OnDisposeUnManagedResource();
                _disposed = true;
            }
        }

        protected virtual void OnDisposeUnManagedResource()
        {

        }

        protected virtual void OnDisposeManagedResource()
        {

        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose, the object skips the finalization queue.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
