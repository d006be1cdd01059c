/*
 * Settings page with a single BarCodeReaderGroupViewModel: the constructor calls CreateParameters,
 * which installs that group and then runs the base InitializeParameters.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Pages
{
    class BarCodeReaderSettingsViewModel : ListPageViewModel
    {
    

        public BarCodeReaderSettingsViewModel(string description, SystemSettingWindowViewModel parent)
            : base(description, parent)
        {
            
            CreateParameters();
        }
     
        #region Helper methods

        /// <summary>
        /// Create groups and parameters and add them to group view models.
        /// </summary>
        protected sealed override void CreateParameters()
        {
            // Assigns a new list rather than adding to the existing one, so any groups already
            // present are dropped.
            GroupViewModels = new NamedList<GroupViewModel>
                                  {
                                      new BarCodeReaderGroupViewModel()
                                  };

            // Calls the base implementation directly, so any override in this class is bypassed.
            base.InitializeParameters();
        }
        #endregion
    }
}
