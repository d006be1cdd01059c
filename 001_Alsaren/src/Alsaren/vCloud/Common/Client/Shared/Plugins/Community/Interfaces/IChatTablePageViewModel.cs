/*
 * Internal chat page contract: an observable collection of chat messages and a MessagesScrollToEnd
 * event whose handlers receive a bool.
 */
using System;
using System.Collections.ObjectModel;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces
{
    interface IChatTablePageViewModel : IPageViewModel
    {
        event EventHandler<bool> MessagesScrollToEnd;
        
        ObservableCollection<ChatMessageBaseViewModel> Messages { get; } 
    }
}
