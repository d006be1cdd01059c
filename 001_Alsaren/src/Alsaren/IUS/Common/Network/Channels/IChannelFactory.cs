/*
 * Disposable factory that hands out channel proxies through GetChannel.
 */
using System;

namespace Alsaren.IUS.Common.Network.Channels
{
    internal interface IChannelFactory : IDisposable
    {
        IChannelProxy GetChannel();
    }
}
