/*
 * Page view model that can request closing and tracks its closed state.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public interface IPageViewModel : IViewModel
    {
        event EventHandler ClosedRequest;

        bool IsClosed { get; set; }
    }
}
