/*
 * Holds a filter's selectable organizations and terminals as two NotificationLists filled from the
 * account manager, and re-raises their change reports as OrganizationOptionsChanged and
 * TerminalOptionsChanged. Each list rebuild and each organization toggle runs under a lock, so
 * listeners get one net report per list. Reset, and any TerminalsChanged from the account manager,
 * reload both lists; selecting or clearing an organization adds or removes entries for that
 * organization's terminals. The Id and Description properties read only selected options,
 * InternalExecute logs and raises InternalExecuted, and Dispose drops the account manager
 * subscription taken in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Controls;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Models;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Models
{
    internal abstract class AssignedTerminalsFilter : IAssignedTerminalsFilter
    {
        public event EventHandler InternalExecuted;
        public event EventHandler<CollectionChangedArgs<OrgainzationOption>> OrganizationOptionsChanged;
        public event EventHandler<CollectionChangedArgs<TerminalOption>> TerminalOptionsChanged;

        /// <summary>
        /// Count always returns this fixed value, whatever the lists hold or StartIndex is.
        /// </summary>
        private const int DefaultRecordCount = 20;
        private readonly IAccountManager _accountManager;
        private NotificationList<OrgainzationOption> _organizationInfos;
        private NotificationList<TerminalOption> _terminalInfos;

        public string Keyword { get; set; }
        public int StartIndex { get; set; }
        public int Count => DefaultRecordCount;

        /// <summary>
        /// Each getter builds a new list from the options selected at that moment, so callers get a
        /// snapshot; since options start selected, all ids are returned until some are cleared.
        /// </summary>
        public IEnumerable<string> OrganizationIds
        {
            get { return _organizationInfos.Where(x => x.IsSelected).Select(x => x.Id).ToList(); }
        }

        public IEnumerable<string> TerminalIds
        {
            get { return _terminalInfos.Where(x => x.IsSelected).Select(x => x.Id).ToList(); }
        }

        public IEnumerable<string> OrganizationDescriptions
        {
            get { return _organizationInfos.Where(x => x.IsSelected).Select(x => x.Description).ToList(); }
        }

        public IEnumerable<string> TerminalDescriptions
        {
            get { return _terminalInfos.Where(x => x.IsSelected).Select(x => x.Description).ToList(); }
        }

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        /// <summary>
        /// The lists start empty; they are filled only by Reset, through SetDefaults, or by a
        /// TerminalsChanged event.
        /// </summary>
        protected AssignedTerminalsFilter()
        {
            _organizationInfos =
                new NotificationList<OrgainzationOption>(OnOrganizationCollectionChangedCallback);
            _terminalInfos = new NotificationList<TerminalOption>(OnTerminalCollectionChangedCallback);

            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            _accountManager.TerminalsChanged += OnAssignedTerminalsChanged;
        }

        private void OnTerminalCollectionChangedCallback(object sender,
            CollectionChangedArgs<TerminalOption> collectionChangedArgs)
        {
            OnTerminalOptionsChanged(collectionChangedArgs);
        }

        private void OnOrganizationCollectionChangedCallback(object sender,
            CollectionChangedArgs<OrgainzationOption> collectionChangedArgs)
        {
            OnOrganizationOptionsChanged(collectionChangedArgs);
        }

        private void OnAssignedTerminalsChanged(object sender, EventArgs e)
        {
            RestAssignTerminals();
        }

        protected void InternalExecute()
        {
            OnInternalExecuted();
        }

        public void Reset()
        {
            SetDefaults();
        }

        /// <summary>
        /// An override that skips the base version leaves the keyword, start index and both lists
        /// unchanged.
        /// </summary>
        protected virtual void SetDefaults()
        {
            Keyword = string.Empty;
            StartIndex = 0;
            RestAssignTerminals();
        }

        private void RestAssignTerminals()
        {
            // Old options are unhooked before removal so a discarded option's selection no longer
            // edits the terminal list. The option classes keep reference equality and each reload
            // creates new objects, so the net report lists every old option as removed and every
            // new one as added.
            using (_organizationInfos.LockOnCollectionChanged())
            {
                foreach (var item in _organizationInfos.ToList())
                {
                    item.SelectedChanged -= OrgOnSelectedChanged;
                    _organizationInfos.Remove(item);
                }

                foreach (OrganizationInfo organizationInfo in _accountManager.Organizations.ToList())
                {
                    var item = new OrgainzationOption(organizationInfo);
                    item.SelectedChanged += OrgOnSelectedChanged;
                    _organizationInfos.Add(item);
                }
            }

            // Terminal options have no handlers attached, so clearing them needs no unhooking.
            using (_terminalInfos.LockOnCollectionChanged())
            {
                _terminalInfos.Clear();
                // The full terminal list is shown newest first by CreateTime, whichever
                // organizations are selected.
                foreach (var terminal in _accountManager.Terminals.OrderByDescending(t => t.CreateTime).ToList())
                {
                    _terminalInfos.Add(new TerminalOption(terminal));
                }
            }
        }

        /// <summary>
        /// Toggling an organization changes the terminal list under one lock, so listeners get a
        /// single report per toggle. Selecting appends a new option for each of that organization's
        /// terminals after the existing ones; clearing removes, for each such terminal, the first
        /// option with the same Id.
        /// </summary>
        private void OrgOnSelectedChanged(object sender, EventArgs eventArgs)
        {
            var orgOption = sender as OrgainzationOption;
            if (orgOption != null)
            {
                using (_terminalInfos.LockOnCollectionChanged())
                {
                    if (orgOption.IsSelected)
                    {
                        foreach (var ter in _accountManager.Terminals.Where(x => x.OrganizationId == orgOption.Id)
                            .ToList())
                            _terminalInfos.Add(new TerminalOption(ter));
                    }
                    else
                    {
                        foreach (var ter in _accountManager.Terminals.Where(x => x.OrganizationId == orgOption.Id)
                            .ToList())
                        {
                            var terOption = _terminalInfos.FirstOrDefault(x => x.Id == ter.Id);
                            if (terOption != null)
                                _terminalInfos.Remove(terOption);
                        }
                    }
                }
            }
        }

        protected virtual void OnOrganizationOptionsChanged(CollectionChangedArgs<OrgainzationOption> e)
        {
            OrganizationOptionsChanged?.Invoke(this, e);
        }

        protected virtual void OnTerminalOptionsChanged(CollectionChangedArgs<TerminalOption> e)
        {
            TerminalOptionsChanged?.Invoke(this, e);
        }

        public virtual void Dispose()
        {
            _accountManager.TerminalsChanged -= OnAssignedTerminalsChanged;
        }

        protected virtual void OnInternalExecuted()
        {
            // The log line is written before subscribers run.
            Logger.WriteLineVerbose($"Filter {GetType().Name} InternalExecuted");

            InternalExecuted?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Presents one stored record as a selectable entry whose Id comes from the record and whose
    /// Description each subclass chooses; SelectedChanged fires only when IsSelected actually
    /// changes value.
    /// </summary>
    public abstract class FilterOption<T> : IFilterOption where T : ILocalDbStorage
    {
        protected T Data;

        public event EventHandler SelectedChanged;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnSelectedChanged();
                }
            }
        }

        public string Id => Data.Id;

        public abstract string Description { get; }

        /// <summary>
        /// Options start selected, so a new option counts toward the selected Ids until it is
        /// cleared.
        /// </summary>
        private bool _isSelected = true;

        protected FilterOption(T data)
        {
            Data = data;
        }

        private void OnSelectedChanged()
        {
            SelectedChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class OrgainzationOption : FilterOption<OrganizationInfo>
    {
        public override string Description => Data.DisplayName;

        public OrgainzationOption(OrganizationInfo data) : base(data)
        {
        }
    }

    public class TerminalOption : FilterOption<TerminalInfo>
    {
        public override string Description => Data.TerminalDisplayName;

        public TerminalOption(TerminalInfo data) : base(data)
        {
        }
    }
}
