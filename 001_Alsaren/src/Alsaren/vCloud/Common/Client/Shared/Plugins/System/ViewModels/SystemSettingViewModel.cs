/*
 * Builds the system settings tab control once the system manager reports that account settings are
 * loaded. It creates three tabs: general, report and about. Each settings tab is a
 * SettingOptionGroupViewModel filled with option rows that wrap parameters fetched by key from the
 * system manager. The subscription to AccountSettingLoaded is removed when the control closes.
 * SetSelectedTabItem picks the About tab or the first tab, so it has an effect only after the tabs
 * are loaded.
 */
using System;
using System.Linq;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels
{
    public class SystemSettingViewModel : TabControlViewModel, ISystemSettingPageViewModel
    {
        private readonly ISystemManager _systemManager;

        public SystemSettingViewModel()
        {
            this._systemManager = AppManager.Instance.GetManager<ISystemManager>();
            // TabItems stays empty until this event fires.
            this._systemManager.AccountSettingLoaded += this.OnAccountSettingLoaded;
        }

        protected override void OnClosedRequest()
        {
            base.OnClosedRequest();
            // Removing the handler stops later account loads from adding tabs to a closed control.
            this._systemManager.AccountSettingLoaded -= this.OnAccountSettingLoaded;
        }

        public void SetSelectedTabItem(bool isDefaultPage)
        {
            // With no tabs loaded, both branches return null and nothing is selected.
            this.SelectedTabItem = isDefaultPage ? this.TabItems.FirstOrDefault(i => i is AboutViewModel) : this.TabItems.FirstOrDefault();
        }

        private void OnAccountSettingLoaded(object sender, EventArgs args)
        {
            Logger.WriteLineInfo("Begin SystemSettingViewModel OnLogin ");
            // Each raised event appends three more tabs without clearing TabItems first.
            this.LoadParameters();
            Logger.WriteLineInfo("End SystemSettingViewModel OnLogin ");
        }

        private void LoadParameters()
        {
            // The group's base receives an empty string, so the tab text is supplied here through
            // Description.
            var general = new SettingOptionGroupViewModel { Description = "GeneralInfo" };
            general.AddOption(new LanguageOptionViewModel(_systemManager.GetParameter<EnumStringParameter>("Language")));
            general.AddOption(new EnumStringOptionViewModel(_systemManager.GetParameter<EnumStringParameter>("SearchInterval")));
            general.AddOption(new EnumStringOptionViewModel(_systemManager.GetParameter<EnumStringParameter>("ImageProcessingPriorType")));
            general.AddOption(new StorageDiskOptionViewModel(_systemManager.GetParameter<EnumStorageDiskParametrer>("StorageDisks")));
            // "DiskSize" is not a format string. It switches RangeLongOptionViewModel to byte
            // scaling, for example 1536 is shown as "1.50 KB".
            general.AddOption(new RangeLongOptionViewModel(_systemManager.GetParameter<RangeLongParameter>("CacheSize"), "DiskSize"));
            general.AddOption(new BoolOptionViewModel(_systemManager.GetParameter<BoolParameter>("AutoPlayCine")));
            general.AddOption(new EnumStringOptionViewModel(_systemManager.GetParameter<EnumStringParameter>("CinePlayMode")));
            // The translated text is passed to string.Format with the interval as {0}, and a zero
            // or negative interval is shown as empty.
            general.AddOption(new RangeIntOptionViewModel(_systemManager.GetParameter<RangeIntParameter>("CineInterval"), TranslateHelper.Translate("CineIntervalFormat")));
            general.AddOption(new BoolOptionViewModel(_systemManager.GetParameter<BoolParameter>("PreviewImagesAutoGrouping")));
            general.AddOption(new BoolOptionViewModel(_systemManager.GetParameter<BoolParameter>("AlwaysShowGuideWindowAfterLogon")));
            // The language is checked once at load time, so the NameFormat option appears only if
            // English was current when the tabs were built.
            if (TranslateHelper.CurrentLanguage == "English")
            {
                general.AddOption(new EnumStringOptionViewModel(_systemManager.GetParameter<EnumStringParameter>("NameFormat")));
            }
            this.TabItems.Add(general);

            var report = new SettingOptionGroupViewModel { Description = "Report" };
            report.AddOption(new EnumStringOptionViewModel(_systemManager.GetParameter<EnumStringParameter>("ReportExportFormat")));
            report.AddOption(new BoolOptionViewModel(_systemManager.GetParameter<BoolParameter>("RetainLocalReportsAfterFinishRecord")));
            report.AddOption(new BoolOptionViewModel(_systemManager.GetParameter<BoolParameter>("EnlargeImageWhenMoveOverImage")));
            // This row also rebuilds its paths whenever the account manager reports a terminal
            // change.
            report.AddOption(new ReportStoragePathOptionViewModel(_systemManager.GetParameter<EnumReportStorageParameter>("ReportStorage")));

            this.TabItems.Add(report);

            var about = new AboutViewModel(_systemManager) { Description = "About" };
            this.TabItems.Add(about);
        }
    }
}
