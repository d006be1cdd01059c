/*
 * Declares how a client sends a Message: synchronously with an optional timeout, returning the
 * reply, or asynchronously through a Task or a callback that receives a SequenceSendResult.
 */
using System;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.IUS.Common.Client
{
    internal interface IClientLeafProxy
    {
        #region 同步方法
        Message Send(Message message, int timeout = 0);
        #endregion

        #region 异步方法
        void Send(Message message, System.Action<Alsaren.IUS.Common.Network.Leaf.SequenceSendResult> resultCallback);
        Task<Message> SendAsync(Message message, int timeout = 0);
        Task SendAsync(Message message, Action<Network.Leaf.SequenceSendResult> resultCallback);
        #endregion
    }
}
