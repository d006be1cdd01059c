/*
 * Shows the live manager's terminals as a selectable list, online terminals first and newest first
 * within each group, and closes the page when an online terminal is picked. The constructor
 * subscribes to the manager's TerminalsChanged event and loads the list once. InitTerminals and
 * UnInitTerminals attach and detach that subscription around the window's lifetime, and Dispose
 * detaches it. The refresh command only asks the manager to refresh. The Terminals collection
 * itself changes only in ReloadTerminals, which clears and refills it through the main dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    internal class ChooseTerminalPageViewModel : BasePageViewModel, IChooseTerminalPageViewModel
    {
        private TerminalItemViewModel _selectedTerminal;
        private readonly ILiveUSManager _liveManager;
        private readonly IPlatformManager _platformManager;

        public ObservableCollection<TerminalItemViewModel> Terminals { get; private set; }

        public TerminalItemViewModel SelectedTerminal
        {
            get => _selectedTerminal;
            set
            {
                // Assigning the current value returns early, so it raises no change notification
                // and no second close.
                if (value == _selectedTerminal) return;
                _selectedTerminal = value;
                OnPropertyChanged(nameof(SelectedTerminal));
                // A null or offline terminal stays selected without closing the page or raising
                // TerminalSelected. For an online terminal, the close request comes before the
                // event.
                if (_selectedTerminal != null && _selectedTerminal.IsTerminalOnline)
                {
                    OnClosedRequest();
                    TerminalSelected?.Invoke(this, _selectedTerminal);
                }
            }
        }

        public event EventHandler<TerminalItemViewModel> TerminalSelected;

        public ICommand RefreshTerminalsCommand { get; }

        public string Title { get; }

        public ChooseTerminalPageViewModel()
        {
            Title = TranslateHelper.Translate("DeviceList");
            _liveManager = AppManager.Instance.GetManager<ILiveUSManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            RefreshTerminalsCommand = new RelayCommand(OnRefreshCommandExecute);
            // The handler is attached before the first load, so a change raised after this point
            // also rebuilds the list.
            _liveManager.TerminalsChanged += OnTerminalsChanged;
            Terminals = new ObservableCollection<TerminalItemViewModel>();
            ReloadTerminals();
        }

        private void OnTerminalsChanged(object sender, EventArgs e)
        {
            // Reload errors are logged here rather than thrown back into the manager's event
            // raiser.
            try
            {
                ReloadTerminals();
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($@"ChooseTerminalPageViewModel OnTerminalsChanged Exception: {exception}");
            }
        }

        private async void OnRefreshCommandExecute()
        {
            try
            {
                // The finally block clears IsBusy whether the refresh completes or throws.
                IsBusy = true;
                await _liveManager.RefreshTerminalsAsync(string.Empty, false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void ReloadTerminals()
        {
            // If the manager's Terminals is null, the chain yields null and the current list is
            // left as it is. For example, online A (older), offline B (newest) and online C
            // (newest) sort as C, A, B.
            var terminals = _liveManager.Terminals
                ?.OrderByDescending(m => m.IsOnline)?.ThenByDescending(m => m.CreateTime)
                ?.Select(m => new TerminalItemViewModel(m));
            if (terminals == null) return;
            // Every change to Terminals runs through MainDispatcher.Invoke, while the sorting
            // query runs on the calling thread.
            _platformManager.MainDispatcher.Invoke(() =>
            {
                Terminals.Clear();
            });
            // The Select is lazy, so new TerminalItemViewModel objects are created during this
            // loop on every reload. Each one is added in its own dispatcher call.
            foreach (var item in terminals)
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    Terminals.Add(item);
                });
            }
        }

        /// <summary>
        /// The list window opened: the list follows the manager's terminals again and is read anew.
        /// </summary>
        public void InitTerminals()
        {
            // Removing the handler first keeps it from being attached twice, for example after the
            // constructor's subscription or a repeated InitTerminals.
            _liveManager.TerminalsChanged -= OnTerminalsChanged;
            _liveManager.TerminalsChanged += OnTerminalsChanged;
            ReloadTerminals();
        }

        /// <summary>
        /// The list window closed: the manager's changes no longer reach the list.
        /// </summary>
        public void UnInitTerminals()
        {
            _liveManager.TerminalsChanged -= OnTerminalsChanged;
        }

        public override void Dispose()
        {
            _liveManager.TerminalsChanged -= OnTerminalsChanged;
            base.Dispose();
        }
    }
}
