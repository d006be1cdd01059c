/*
 * Channel proxy that sends buffers and yields replies: blocking with an optional timeout, through
 * a Task, or through a callback that is given each reply buffer and returns a bool.
 */
using System;
using System.Threading.Tasks;
using Alsaren.IUS.Common.IO;

namespace Alsaren.IUS.Common.Network.Channels
{
    internal interface IOutputChannelProxy : IChannelProxy, IDisposable
    {
        #region 同步方法
        IBuffer Send(IBuffer buffer, int timeout = 0);
        #endregion

        #region 异步方法
        void Send(IBuffer buffer, Func<IBuffer, bool> resultCallback, int timeout = 0);
        Task<IBuffer> SendAsync(IBuffer buffer, int timeout = 0);
        Task SendAsync(IBuffer buffer, Func<IBuffer, bool> resultCallback, int timeout = 0);
        #endregion
    }
}
