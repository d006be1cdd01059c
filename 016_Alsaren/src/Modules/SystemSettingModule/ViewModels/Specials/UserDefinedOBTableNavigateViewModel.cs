/*
 * A settings entry whose Process button opens the "UserDefinedOBTableWindow" window through the UI
 * service. It listens for that window's view model to respond to closing. It then raises its own
 * UserDefinedOBTableViewClosed event, with itself as the sender, so a holder of this entry can
 * react to the window closing.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class UserDefinedOBTableNavigateViewModel : NamedViewModelBase
    {
        public event EventHandler UserDefinedOBTableViewClosed;
        public ButtonCommand ProcessOBTable { get; private set; }

        public UserDefinedOBTableNavigateViewModel(string title):base(title)
        {
            Description = title;
            ProcessOBTable = new ButtonCommand("ProcessOBTable", OnProcess, null) {Description = "Process"};
        }

        private void OnProcess(object obj)
        {
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            var window = uiService.CreateWindow("UserDefinedOBTableWindow");
            uiService.ShowUi(window);
            // A new window and subscription are created on each press. Each window's close is
            // forwarded once through this entry's event.
            window.ViewModel.CloseViewResponded += OnUserDefinedOBTableViewClosed;
        }
        private void OnUserDefinedOBTableViewClosed(object sender,EventArgs e)
        {
            UserDefinedOBTableViewClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
