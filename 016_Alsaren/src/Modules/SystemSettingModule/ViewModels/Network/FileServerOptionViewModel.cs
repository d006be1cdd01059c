namespace Alsaren.Modules.SystemSettingModule.ViewModels.Network
{
    using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;

    /// <summary>
    /// FileServerOptionViewModel is the ViewModel of the file server option
    /// </summary>
    public class FileServerOptionViewModel : NetworkFeatureTabViewModelBase
    {
        #region Fields
        /// <summary>
        /// Resource key for the single group on this tab.
        /// </summary>
        private const string GroupKeyServer = "Server";
        #endregion

        /// <summary>
        /// Constructor of the FileServerOptionViewModel ViewModel
        /// </summary>
        public FileServerOptionViewModel(string name, NetworkSettingsViewModel parent)
            : base(name, parent)
        {
        }

        #region Protected Methods

        /// <summary>
        /// 创建所有的Fields
        /// </summary>
        protected override void CreateParameters()
        {
            // The whole tab is one server path group; its parameters are read from the system
            // settings in its own constructor.
            ServerPathGroupViewModel viewModel = new ServerPathGroupViewModel(GroupKeyServer);
            AddGroupViewModelItem(viewModel);
        }
        #endregion
    }
}
