using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Modules.ProbApplicationModule.View
{
    /// <summary>
    /// Wraps one hardware probe slot: name, icon, enabled state and the application categories of
    /// the connected probe.
    /// </summary>
    public class ProbeSlotViewModel : ViewModel
    {
        #region Fields
        private ImageSource _icon;
        private readonly IProbeSlot _probeSlot;
        private readonly Action<ProbeSlotViewModel> _probeStateChangedCallback;
        private ApplicationViewModel _selectedApplication;


        private bool _isActive;

        /// <summary>
        /// Icons are shared across instances by icon path; a missing file is stored as null so the
        /// lookup and error log happen once per path.
        /// </summary>
        private static readonly Dictionary<string, ImageSource> ProbeIcons = new Dictionary<string, ImageSource>();

        private const string ProbRootPath = @"..\etc\probe&apps\probImages";
        #endregion

        #region Properties

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // Only the active state is subscribed to hardware state changes, so inactive view
                // models never react to the probe.
                if (_isActive != value)
                {
                    _isActive = value;
                    OnIsActiveChanged();
                    RaisePropertyChanged(() => IsActive);
                }
            }
        }


        public ObservableCollection<ApplicationCategoryViewModel> ApplicationCategories { get; private set; }

        /// <summary>
        ///     Gets the icon of the probe, may be null if no legal icon file.
        /// </summary>
        public ImageSource Icon
        {
            get { return _icon; }
            private set
            {
                if (!Equals(_icon, value))
                {
                    _icon = value;
                    RaisePropertyChanged(() => Icon);
                }
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this ProbeSlotVM is being edited.
        ///     [True]:the name text box is displayed.
        ///     [Fasle]:the name text box is hidden..
        /// </summary>
        public bool IsEditing { get; set; }

        /// <summary>
        ///     Gets or sets the value of <see cref="ApplicationViewModel" /> associated
        ///     with this probe.
        ///     <remarks> When changed, the probe's current application will also change </remarks>
        /// </summary>
        public ApplicationViewModel SelectedApplication
        {
            get { return _selectedApplication; }
            set
            {
                // Assigning a new application writes it to the hardware slot; assigning null
                // clears the slot's application.
                if (_selectedApplication != value)
                {
                    if (_selectedApplication != null)
                    {
                        _selectedApplication.IsActive = false;
                    }

                    _selectedApplication = value;

                    if (_selectedApplication != null)
                    {
                        _selectedApplication.IsActive = true;
                        // Change the associated slot's application.
                        _probeSlot.Application = _selectedApplication.ApplicationInfo;
                    }
                    else
                    {
                        _probeSlot.Application = null;
                    }

                    RaisePropertyChanged(() => SelectedApplication);
                }
                else
                {
                    // Re-selecting the same application refreshes its active state instead of
                    // being ignored.
                    if (_selectedApplication != null)
                    {
                        _selectedApplication.ForceUpdateIsActiveState();
                    }
                }
            }
        }

        /// <summary>
        ///     Gets the slot model that is related to this ProbeSlotVM.
        /// </summary>
        public IProbeSlot ProbeSlot
        {
            get { return _probeSlot; }
        }

        #endregion

        #region Constructors

        public ProbeSlotViewModel(IProbeSlot probeSlot, Action<ProbeSlotViewModel> probeStateChangedCallback = null)
        {
            if (probeSlot == null)
            {
                throw new ArgumentNullException("probeSlot", string.Format("An ArgumentNullException is thrown if IProbeSlot is null."));
            }

            _probeSlot = probeSlot;
            _probeStateChangedCallback = probeStateChangedCallback;
            ApplicationCategories = new ObservableCollection<ApplicationCategoryViewModel>();

            // Initial state is read at construction. With a callback the owner decides the
            // selection; otherwise applications are synced here.
            OnProbeStateChanged(null, null);
        }


        #endregion
        protected void OnIsActiveChanged()
        {
            if (IsActive)
            {
                _probeSlot.ProbeStateChanged += OnProbeStateChanged;
                OnProbeStateChanged(null, null);
            }
            else
            {
                _probeSlot.ProbeStateChanged -= OnProbeStateChanged;
            }
        }
        #region Non-Public Methods

        private void OnProbeStateChanged(object sender, EventArgs e)
        {
            Description = _probeSlot.ProbeName;
            Icon = GetProbeIcon(_probeSlot.Icon, _probeSlot.ProbeName);
            // An empty slot is disabled and cannot be selected through the command.
            IsEnabled = !_probeSlot.IsEmpty;

            if (_probeStateChangedCallback != null)
            {
                _probeStateChangedCallback(this);
            }
            else
            {
                SynchApplications();
                // [050] Only if the probe has any user defined application. 
                if (ApplicationCategories.Count > 0)
                {
                    // Only the last category is checked; it is shown only when it holds at least
                    // one user defined application.
                    int count = ApplicationCategories[ApplicationCategories.Count - 1].Applications.ToList().FindAll(t => t.ApplicationInfo.IsUserDefined).Count;
                    if (count != 0)
                    {
                        ApplicationCategories[ApplicationCategories.Count - 1].IsVisible = true;
                    }
                    else
                    {
                        ApplicationCategories[ApplicationCategories.Count - 1].IsVisible = false;
                    }
                }
            }

        }

        internal void SynchApplications()
        {
            // An empty slot clears its application and categories, so SelectedApplication is null
            // while no probe is plugged.
            if (!_probeSlot.IsEmpty) // when no probe is plugged, SelectedApplication will be null
            {
                ApplicationViewModel selectedApp = null;
                ApplicationViewModel preferredApp = null;

                // Categories are rebuilt from scratch, so any earlier ApplicationViewModel
                // instances are discarded.
                ApplicationCategories.Clear();

                foreach (var categoryInfo in _probeSlot.CategoryInfos)
                {
                    // Create category.
                    var category = new ApplicationCategoryViewModel(this, categoryInfo);
                    ApplicationCategories.Add(category);

                    // First match of the slot's current application across categories wins.
                    if (selectedApp == null)
                    {
                        // selected application is same with probe's active application
                        selectedApp = category.Applications.FirstOrDefault(x => x.ApplicationInfo.Id == _probeSlot.Application.Id);
                    }
                }

                // [Add for IPL] This is to make sure when switch to IPL for the first time, IPL is the selected application. 
                foreach (var category in ApplicationCategories)
                {
                    if (selectedApp != null && preferredApp != null)
                    {
                        break;
                    }
                    // Falls back to the probe type's default application when the current one is
                    // not listed.
                    if (selectedApp == null)
                    {
                        // selected application is same with default application of probe
                        selectedApp = category.Applications.FirstOrDefault(x => x.ApplicationInfo.Id == _probeSlot.ConnectedProbe.TypeInfo.ApplicationInfo.Id);
                    }

                    if (preferredApp == null)
                    {
                        preferredApp = category.Applications.FirstOrDefault(x => x.IsPreferred);
                    }
                }

                // preferred application is IPL, if IPL is not found, preferred application is selected application
                if (preferredApp == null)
                {
                    preferredApp = selectedApp;
                    if (preferredApp != null)
                    {
                        preferredApp.IsPreferred = true;
                    }
                }

                // The application we are going to display is not visible.
                if (selectedApp != null && !selectedApp.IsVisible)
                {
                    // Default application is visible, we will replace current application with default one.
                    ApplicationInfo defaultApplication;
                    if (_probeSlot.ConnectedProbe.TypeInfo.ApplicationInfos.TryGetValue(_probeSlot.ConnectedProbe.TypeInfo.Application, out defaultApplication))
                    {
                        var defaultCategory = _probeSlot.CategoryInfos.Find(x => x.Name == defaultApplication.CategoryName);
                        if (defaultCategory != null)
                            selectedApp = new ApplicationViewModel(new ApplicationCategoryViewModel(this, defaultCategory), defaultApplication);
                    }
                }

                SelectedApplication = selectedApp;

                //[PVUSBIMP-311] When switch probe at run time, ProbeSlot.CategoryInfos is the latest. BUT the application category does not
                //contain the application. We must synch again.  
                UpdateApplicaitonsInfo();
            }
            else
            {
                SelectedApplication = null;
                ApplicationCategories.Clear();
            }
        }
        private void UpdateApplicaitonsInfo()
        {
            if (ProbeApplicationConfigurationManager.Instance.ProbeAppCategories.ContainsKey(ProbeSlot.ProbeName))
            {
                DisplayAllSettedApplicaitons();
            }
        }

        private void DisplayAllSettedApplicaitons()
        {
            foreach (var category in ApplicationCategories)
            {
                category.IsVisible = !category.CategoryInfo.IsUserDefined || category.Applications.Any(x => x.IsVisible);
            }
        }

        private static ImageSource GetProbeIcon(string iconPath, string probeName)
        {
            // Keyed only by icon path, so probes sharing a path share one image and one log entry.
            if (!ProbeIcons.ContainsKey(iconPath))
            {
                // No cache entry is written here, so the file lookup is retried once the service
                // manager exists.
                if (ServiceManager.Instance == null)
                    return null;

                string rootPath = ServiceManager.RootPath;

                string absolutePath = Path.Combine(rootPath, Path.Combine(ProbRootPath, iconPath));

                if (File.Exists(absolutePath))
                {
                    var image = new BitmapImage(new Uri(absolutePath, UriKind.Absolute));
                    ProbeIcons[iconPath] = image;

                }
                else
                {
                    ProbeIcons[iconPath] = null;
                    Logger.WriteLineError("Icon file :{0} of probe:{1} not found.", absolutePath, probeName);
                }
            }

            return ProbeIcons[iconPath];
        }
        #endregion
    }
}
