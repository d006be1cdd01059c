namespace Alsaren.Modules.SystemSettingModule.ViewModels.Network
{
    using System;

    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;
    using Alsaren.Modules.SystemSettingModule.ViewModels.RemoteDiagnosis;

    /// <summary>
    /// RdOptionViewModel is the ViewModel of the Remote
    /// </summary>
    public class RdOptionViewModel : NetworkFeatureTabViewModelBase
    {
        #region Fields
        /// <summary>
        /// flag used to control the RdGroup visibility
        /// </summary>
        private BoolViewModel _enableRd;

        /// <summary>
        /// flag used to enable the work order
        /// </summary>
        private BoolViewModel _enableWorkOrder;

        /// <summary>
        /// Remote group
        /// </summary>
        private RdGroupViewModel _rdGroupViewModel;

        /// <summary>
        /// enable workorder group
        /// </summary>
        private GroupViewModel _enableWorkOrderGroup;

        /// <summary>
        /// work order feature attribute, TRUE elable, FALSE disable
        /// </summary>
        private readonly bool _workOrderFeatureEnable = true;
        #endregion
        /// <summary>
        /// Constructor of the RdOptionViewModel ViewModel
        /// </summary>
        public RdOptionViewModel(string name, NetworkSettingsViewModel parent)
            : base(name, parent)
        {
        }

        #region Protected Methods

        /// <summary>
        /// 创建所有的Fields
        /// </summary>
        protected override void CreateParameters()
        {
            _enableRd = new BoolViewModel("RdEnable");
            // The handler also touches the work order group, so it must not fire before
            // _enableWorkOrderGroup is assigned further down.
            _enableRd.IsCheckedChanged += EnableRdOnIsCheckedChanged;

            FakeGroupViewModel fakeGroupViewModel = new FakeGroupViewModel("RdEnable");
            fakeGroupViewModel.Parameters.Add(_enableRd);
            AddGroupViewModelItem(fakeGroupViewModel);

            _rdGroupViewModel = new RdGroupViewModel();
            AddGroupViewModelItem(_rdGroupViewModel);

            // This flag has no change handler; it only decides whether work orders are on, while
            // its group's visibility follows the remote diagnosis flag.
            _enableWorkOrder = new BoolViewModel("RdEnableWorkOrder");

            _enableWorkOrderGroup = new GroupViewModel("RdEnableWorkOrder");
            _enableWorkOrderGroup.Parameters.Add(_enableWorkOrder);
            AddGroupViewModelItem(_enableWorkOrderGroup);

            // Initial visibility only; afterwards EnableRdOnIsCheckedChanged keeps it in step.
            _enableWorkOrderGroup.IsVisible = _enableRd.IsChecked;

        }

        /// <summary>
        /// Re-applies visibility from the current flag, then reloads the remote diagnosis server
        /// list.
        /// </summary>
        internal void UpdateRdGroupStatus()
        {
            EnableRdOnIsCheckedChanged(null, EventArgs.Empty);
            _rdGroupViewModel.LoadServersConfiguration();
        }
        #endregion

        private void EnableRdOnIsCheckedChanged(object sender, EventArgs eventArgs)
        {
            _rdGroupViewModel.IsVisible = _enableRd.IsChecked;
            // When the work order feature is off, the work order group keeps whatever visibility
            // it had.
            if (_workOrderFeatureEnable)
            {
                _enableWorkOrderGroup.IsVisible = _enableRd.IsChecked;
            }
        }
        /// <summary>
        /// EmailOptionViewModel is the ViewModel of the email
        /// </summary>
        public class EmailOptionViewModel : NetworkFeatureTabViewModelBase
        {
            #region Fields
            private const string GroupKeyEmail = "EmailSettings";
            #endregion

            /// <summary>
            /// Constructor of the EmailOptionViewModel ViewModel
            /// </summary>
            public EmailOptionViewModel(string name, NetworkSettingsViewModel parent)
                : base(name, parent)
            {
            }

            #region Protected Methods

            /// <summary>
            /// 创建所有的Fields
            /// </summary>
            protected override void CreateParameters()
            {
                // Fully qualified because EmailGroupViewModel lives in the Specials namespace,
                // which is not imported here.
                Alsaren.Modules.SystemSettingModule.ViewModels.Specials.EmailGroupViewModel viewModel =
                    new Alsaren.Modules.SystemSettingModule.ViewModels.Specials.EmailGroupViewModel(GroupKeyEmail);

                AddGroupViewModelItem(viewModel);
            }
            #endregion
        }
    }
}
