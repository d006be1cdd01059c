/*
 * Builds the list of licensed features that are still on offer, and applies a license string the
 * user enters. The base constructor calls CreateParameters, which creates the ApplyLicense command
 * and fills AvailableFeatureItems from LicenseManager.AvailableFeatures. UpdateParameters rebuilds
 * the same list later. When a license applies, the list is rebuilt. On full success the
 * application also shuts itself down and runs a restart or shutdown script.
 */
using System.Collections.ObjectModel;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.MessageService;
using Alsaren.Services.SystemServices;
using Alsaren.Services.SystemServices.Licensing;
using System.Windows;
using Alsaren.Infrastructure.UtilityService;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class AvailableOptionsViewModel : FeaturesTabViewModelBase
    {
        public AvailableOptionsViewModel(string name)
            : base(name)
        {

        }

        #region public properties

        public ObservableCollection<FeatureItem> AvailableFeatureItems { get; private set; }
        public ButtonCommand ApplyLicense { get; private set; }

        private string _licenseInfo;
        /// <summary>
        /// Plain backing-field property with no change notification. OnApplyLicense reads it as the
        /// license text to apply.
        /// </summary>
        public string LicenseInfo {
			get 
			{
				return _licenseInfo;
			}
			set
			{
				_licenseInfo = value;
			}
		}
        #endregion public properties

        public void UpdateParameters()
        {
            this.UpdateCollection();
        }

        /// <summary>
        /// Runs from the base constructor, before this class's own constructor body, so it relies
        /// only on what the base already set up, such as LicenseManager.
        /// </summary>
        protected sealed override void CreateParameters()
        {
            this.ApplyLicense = new ButtonCommand("ApplyLicense", OnApplyLicense)
            {
                Description = "ApplyLicense",
            };

            this.UpdateCollection();
        }

        /// <summary>
        /// Initialize and update the FeatureItem collection.
        /// </summary>
        private void UpdateCollection()
        {
            // A fresh collection is built and then assigned whole, so the property is replaced
            // rather than edited in place.
            var itemList = new ObservableCollection<FeatureItem>();
            foreach (var o in this.LicenseManager.AvailableFeatures)
            {
                if (this.CheckNeedHidden(o))
                {
                    continue;
                }

                // The display name falls back to the raw feature name when the lookup returns
                // nothing or returns the key unchanged. For example, feature "Foo" looks up
                // "FeatureKey_Foo" and shows "Foo" if no translation exists.
                var key = FeatureKeyPrefix + o.Name;
                var translation1 = TranslateHelper.GetTranslation(key);
                if (translation1 == key || string.IsNullOrEmpty(translation1))
                {
                    translation1 = o.Name;
                }
                var item = new FeatureItem
                {
                    Name = translation1,
                    Details = TranslateHelper.GetTranslation(FeatureNamePrefix + o.Name),
                    Status = this.GetStatus(o)
                };
                itemList.Add(item);
            }
            AvailableFeatureItems = itemList;
        }

        private void OnApplyLicense(object args)
        {
            var licenseInfo = this.LicenseInfo;
            // The second argument is passed as true. Only Success and DuplicateFeature are
            // handled; any other result leaves the view as it was.
            var result = LicenseManager.ApplyLicence(licenseInfo, true);
			switch (result)
			{
				case ApplyLicenseResultEnum.Success:
				case ApplyLicenseResultEnum.DuplicateFeature:
                    if (result == ApplyLicenseResultEnum.Success)
                    {
                        // Only a full Success restarts. If a host manager exists, the other
                        // service runs CommitanddisalbeIF when it is available. Then the WPF
                        // application shuts down, and RestartApp.vbs runs when CanRestartSoftware
                        // is true, ShutDown.vbs otherwise.
                        var hostManager = ServiceManager.Instance.GetService<UtilityService.IHostManager>();
                        if(hostManager != null)
                        {
                            var hormManager = ServiceManager.Instance.GetService<IHormManager>();
                            if(hormManager != null)
                                hormManager.CommitanddisalbeIF();
                            System.Windows.Application.Current.Shutdown();
                            hostManager.RunScript(hostManager.CanRestartSoftware ? "RestartApp.vbs" : "ShutDown.vbs", "");
                        }
                    }
					// Both handled results refresh the feature list. Without a host manager, a
					// Success also ends here.
					this.UpdateParameters();
					break;
			}
        }
    }
}
