/*
 * Builds the DICOM settings tab from five option tabs: general, storage, worklist, MPPS and print.
 * Each tab derives from DicomFeatureTabViewModelBase, whose constructor calls the abstract
 * CreateParameters to fill that tab's parameter groups. The outer group's own Parameters list is
 * built by concatenating every group's parameters, tab by tab in that order. The product
 * optional-features resource value is read by the group and again by each tab. It decides whether
 * the four non-general tabs are visible and whether the general tab adds a local group.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Network;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.DICOM;


namespace Alsaren.Modules.SystemSettingModule.ViewModels.DICOM
{
    public class DicomFeaturesGroupViewModel : FakeGroupViewModel
    {
        /// <summary>
        /// Passed to the base constructor as this group's name.
        /// </summary>
        public const string DicomFeatures = "DicomFeatures";
        private int _selectIndex;

        public GeneralOptionViewModel GeneralOptionVm 
        { get; private set; }
        public StorageOptionViewModel StorageOptionVm
        {get; private set;}

        public WorklistOptionViewModel WorklistOptionVm
        {get; private set;}

        public Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.DICOM.MppsOptionViewModel MppsOptionVm
        {get; private set;}

        public PrintOptionViewModel PrintOptionVm
        {get; private set;}

        /// <summary>
        /// Raises a change only when the value differs, so the constructor's assignment of 0 over
        /// the default 0 raises nothing.
        /// </summary>
        public int SelectIndex
        {
            get { return _selectIndex; }
            set
            {
                if (_selectIndex != value)
                {
                    _selectIndex = value;
                    RaisePropertyChanged(()=>SelectIndex);
                }
            }
        }

        public bool IsNotChinese
        { get; private set; }

        public DicomFeaturesGroupViewModel(DicomSettingsViewModel owner)
            : base(DicomFeatures)
        {
            GeneralOptionVm = new GeneralOptionViewModel("General", owner);
            // Only an exact value of 1 enables the optional features; the default 0, or any other
            // number such as 2, leaves them disabled.
            var  value = ResourceManager.GetValue<int>("Product-OptionalFeatures", "DICOM export and storage, printer, worklist", 0);
            // The chained assignment sets this group's own IsVisible and the local flag from the
            // same comparison.
            var  isOptionEnabled = IsVisible=(value == 1);
            StorageOptionVm = new StorageOptionViewModel("Storage", owner) { IsVisible = isOptionEnabled };
            WorklistOptionVm = new WorklistOptionViewModel("Worklist", owner) { IsVisible = isOptionEnabled };
            MppsOptionVm = new Presentation.ViewModels.SystemSetting.ViewModels.DICOM.MppsOptionViewModel("MPPS", owner) { IsVisible = isOptionEnabled };
            PrintOptionVm = new PrintOptionViewModel("Print", owner) { IsVisible = isOptionEnabled };
            SelectIndex = 0;
            IsNotChinese = false;

            // Parameters from every tab are collected here even when that tab is hidden, because
            // none of these loops checks IsVisible.
            var groups = GeneralOptionVm.GroupViewModelItems;
            foreach (var group in groups)
            {
                Parameters.AddRange(group.Parameters);
            }

            groups = StorageOptionVm.GroupViewModelItems;
            foreach (var group in groups)
            {
                Parameters.AddRange(group.Parameters);
            }
            groups = WorklistOptionVm.GroupViewModelItems;
            foreach (var group in groups)
            {
                Parameters.AddRange(group.Parameters);
            }

            groups = MppsOptionVm.GroupViewModelItems;
            foreach (var group in groups)
            {
                Parameters.AddRange(group.Parameters);
            }
            
            groups = PrintOptionVm.GroupViewModelItems;
            foreach (var group in groups)
            {
                Parameters.AddRange(group.Parameters);
            }
        }
    }
    
    /// <summary>
    /// Base for one DICOM tab: holds the owning settings view model, a list of parameter groups and
    /// an optional enable checkbox.
    /// </summary>
    public abstract class DicomFeatureTabViewModelBase : NamedViewModelBase
    {
        private readonly NotificationList<GroupViewModel> _groupViewModelItems;
        private BoolViewModel _enable;

        public DicomSettingsViewModel Owner
        { get; private set; }

        public NotificationList<GroupViewModel> GroupViewModelItems
        {
            // Each read constructs a new NotificationList from the private list, so callers never
            // receive the private instance itself.
            get { return new NotificationList<GroupViewModel>(_groupViewModelItems); }
        }

        public bool DicomStorageEnabled
        { get; private set; }
        protected abstract void CreateParameters();
        
        protected DicomFeatureTabViewModelBase(string name, DicomSettingsViewModel parent)
            : base(name)
        {
            Owner = parent;
            _groupViewModelItems = new NotificationList<GroupViewModel>(null, 4);
            // Uses the same rule as the group: the feature is on only when the resource value
            // equals 1.
            DicomStorageEnabled = ResourceManager.GetValue<int>("Product-OptionalFeatures", "DICOM export and storage, printer, worklist", 0) == 1;
            // Must stay after the Owner and DicomStorageEnabled assignments, because overrides
            // such as GeneralOptionViewModel.CreateParameters read both.
            CreateParameters();
        }

        /// <summary>
        /// Replays the enable handler with the current checkbox as sender; _enable stays null until
        /// CreateEnableUiParameter has run.
        /// </summary>
        internal void UpdateGroupStatus()
        {
            EnableOnIsCheckedChanged(_enable, EventArgs.Empty);
        }

        /// <summary>
        /// Wraps the enable checkbox in its own single-parameter group and subscribes to its
        /// changes before the group is added.
        /// </summary>
        protected void CreateEnableUiParameter(string name)
        {
            _enable = new BoolViewModel(name);
            _enable.IsCheckedChanged += EnableOnIsCheckedChanged;
            var group = new FakeGroupViewModel(name);
            group.Parameters.Add(_enable);
            AddGroupViewModelItem(group);
        }

        protected virtual void EnableOnIsCheckedChanged(object sender, EventArgs eventArgs)
        {
        }

        /// <summary>
        /// Every addition raises a GroupViewModelItems change so bound views re-read the list.
        /// </summary>
        protected virtual void AddGroupViewModelItem(GroupViewModel item)
        {
            _groupViewModelItems.Add(item);
            RaisePropertyChanged(() => GroupViewModelItems);
        }
    }
    
    /// <summary>
    /// Group holding two choice parameters, file format and compression option, added in that
    /// order.
    /// </summary>
    public class DicomFileFormatGroupViewModel : GroupViewModel
    {
        public const string GroupTitle = "DICOMFileFormatSetting";
        public const string DicomFileFormat = "DICOMFileFormat";
        public const string DICOMCompressOption = "DICOMCompressOption";
        public WideChoicesViewModel CompressMode
        {get; protected set;}
        public WideChoicesViewModel CompressOption
        {get; protected set;}

        public DicomFileFormatGroupViewModel()
            : base(GroupTitle)
        {
            Initialize();
        }

        protected void Initialize()
        {
            CompressMode = new WideChoicesViewModel(DicomFileFormat);
            CompressOption = new WideChoicesViewModel(DICOMCompressOption);
            Parameters.Add(CompressMode);
            Parameters.Add(CompressOption);
        }
    }

    public class GeneralOptionViewModel : DicomFeatureTabViewModelBase
    {

        public GeneralOptionViewModel(string name, DicomSettingsViewModel owner)
            : base(name,owner)
        {

        }

        /// <summary>
        /// The file format group is always added first; the local group is added only when the
        /// optional-features flag is on.
        /// </summary>
        protected sealed override void CreateParameters()
        {
            AddGroupViewModelItem(new DicomFileFormatGroupViewModel());

            if (DicomStorageEnabled)
            {
                AddGroupViewModelItem(new LocalGroupViewModel(Owner));
            }
        }
    }
}
