/*
 * Internal text chat message view model that exposes its text.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces
{
    interface ITextMessageViewModel : IViewModel
    {
        string Text { get; }
    }
}
