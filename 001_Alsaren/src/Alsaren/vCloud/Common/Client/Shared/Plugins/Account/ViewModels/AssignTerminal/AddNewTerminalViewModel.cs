/*
 * View model for a page that either creates a new terminal or assigns an existing one to the
 * signed-in account. The constructor takes three managers from AppManager and subscribes to two
 * account manager events, which Dispose removes again. Region choices cascade. Setting the country
 * fills provinces for China or cities elsewhere. Setting a province fills its cities. Setting a
 * city either loads the organization list at once on a PC login, or on a mobile login marks the
 * region as changed so the selection page reloads organizations later. The TerminalIsExsit flag,
 * set by the constructor or by a server search, decides whether Submit assigns or creates, and
 * IsBusy is raised around each server call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;
using System.Windows.Input;
using Alsaren.vCloud.Protocol.Infrastructures;
using System.Collections.ObjectModel;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal
{
    /// <summary>
    /// Instances should be disposed so the account manager stops calling back into the two handlers
    /// added in the constructor.
    /// </summary>
    public class AddNewTerminalViewModel : BasePageViewModel, IAddNewTerminalViewModel
    {
        #region Fields.

        /// <summary>
        /// Resolved once in the constructor; the other members use these without null checks.
        /// </summary>
        private readonly IAccountManager _accountManager;
        private readonly IPlatformManager _platformManager;
        private readonly IUIManager _uiManager;

        private String _terminalName;
        private String _terminalModel;
        private String _password;
        private String _repeatPassword;
        private String _organizationDispalyName;
        private String _selectedProvince;
        private String _selectedCity;
        private String _terminalDescription;
        /// <summary>
        /// Filled by TermianlCoverChanged and sent to the server only when the user changed the
        /// cover image.
        /// </summary>
        private byte[] _originalCoverImage;
        private Boolean _isPasswordVisible;
        private TeminalImageViewModel _terminalImage;
        /// <summary>
        /// Decides in OnSubmitCommand whether Submit assigns an existing terminal or creates a new
        /// one.
        /// </summary>
        private Boolean _terminalIsExsit;
        private Boolean _isAlsaren;
        /// <summary>
        /// Kept so its OrganizationSelected handler can be detached before the next selection page
        /// is built.
        /// </summary>
        private SelectOrganizationPageViewModel _selectOrganizationViewModel;
        private OrganizationInfo _organizationInfo;
        private Boolean _supportLive;
        /// <summary>
        /// Set only on mobile logins when the city changes; it makes the next select-organization
        /// command fetch organizations again.
        /// </summary>
        private Boolean _isRegionChanged;
        /// <summary>
        /// Backing list for the mobile selection page; OnOrganizationSelected may add or remove
        /// entries in it.
        /// </summary>
        private List<OrganizationInfo> _organizations;
        private String _selectedCountry;
        private Boolean _isForeign;


        public String TerminalName
        {
            get { return _terminalName; }
            set
            {
                if (_terminalName != value)
                {
                    _terminalName = value;
                    OnPropertyChanged("TerminalName");
                    // On a PC login every non-empty change, including the one made in the
                    // constructor, starts a server existence search. The managers are assigned
                    // before the constructor sets this property, so that first search can use
                    // them. Mobile users trigger the search through SearchCommand instead.
                    if (_platformManager.LoginSource == LoginSource.PersonalComputer && !String.IsNullOrEmpty(_terminalName))
                    {
                        OnSearch(null);
                    }
                }
            }
        }


        public String TerminalModel
        {
            get { return _terminalModel; }
            set
            {
                if (_terminalModel != value)
                {
                    _terminalModel = value;
                    OnPropertyChanged("TerminalModel");
                }
            }
        }


        public String Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        public String RepeatPassword
        {
            get { return _repeatPassword; }
            set
            {
                if (_repeatPassword != value)
                {
                    _repeatPassword = value;
                    OnPropertyChanged("RepeatPassword");
                }
            }
        }


        public String OrganizationDispalyName
        {
            get { return _organizationDispalyName; }
            set
            {
                if (_organizationDispalyName != value)
                {
                    _organizationDispalyName = value;
                    OnPropertyChanged("OrganizationDispalyName");
                }
            }
        }


        public String SelectedProvince
        {
            get { return _selectedProvince; }
            set
            {
                // Null or empty values are ignored, so this setter cannot clear the province.
                // OnSelectedcoutryChanged writes the field directly when a non-China country has
                // no provinces.
                if (_selectedProvince != value && !String.IsNullOrEmpty(value))
                {
                    _selectedProvince = value;
                    OnPropertyChanged("SelectedProvince");
                    OnSelectedprovinceChanged();
                }
            }
        }


        public String SelectedCity
        {
            get { return _selectedCity; }
            set
            {
                // Empty values are ignored here as well. The effect of a new city depends on the
                // login source: a PC login fetches organizations now, while a mobile login defers
                // the fetch to OnSelectOrganizationCommand and resets the displayed organization.
                if (_selectedCity != value && !String.IsNullOrEmpty(value))
                {
                    _selectedCity = value;
                    OnPropertyChanged("SelectedCity");
                    switch (_platformManager.LoginSource)
                    {
                        case LoginSource.PersonalComputer:
                            LoadOrganizationList(_selectedCountry,_selectedProvince, _selectedCity);
                            break;
                        case LoginSource.MobileDevice:
                            _isRegionChanged = true;
                            OnSelectedCityChanged();
                            break;
                    }
                }
            }
        }


        public String TerminalDescription
        {
            get { return _terminalDescription; }
            set
            {
                if (_terminalDescription != value)
                {
                    _terminalDescription = value;
                    OnPropertyChanged("TerminalDescription");
                }
            }
        }

        public Boolean IsPasswordVisible
        {
            get { return this._isPasswordVisible; }
            set
            {
                if (this._isPasswordVisible != value)
                {
                    this._isPasswordVisible = value;
                    OnPropertyChanged("IsPasswordVisible");
                }
            }
        }


        public TeminalImageViewModel TerminalImage
        {
            get
            {
                return _terminalImage;
            }
            set
            {
                // No equality check, so assigning the same instance still raises the change
                // notification.
                _terminalImage = value;
                OnPropertyChanged("TerminalImage");
            }
        }

        public Boolean TerminalIsExsit
        {
            get { return _terminalIsExsit; }
            set
            {
                if (_terminalIsExsit != value)
                {
                    _terminalIsExsit = value;
                    OnPropertyChanged("TerminalIsExsit");
                }
            }
        }

        public Boolean IsAlsaren
        {
            get { return _isAlsaren; }
            set
            {
                _isAlsaren = value;
                OnPropertyChanged("IsAlsaren");
            }
        }

        public Boolean SupportLive
        {
            get { return _supportLive; }
            set
            {
                if (_supportLive != value)
                {
                    _supportLive = value;
                    OnPropertyChanged("SupportLive");
                }
            }
        }

        public String SelectedCountry
        {
            get { return _selectedCountry; }
            set
            {
                // A new non-empty country starts the province and city cascade in
                // OnSelectedcoutryChanged.
                if (_selectedCountry != value && !String.IsNullOrEmpty(value))
                {
                    _selectedCountry = value;
                    OnPropertyChanged("SelectedCountry");
                    OnSelectedcoutryChanged();
                }
            }
        }

        public Boolean IsForeign
        {
            get
            { return _isForeign; }
            set
            {
                if (_isForeign != value)
                {
                    _isForeign = value;
                    OnPropertyChanged("IsForeign");
                }
            }
        }

        #endregion

        #region Command.

        public ButtonCommand PasswordVisibleCommand
        {
            get;
            private set;
        }
        public IList<String> Countries { get; private set; }

        public IList<String> Provinces { get; private set; }

        public IList<String> Cities { get; private set; }

        public ButtonCommand SelectOrganizationCommand
        {
            get;
            private set;
        }

        public ButtonCommand SearchCommand
        {
            get;
            private set;
        }

        public ButtonCommand SubmitCommand
        {
            get;
            private set;
        }

        public ICommand CheckedCommand
        {
            get;
            private set;
        }

        #endregion

        public ObservableCollection<OrganizationInfo> OrganizationList
        {
            get;
            private set;
        }


        public OrganizationInfo SelectedOrganization
        {
            get { return _organizationInfo; }
            set
            {
                if (_organizationInfo != value)
                {
                    _organizationInfo = value;
                    // The display name follows the selection; a null selection gives an empty
                    // string, which CheckOrganization reports as missing.
                    OrganizationDispalyName = _organizationInfo == null?string.Empty:_organizationInfo.DisplayName;
                    OnPropertyChanged(() => SelectedOrganization);
                }
            }
        }

        /// <summary>
        /// Order matters here. The managers come first, then the commands, then TerminalName, which
        /// may already start a search on a PC login. Init runs last and sets the country, which
        /// cascades down to province and city.
        /// </summary>
        public AddNewTerminalViewModel(String terminalName, Boolean isAlsaren, Boolean terminalExist)
        {
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            // Both subscriptions are removed in Dispose.
            _accountManager.TermianlCoverChanged += TermianlCoverChanged;
            _accountManager.RequestFinished += OnRequestFinished;
            PasswordVisibleCommand = new ButtonCommand(OnPasswordVisible);
            SubmitCommand = new ButtonCommand(OnSubmitCommand, "Submit");
            SelectOrganizationCommand = new ButtonCommand(OnSelectOrganizationCommand);
            SearchCommand = new ButtonCommand(OnSearch);
            CheckedCommand = new ButtonCommand(OnChecked);
            TerminalName = terminalName;
            IsAlsaren = isAlsaren;
            TerminalIsExsit = terminalExist;
            Init();
        }

        private void OnRequestFinished(object sender, bool e)
        {
            // The event's flag is inverted into IsBusy: true clears the busy state and false sets
            // it.
            IsBusy = !e;
        }

        private void Init()
        {
            // Created empty so CheckOrganizationName and AddNewOrganization have a list before any
            // load finishes; LoadOrganizationList later replaces it with a new instance.
            OrganizationList = new ObservableCollection<OrganizationInfo>();
            Countries = RegionHelper.GetCountryNames().ToList();
            // Setting the first country runs the whole cascade. For China, the provinces load, the
            // first province is chosen, its cities load and the first city is chosen, which on a
            // PC login starts the organization load. An empty country list yields null, which the
            // setter ignores.
            SelectedCountry = Countries.FirstOrDefault();
            OnPropertyChanged(() => Countries);
            IsPasswordVisible = true;
            TerminalImage = new TeminalImageViewModel();
            // Placeholder text; CheckOrganization treats this exact translated string as "no
            // organization chosen".
            OrganizationDispalyName = TranslateHelper.Translate("SelectOrganization");
        }


        private void TermianlCoverChanged(object sender, TerminalCoverIamgeChangedArgs e)
        {
            // Only images of the Original type are kept; when several arrive, the last one wins.
            foreach (var item in e.Items)
            {
                switch (item.IamgeType)
                {
                    case CoverIamgeType.Original:
                        _originalCoverImage = item.ImageData;
                        break;
                }
            }
        }

        private void OnSelectedcoutryChanged()
        {
            if (!String.IsNullOrEmpty(_selectedCountry))
            {
                // The China country name is matched in either of its two spellings; only then are
                // provinces used.
                if (_selectedCountry == "中国" || _selectedCountry == "China")
                {
                    Provinces = RegionHelper.GetChinaProvinces().ToList();
                    OnPropertyChanged(() => Provinces);
                    SelectedProvince = Provinces.FirstOrDefault();
                    IsForeign = false;
                }
                else
                {
                    // Other countries skip provinces. The province field is cleared directly
                    // because the SelectedProvince setter rejects empty values, and the first city
                    // is chosen through the setter so its side effects run.
                    Cities = RegionHelper.GetOtherCountryCities(_selectedCountry).ToList();
                    OnPropertyChanged(() => Cities);
                    _selectedProvince = string.Empty;
                    SelectedCity = Cities.FirstOrDefault();
                    IsForeign = true;
                }
            }
            else
            {
                Provinces.Clear();
                Cities.Clear();
                SelectedCity = string.Empty;
                SelectedProvince = string.Empty;
            }
        }

        private void OnSelectedprovinceChanged()
        {
            if (!String.IsNullOrEmpty(_selectedProvince))
            {
                Cities = RegionHelper.GetChinaCities(_selectedProvince).ToList();
                OnPropertyChanged(() => Cities);
                SelectedCity = Cities.FirstOrDefault();
            }
            else
            {
                Cities.Clear();
                SelectedCity = string.Empty;
            }
        }

        private async void OnSelectOrganizationCommand(Object obj)
        {
            // Nothing happens until both a country and a city are chosen.
            if(!string.IsNullOrEmpty(_selectedCountry) && !string.IsNullOrEmpty(_selectedCity))
            {
                // Organizations are fetched only after a region change, so reopening the page for
                // the same city reuses the earlier list.
                if (_isRegionChanged)
                {
                    IsBusy = true;
                    _organizations = (await _accountManager.GetOrganizationInfosAsync(_selectedCountry,_selectedProvince, _selectedCity)).ToList();
                    _isRegionChanged = false;
                    IsBusy = false;
                }
                // Detaching the old page's handler stops an older page from updating this view
                // model.
                if(_selectOrganizationViewModel != null)
                {
                    // Cancel the previous events registration.
                    this._selectOrganizationViewModel.OrganizationSelected -= OnOrganizationSelected;
                }
                _selectOrganizationViewModel = new SelectOrganizationPageViewModel(_organizations);
                _selectOrganizationViewModel.OrganizationSelected += OnOrganizationSelected;
                await _uiManager.ShowPageAsync<ISelectOrganizationPageViewModel>(_selectOrganizationViewModel, false, true);
            }
        }

        private void OnSelectedCityChanged()
        {
            // Puts the placeholder back, so submit validation asks for a new organization after
            // the city changes.
            OrganizationDispalyName = TranslateHelper.Translate("SelectOrganization");
        }

        /// <summary>
        /// Async void, so every exception must be handled inside: a failure shows a hint and is
        /// logged, and finally always clears IsBusy. A null result leaves the current list
        /// unchanged.
        /// </summary>
        private async void LoadOrganizationList(String country,String province, String city)
        {
            try
            {
                IsBusy = true;

                var serverOrganizationInfos = await _accountManager.GetOrganizationInfosAsync(country,province, city);
                if (serverOrganizationInfos != null)
                {
                    var organizations = serverOrganizationInfos.ToList();
                    // A new collection instance is assigned, so the explicit property change is
                    // needed for bindings to pick it up.
                    OrganizationList = new ObservableCollection<OrganizationInfo>(organizations);
                    OnPropertyChanged(() => OrganizationList);
                    // The first organization is selected automatically; an empty result selects
                    // null and so empties the display name.
                    SelectedOrganization = OrganizationList.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                _uiManager.ShowHintMessage("CanNotGetOrganiztionList");
                Logger.WriteLineError(String.Format("{0}{1}{2}{3}", "CanNotGetOrganiztionList", " ex:", ex, ""));
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnOrganizationSelected(object sender, OrganizationInfo organizationInfo)
        {
            // The field is written directly, bypassing the SelectedOrganization setter, so only
            // the display name below raises a change.
            _organizationInfo = organizationInfo;
            // At most one entry with an empty Id stays in _organizations: earlier ones are removed
            // before this one is added.
            if (string.IsNullOrEmpty(organizationInfo.Id))
            {
                _organizations.RemoveAll(x => string.IsNullOrEmpty(x.Id));
                _organizations.Add(organizationInfo);
            }

            OrganizationDispalyName = _organizationInfo.DisplayName;
        }

        /// <summary>
        /// Adds to the PC organization list and selects the entry through the setter, which also
        /// updates the display name.
        /// </summary>
        public void AddNewOrganization(OrganizationInfo organizationInfo)
        {
            OrganizationList.Add(organizationInfo);
            this.SelectedOrganization = organizationInfo;
        }

        /// <summary>
        /// Check input organization name equals to any one of our organization list.
        /// </summary>
        /// <param name="name">Current organization name</param>
        /// <returns>True for Not exist and False for exist. </returns>
        public Boolean CheckOrganizationName(String name)
        {
            // Exact, case-sensitive match on OrganizationName; true means no organization in the
            // list has this name.
            if(OrganizationList.FirstOrDefault(x=>x.OrganizationName == name) != null)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Check input organization description equals to any one of our organization list.
        /// </summary>
        /// <param name="description">Current organization description</param>
        /// <returns>True for Not exist and False for exist. </returns>
        public Boolean CheckOrganizationDescription(String description)
        {
            // Same rule as CheckOrganizationName, applied to Description.
            if(OrganizationList.FirstOrDefault(x=>x.Description == description)!= null)
            {
                return false;
            }
            return true;
        }


        private void OnPasswordVisible(Object obj)
        {
            IsPasswordVisible = !IsPasswordVisible;
        }

        /// <summary>
        /// Collects one message slot per check in a fixed order and returns the first non-empty
        /// one, so the user sees one problem at a time. The order is name, model, password,
        /// organization, country, city, description, then province for China only, password
        /// mismatch, name longer than 20 and description longer than 50. For example, an empty
        /// model plus mismatched passwords returns only the model note.
        /// </summary>
        private String CheckParameter()
        {
            var unParameterList = new List<String>
            {
                CheckParameter(_terminalName, "TerminalNameNote"),
                CheckParameter(_terminalModel, "TerminalModelNote"),
                CheckParameter(_password, "TerminalPasswordNote"),
                CheckOrganization(_organizationDispalyName, "OrganizationNote"),
                CheckParameter(_selectedCountry, "CountryNote"),
                CheckParameter(_selectedCity, "TerminalCityNote"),
                CheckParameter(_terminalDescription, "TerminalDescriptionNote")
            };
            if (_selectedCountry == "中国" || _selectedCountry == "China")
            {
                unParameterList.Add(CheckParameter(_selectedProvince, "TerminnalProvinceNote"));
            }
            if (_password != _repeatPassword)
            {
                unParameterList.Add(TranslateHelper.Translate("TerminalPasswordNotMatch"));
            }
            if (_terminalName != null && _terminalName.Length > 20)
            {
                unParameterList.Add(TranslateHelper.Translate("TerminalNameLengthError"));
            }

            if (_terminalDescription != null && _terminalDescription.Length > 50)
            {
                unParameterList.Add(TranslateHelper.Translate("TerminalDescriptionLengthError"));
            }
            // FirstOrDefault gives null when every entry is empty; that becomes String.Empty,
            // which callers read as "valid".
            var result = unParameterList.FirstOrDefault(x => x != String.Empty);
            return result ?? String.Empty;
        }

        /// <summary>
        /// Accepts 6 to 20 characters inclusive: 5 fails, 6 and 20 pass, 21 fails. Callers run it
        /// only after the blank-password check has passed.
        /// </summary>
        private Boolean CheckPassworLength()
        {
            if (_password.Length < 6 || _password.Length > 20)
            {
                return false;
            }
            return true;
        }

        private String CheckOrganization(String parameter, String messageKey)
        {
            var result = String.Empty;
            // The placeholder text counts the same as a blank value, so the field is valid only
            // after a real organization name is shown.
            if (parameter == TranslateHelper.Translate("SelectOrganization") || String.IsNullOrWhiteSpace(parameter))
            {
                result = TranslateHelper.Translate(messageKey);

            }
            return result;
        }

        private String CheckParameter(String parameter, String messageKey)
        {
            var result = String.Empty;
            if (String.IsNullOrWhiteSpace(parameter))
            {
                result = TranslateHelper.Translate(messageKey);
            }
            return result;
        }

        /// <summary>
        /// TerminalIsExsit comes from the constructor argument or from the latest OnSearch result.
        /// </summary>
        private void OnSubmitCommand(Object obj)
        {
            if (TerminalIsExsit)
            {
                OnAssignTerminal();
            }
            else
            {
                OnCreateTermianl();
            }
        }


        private async void OnCreateTermianl()
        {
            try
            {
                // Field validation runs first, then the password length check, and the server is
                // called only if both pass.
                var message = CheckParameter();
                if (!String.IsNullOrEmpty(message))
                {
                    _uiManager.ShowHintMessage(message);
                    return;
                }
                if(!CheckPassworLength())
                {
                    _uiManager.ShowHintMessage("PasswordLengthError");
                    return;
                }
                IsBusy = true;
                // Organization data comes from _organizationInfo, while validation only checked
                // the displayed name.
                var terminalInfo = new NewTerminalInfo(TerminalName, Password, TerminalModel, SelectedCountry,SelectedProvince, _selectedCity, TerminalDescription, this._organizationInfo.Id, _organizationInfo.OrganizationName, _organizationInfo.Description, SupportLive);

                AssignResult result;
                // Both images are sent only when the user changed the cover; otherwise both
                // arguments are null.
                if (TerminalImage.CoverChanged)
                {
                    result = await _accountManager.AddNewTermianlAsync(terminalInfo, _originalCoverImage, TerminalImage.ImageData);
                }
                else
                {
                    result = await _accountManager.AddNewTermianlAsync(terminalInfo, null, null);
                }

                // Only Success closes the page; every other result shows a hint and leaves the
                // input in place for another try.
                switch (result)
                {
                    case AssignResult.Success:
                        _uiManager.ShowHintMessage("CreateTerminalSuccess");
                        OnClosedRequest();
                        break;
                    case AssignResult.RequestTimeOut:
                        _uiManager.ShowHintMessage("RequestTimeOut");
                        break;
                    case AssignResult.ExccedMaxRegisterTerminalCount:
                        _uiManager.ShowHintMessage("ExccedMaxRegisterTerminalCount");
                        break;
                    case AssignResult.TerminalExist:
                        _uiManager.ShowHintMessage("TerminalIsExist");
                        break;
                    case AssignResult.DuplicatedOrganizationName:
                        _uiManager.ShowHintMessage("DuplicatedOrganizationName");
                        break;
                    case AssignResult.UploadCoverFail:
                        _uiManager.ShowHintMessage("UploadCoverFail");
                        break;
                    default:
                        _uiManager.ShowHintMessage("CreateTerminalFail");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged without a hint to the user; finally still clears IsBusy.
                Logger.WriteLineError(string.Format("{0}, ex:{1}", "Create terminal Failed", ex));
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        private async void OnAssignTerminal()
        {
            try
            {
                // The assign path checks only the name, the password and the match of the two
                // passwords; region and organization are not required.
                var message = CheckTermianlAndPassword();
                if (!String.IsNullOrWhiteSpace(message))
                {
                    _uiManager.ShowHintMessage(message);
                    return;
                }
                if (!CheckPassworLength())
                {
                    _uiManager.ShowHintMessage("PasswordLengthError");
                    return;
                }
                // Terminals already on the account are rejected locally, before any server call.
                if (CheckAssignTerminal())
                {
                    _uiManager.ShowHintMessage("ExistInTerminalList");
                    return;
                }
                IsBusy = true;
                var result = await _accountManager.AssignTerminalAsync(_terminalName, _password);

                // Any result not listed, timeouts included, is reported with the RequestTimeOut
                // message.
                switch (result)
                {
                    case AssignResult.Success:
                        _uiManager.ShowHintMessage("AssignTerminalSuccess");
                        OnClosedRequest();
                        break;
                    case AssignResult.WrongPassword:
                        _uiManager.ShowHintMessage("TerminalWrongPassword");
                        break;
                    case AssignResult.Fail:
                        _uiManager.ShowHintMessage("AssignTerminalFail");
                        break;
                    default:
                        _uiManager.ShowHintMessage("RequestTimeOut");
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("{0}, ex:{1}", "Assign terminal Failed", ex));
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        private async void OnChecked(Object obj)
        {
            // Toggles the flag that OnCreateTermianl passes into NewTerminalInfo.
            SupportLive = !SupportLive;
        }

        private async void OnSearch(Object obj)
        {
            try
            {
                // Blank names end the search without a hint or a server call.
                if (String.IsNullOrWhiteSpace(TerminalName))
                {
                    return;
                }

                if (CheckAssignTerminal())
                {
                    _uiManager.ShowHintMessage("ExistInTerminalList");
                    return;
                }
                IsBusy = true;
                var result = await _accountManager.IsTerminalExistingAsync(TerminalName);
                IsBusy = false;
                // Only Exist and NotExist change TerminalIsExsit; any other result leaves the
                // previous value and shows a timeout hint.
                switch (result)
                {
                    case CheckResult.Exist:
                        _uiManager.ShowHintMessage("TeminalExist");
                        this.TerminalIsExsit = true;
                        break;
                    case CheckResult.NotExist:
                        _uiManager.ShowHintMessage("TerminalNotExist");
                        this.TerminalIsExsit = false;
                        break;
                    default:
                        _uiManager.ShowHintMessage("RequestTimeOut");
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(String.Format("{0}, ex:{1}", "Search terminal exist Failed", ex));
            }
        }

        /// <summary>
        /// Reduced form of CheckParameter for the assign path, with the same rule of returning the
        /// first non-empty message.
        /// </summary>
        private String CheckTermianlAndPassword()
        {
            var unParameterList = new List<String>
            {
               CheckParameter(_terminalName, "TerminalNameNote"),
               CheckParameter(_password, "TerminalPasswordNote"),

            };
            if (_password != _repeatPassword)
            {
                unParameterList.Add(TranslateHelper.Translate("TerminalPasswordNotMatch"));
            }
            var result = unParameterList.FirstOrDefault(x => x != String.Empty);
            return result ?? String.Empty;
        }

        private Boolean CheckAssignTerminal()
        {
            // Copies the account's terminal list and compares names after lower-casing both, so
            // "Room-A" matches an assigned "room-a".
            var list = new List<TerminalInfo>(this._accountManager.Terminals);
            if (list.Find(x => x.Name.ToLower() == TerminalName.ToLower()) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Detaches the handlers added in the constructor so the account manager no longer calls
        /// this instance.
        /// </summary>
        public override void Dispose()
        {
            _accountManager.TermianlCoverChanged -= TermianlCoverChanged;
            _accountManager.RequestFinished -= OnRequestFinished;
        }
    }
}
