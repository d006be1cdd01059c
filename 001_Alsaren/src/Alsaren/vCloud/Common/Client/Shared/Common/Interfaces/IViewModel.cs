using System;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Interface for core business viewmodel.
    /// </summary>
    public interface IViewModel : IDisposable
    {
        /// <summary>
        /// Common view model state: display text, visibility and enabled flag; dispose it when the
        /// owner closes.
        /// </summary>
        string Description { get; set; }

        bool IsVisible { get; set; }

        bool IsEnabled { get; set; }
    }
}
