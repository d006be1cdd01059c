/*
 * Builds the FTP settings tab from two groups. The first is a single enable checkbox wrapped in
 * its own group, and the second is the FTP details group, whose visibility follows that checkbox.
 * CreateParameters must run before UpdateFptGroupStatus or the checkbox handler, because both read
 * the fields it assigns.
 */
namespace Alsaren.Modules.SystemSettingModule.ViewModels.Network
{
    using System;

    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Modules.SystemSettingModule.ViewModels.FTP;
    using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;

    /// <summary>
    /// FtpOptionViewModel is the ViewModel of the ftp option
    /// </summary>
    public class FtpOptionViewModel : NetworkFeatureTabViewModelBase
    {
        #region Fields

        /// <summary>
        /// flag used to control the FTPGroup visibility
        /// </summary>
        private BoolViewModel _enableFtp;

        /// <summary>
        /// Kept in a field so the checkbox handler can show or hide it.
        /// </summary>
        private FTPGroupViewModel _ftpGroupViewModel;
        #endregion

        /// <summary>
        /// Constructor of the FtpOptionViewModel ViewModel
        /// </summary>
        public FtpOptionViewModel(string name, NetworkSettingsViewModel parent)
            : base(name, parent)
        {
        }

        #region Protected Methods

        /// <summary>
        /// 创建所有的Fields
        /// </summary>
        protected override void CreateParameters()
        {
            _enableFtp = new BoolViewModel("FTPEnable");
            // Subscribing here keeps the details group in step with each later toggle of the
            // checkbox.
            _enableFtp.IsCheckedChanged += EnableFtpOnIsCheckedChanged;

            // The checkbox gets a group of its own so it appears as a separate item ahead of the
            // details group.
            FakeGroupViewModel fakeGroupViewModel = new FakeGroupViewModel("FTPEnable");
            fakeGroupViewModel.Parameters.Add(_enableFtp);
            AddGroupViewModelItem(fakeGroupViewModel);

            _ftpGroupViewModel = new FTPGroupViewModel();
            AddGroupViewModelItem(_ftpGroupViewModel);
        }

        /// <summary>
        /// Re-applies the details group visibility from the current check state directly, without
        /// waiting for IsCheckedChanged.
        /// </summary>
        internal void UpdateFptGroupStatus()
        {
            EnableFtpOnIsCheckedChanged(null, EventArgs.Empty);
        }
        #endregion

        private void EnableFtpOnIsCheckedChanged(object sender, EventArgs eventArgs)
        {
            // A checked box shows the FTP group and an unchecked one hides it.
            _ftpGroupViewModel.IsVisible = _enableFtp.IsChecked;
        }
    }
}
