using System.Collections.Generic;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels
{
    /// <summary>
    /// The player of one terminal's live picture: it is live once the live manager has the
    /// terminal's live addresses (the server's answer to opening its video).
    /// </summary>
    public class TerminalPlayerViewModel : ViewModel
    {
        private readonly ILiveUSManager _liveUSManager;
        private bool _isLive;

        public TerminalPlayerViewModel(TerminalInfo terminal)
        {
            Terminal = terminal;
            _liveUSManager = AppManager.Instance.GetManager<ILiveUSManager>();
            _liveUSManager.LiveUrlActived += OnLiveUrlActived;
        }

        public TerminalInfo Terminal { get; }

        public bool IsLive
        {
            get => _isLive;
            private set
            {
                if (_isLive != value)
                {
                    _isLive = value;
                    OnPropertyChanged(() => IsLive);
                }
            }
        }

        private void OnLiveUrlActived(object sender, IEnumerable<UrlNotification> urls)
        {
            if (urls.Any(u => u.Id == Terminal.Id))
            {
                IsLive = true;
            }
        }

        protected override void DoDispose()
        {
            _liveUSManager.LiveUrlActived -= OnLiveUrlActived;
            IsLive = false;
            base.DoDispose();
        }
    }
}
