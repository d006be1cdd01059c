/*
 * Page view model for choosing an organization from a list passed in, or for entering a new one.
 * _organizationInfos holds the full list, and Organizations holds a filtered copy that is rebuilt
 * whenever the search text changes. Picking an entry that has an Id raises OrganizationSelected
 * and requests closing. Picking one without an Id opens the add form, prefilled with that entry's
 * name and description. Confirming the form validates the name and description and emits a new
 * OrganizationInfo whose Id is not set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;
using Alsaren.IUS.Common.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal
{
    class SelectOrganizationPageViewModel : BasePageViewModel,ISelectOrganizationPageViewModel
    {
        #region Fields

        private string _searchBarText;
        /// <summary>
        /// The unfiltered list from the constructor, never replaced. It is the source for filtering
        /// and for the duplicate checks in OnConfirmCommand.
        /// </summary>
        private readonly List<OrganizationInfo> _organizationInfos;
        private OrganizationInfo _selectOrganization;
        private bool _isAddOrganizationViewVisible;
        private string _newOrganizationName;
        private string _newOrganizationDescription;
        /// <summary>
        /// The filtered list shown to the user. It starts as the same reference as
        /// _organizationInfos and becomes a new list on each search.
        /// </summary>
        private List<OrganizationInfo> _organizations;
        #endregion

        #region Properties
        public OrganizationInfo SelectOrganization
        {
            get { return _selectOrganization; }
            set
            {
                if (_selectOrganization != value)
                {
                    _selectOrganization = value;
                    OnPropertyChanged("SelectOrganization");
                }
            }
        }
        public string NewOrganizationName
        {
            get { return _newOrganizationName; }
            set
            {
                if (_newOrganizationName != value)
                {
                    _newOrganizationName = value;
                    OnPropertyChanged("NewOrganizationName");
                }
            }
        }

        public string NewOrganizationDescription
        {
            get { return _newOrganizationDescription; }
            set
            {
                if (_newOrganizationDescription != value)
                {
                    _newOrganizationDescription = value;
                    OnPropertyChanged("NewOrganizationDescription");
                }
            }
        }

        public string SearchBarText
        {
            get { return _searchBarText; }
            set
            {
                if (_searchBarText != value)
                {
                    _searchBarText = value;

                    OnPropertyChanged("SearchBarText");
                    // OnSearch filters by SearchViewModel.SearchBarText rather than this
                    // property's field, so setting this property re-runs the filter with the
                    // search bar's current text.
                    OnSearch();
                }

            }
        }
        public List<OrganizationInfo> Organizations
        {
            get { return _organizations; }
            set
            {
                if (_organizations != value)
                {
                    _organizations = value;
                    OnPropertyChanged("Organizations");
                }
            }
        }
        public bool IsAddOrganizationViewVisible
        {
            get { return _isAddOrganizationViewVisible; }
            set
            {
                if (_isAddOrganizationViewVisible != value)
                {
                    _isAddOrganizationViewVisible = value;
                    OnPropertyChanged("IsAddOrganizationViewVisible");
                }
            }
        }
        public PrimarySearchBarViewModel SearchViewModel { get; }
        #endregion

        #region Events

        /// <summary>
        /// Raised with the chosen or newly entered organization just before the page asks to close.
        /// </summary>
        public event EventHandler<OrganizationInfo> OrganizationSelected;

        #endregion

        #region Commands

        public ButtonCommand SeletedCommand { get; }
        public ButtonCommand ChangeVisibleCommand { get; }
        public ButtonCommand ConfirmCommand { get; }
        #endregion

        #region Constructors
        /// <summary>
        /// organizations must not be null, since filtering and confirmation run LINQ over it.
        /// </summary>
        public SelectOrganizationPageViewModel(List<OrganizationInfo> organizations)
        {
            _organizationInfos = organizations;
            Organizations = organizations;

            SeletedCommand = new ButtonCommand(OnSeletedCommand);
            ChangeVisibleCommand = new ButtonCommand(OnChangeVisibleCommand);
            ConfirmCommand = new ButtonCommand(OnConfirmCommand);
            // OnSearch is given to the search bar as a callback and is also run from the
            // PropertyChanged handler whenever SearchBarText changes.
            SearchViewModel = new PrimarySearchBarViewModel(OnSearch);
            SearchViewModel.PropertyChanged += OnSearchTextPropertyChanged;
        }
        #endregion

        #region Focus


        #endregion

        #region Command


        /// <summary>
        /// obj must be an OrganizationInfo. Any other type makes the cast throw, and null throws at
        /// the Id check.
        /// </summary>
        private void OnSeletedCommand(object obj)
        {

            //组织选择，添加
            SelectOrganization = (OrganizationInfo)obj;
            // An entry without an Id is not finished, so it goes to the add form instead of being
            // returned.
            if (string.IsNullOrEmpty(SelectOrganization.Id))
            {
                OnChangeVisibleCommand(obj);
            }
            else
            {
                OnOrganizationSelected();
            }
        }

        private void OnSearchTextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SearchBarText")
            {
                OnSearch();
            }
        }
        private void OnSearch()
        {
            string keyword = SearchViewModel.SearchBarText;
            // string.Contains is an ordinal, case-sensitive match, and it throws if keyword is
            // null. For example, "Sales" matches "North Sales" but not "north sales". Each run
            // assigns a new list, so Organizations raises PropertyChanged even when the matches
            // are unchanged.
            Organizations = new List<OrganizationInfo>(_organizationInfos.Where(x => x.DisplayName.Contains(keyword)));
        }

        /// <summary>
        /// When the current selection has no Id, its name and description are copied into the form
        /// fields before the selection is cleared.
        /// </summary>
        private void OnChangeVisibleCommand(object obj)
        {
            if (SelectOrganization != null)
            {
                if (string.IsNullOrEmpty(SelectOrganization.Id))
                {
                    NewOrganizationName = SelectOrganization.OrganizationName;
                    NewOrganizationDescription = SelectOrganization.Description;
                }

                SelectOrganization = null;
            }
            // Visibility is toggled rather than set, so the same command both opens and closes the
            // form.
            IsAddOrganizationViewVisible = !IsAddOrganizationViewVisible;
        }
        /// <summary>
        /// Checks run in order, and the first one that fails shows its hint key and stops.
        /// </summary>
        private void OnConfirmCommand(object obj)
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();

            if (string.IsNullOrEmpty(NewOrganizationName))
            {
                uiManager.ShowHintMessage("OrganizationMessage");
                return;
            }
            if (string.IsNullOrEmpty(NewOrganizationDescription))
            {
                uiManager.ShowHintMessage("OrganizationDescriptionMessage");
                return;
            }
            // Only entries with an Id count as clashes, and the match is exact and case-sensitive.
            // A pending entry copied into the form therefore does not block itself.
            if (_organizationInfos.FirstOrDefault(x => (!string.IsNullOrEmpty(x.Id) && x.OrganizationName == NewOrganizationName)) != null)
            {
                uiManager.ShowHintMessage("ExistOrganizationName");
                return;
            }
            // A description equal to any existing organization's description is also rejected, not
            // just a duplicate name.
            if (_organizationInfos.FirstOrDefault(x => (!string.IsNullOrEmpty(x.Id) && x.Description == NewOrganizationDescription)) != null)
            {
                uiManager.ShowHintMessage("ExistOrganizationDescription");
                return;
            }
            if (IsAddOrganizationViewVisible)
            {
                IsAddOrganizationViewVisible = !IsAddOrganizationViewVisible;
            }
            // The new OrganizationInfo has no Id assigned, so receivers can tell it apart from
            // existing organizations.
            SelectOrganization = new OrganizationInfo { OrganizationName = NewOrganizationName, Description = NewOrganizationDescription };
            OnOrganizationSelected();
        }

        private void OnOrganizationSelected()
        {
            // Handlers run before OnClosedRequest, so they see the page still open.
            OrganizationSelected?.Invoke(this, SelectOrganization);
            OnClosedRequest();
        }


        #endregion

    }
}
