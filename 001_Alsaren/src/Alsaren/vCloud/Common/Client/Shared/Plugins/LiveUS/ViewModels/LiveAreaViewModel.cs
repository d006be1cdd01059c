using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels
{
    /// <summary>
    /// The picture area of the live page: the player of the terminal being shown.
    /// </summary>
    public class LiveAreaViewModel
    {
        public List<TerminalPlayerViewModel> LivePlayers { get; } = new List<TerminalPlayerViewModel>();
    }
}
