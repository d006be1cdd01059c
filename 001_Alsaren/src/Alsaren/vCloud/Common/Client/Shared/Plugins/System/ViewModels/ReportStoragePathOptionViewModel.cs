/*
 * Lets the user set a report storage path for each organization and choose which path is the
 * default. The option first syncs the parameter with the account manager's current organizations.
 * It then rebuilds its entry list, and it repeats this whenever the account manager raises
 * TerminalsChanged. Selecting an entry marks it as default and clears the flag on the entry it
 * replaces. Each entry wraps a ReportPathInfo and saves user settings directly when its default
 * flag or its path changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels
{
    public class ReportStoragePathOptionViewModel : SettingOptionViewModel<EnumReportStorageParameter>
    {
        private readonly IAccountManager _accountManager;
        private ReportPathInfoViewModel _selectedPathInfo;

        public ObservableCollection<ReportPathInfoViewModel> PathInfoes { get; }

        public ReportPathInfoViewModel SelectedPathInfo
        {
            get { return _selectedPathInfo; }
            // The old entry is cleared before the new one is set. Each IsDefault change saves
            // settings, so switching between two entries saves twice.
            set
            {
                if (_selectedPathInfo != value)
                {
                    if (_selectedPathInfo != null)
                    {
                        _selectedPathInfo.IsDefault = false;
                    }
                    _selectedPathInfo = value;
                    if (_selectedPathInfo != null)
                    {
                        _selectedPathInfo.IsDefault = true;
                    }
                    this.OnPropertyChanged(() => this.SelectedPathInfo);
                }
            }
        }

        public ReportStoragePathOptionViewModel(EnumReportStorageParameter parameter)
            : base(parameter)
        {
            PathInfoes = new ObservableCollection<ReportPathInfoViewModel>();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            this.InitializePathInfoes();
            this._accountManager.TerminalsChanged += this.OnTerminalsChanged;
        }

        private void OnTerminalsChanged(object sender, EventArgs eventArgs)
        {
            this.InitializePathInfoes();
        }

        private void InitializePathInfoes()
        {
            // Syncing comes first so that the list built below matches the current organizations.
            this.Parameter.SychronizeReportPathInfoes(this._accountManager.Organizations);
            // The old wrappers are discarded here, but _selectedPathInfo still points at one of
            // them until the selection is reassigned below.
            this.PathInfoes.Clear();
            foreach (var pathInfo in this.Parameter.ReportsPathInfoes)
            {
                this.PathInfoes.Add(new ReportPathInfoViewModel(pathInfo));
            }
            // The lookup reads the new entries' flags before the setter runs, so an entry already
            // flagged as default keeps its selection.
            this.SelectedPathInfo = this.PathInfoes.FirstOrDefault(x => x.IsDefault);
            // When no entry is flagged, the first entry becomes the default and is saved as such.
            // When the list is empty, the selection becomes null.
            if (this.SelectedPathInfo == null)
            {
                this.SelectedPathInfo = this.PathInfoes.FirstOrDefault();
            }
        }
    }

    public class ReportPathInfoViewModel : ViewModel
    {
        private readonly ReportPathInfo _reportPathInfo;

        public bool IsDefault
        {
            get { return _reportPathInfo.IsDefault; }
            set
            {
                // Settings are saved only when the flag actually changes.
                if (_reportPathInfo.IsDefault != value)
                {
                    _reportPathInfo.IsDefault = value;
                    this.SaveValue();
                }
            }
        }

        public string OrganizationName
        {
            get { return _reportPathInfo.OrganizationName; }
        }

        public string Path
        {
            get { return _reportPathInfo.Path; }
            set
            {
                if (_reportPathInfo.Path != value)
                {
                    _reportPathInfo.Path = value;
                    this.SaveValue();
                    this.OnPropertyChanged(() => this.Path);
                }
            }
        }

        public ReportPathInfoViewModel(ReportPathInfo reportPathInfo)
        {
            _reportPathInfo = reportPathInfo;
        }

        /// <summary>
        /// This saves the whole user setting, not only this entry.
        /// </summary>
        private void SaveValue()
        {
            var manager = AppManager.Instance.GetManager<ISystemManager>();
            manager.SaveUserSetting();
        }

    }
}
