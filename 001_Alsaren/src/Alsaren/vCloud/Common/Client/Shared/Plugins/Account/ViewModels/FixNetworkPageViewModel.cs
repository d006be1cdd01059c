using System;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels
{
    /// <summary>
    /// The fixed network setting window; its view hands over the check of whether the client runs
    /// as administrator (changing the network needs it).
    /// </summary>
    public class FixNetworkPageViewModel : BasePageViewModel, IFixNetworkPageViewModel
    {
        public Func<bool> GetIsAdministrator { get; set; }
    }
}
