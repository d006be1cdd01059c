/*
 * Declares what every feature shares: an Initialize call taking an account id and a ClientLeaf,
 * and disposal.
 */
using System;
using Alsaren.IUS.Common.Network.Leaf;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface IFeature : IDisposable
    {
        void Initialize(string accountId, ClientLeaf clientLeaf);
    }
}
