using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces
{
    /// <summary>
    /// Emoticon message: the picture bytes the message view shows.
    /// </summary>
    interface IEmoticonMessageViewModel : IViewModel
    {
        byte[] ImageBytes { get; }
    }
}
