using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Base of every manager that AppManager registers and disposes.
    /// </summary>
    public interface IClientManager : IDisposable
    {
    }
}
