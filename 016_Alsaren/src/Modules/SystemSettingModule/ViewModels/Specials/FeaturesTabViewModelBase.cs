/*
 * Shares the feature-list plumbing of the installed and available options tabs. FeatureItem is one
 * row, and FeaturesTabViewModelBase supplies the license manager, translation key prefixes, a
 * hidden-feature filter and the status text for each feature. The license manager comes from
 * ServiceManager in a field initializer. That initializer runs before the base constructor calls
 * the abstract CreateParameters, so subclasses can use it while building their lists. Subclasses
 * skip features for which CheckNeedHidden is true and turn the rest into rows via GetStatus.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.SystemServices;
using Alsaren.Services.SystemServices.Licensing;
using System.Linq;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class FeatureItem : Infrastructure.ViewModels.ViewModel
    {
        public string Name { get; set; }
        public string Details { get; set; }

        private string _status;
        /// <summary>
        /// Only Status raises change notification. Name and Details are set once, when the row is
        /// created.
        /// </summary>
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged(() => Status);
            }
        }
    }
    /// <summary>
    /// Base class for FeaturesGroupViewModel's AvailableOptionsTab and InstalledOptionsTab.
    /// </summary>
    public abstract class FeaturesTabViewModelBase : NamedViewModelBase
    {
		#region TranslationKeys
		protected string EnabledOptions;
		protected const string FeatureNamePrefix = "Feature ";
		protected const string FeatureKeyPrefix = "FeatureKey_";
		// Those features are not expose to UI the AvailableOptionTab, but also in the "InstallOptions"
		private static readonly string[] HiddenFeatures = {
			"SpecifiedSystemHQResource"
		};
		/// <summary>
		/// Returns true for a null feature as well as for any name in HiddenFeatures, so callers
		/// drop nulls before touching feature members.
		/// </summary>
		protected bool CheckNeedHidden(OptionalFeature feature)
		{
			return (feature == null || HiddenFeatures.Contains(feature.Name));
		}
		protected const string StatusTrialLangKey = "sysSettingFeaturesStatusTrial";
		protected const string StatusTrialUnlimitedLangKey = "sysSettingFeaturesStatusTrialUnlimited";
		protected const string StatusTrialExpiredLangKey = "sysSettingFeaturesStatusTrialExpired";
		protected const string StatusTrialNotStartLangKey = "sysSettingFeaturesStatusTrialNotStart";
		protected const string StatusAvailableLangKey = "sysSettingFeaturesStatusAvailable";
		protected const string StatusActivatedLangKey = "sysSettingFeaturesStatusActivated";
		protected const string StatusDeveloperLangKey = "sysSettingFeaturesStatusDeveloper";
		protected const string StatusDemoLangKey = "sysSettingFeaturesStatusDemo";
		#endregion TranslationKeys

		protected abstract void CreateParameters();

		protected ILicenseManager LicenseManager = ServiceManager.Instance.GetService<ILicenseManager>();
        public FeaturesTabViewModelBase(string name)
            : base(name)
        {
            // Calls the subclass override from the base constructor, before the subclass
            // constructor body runs.
            this.CreateParameters();
        }

		/// <summary>
		/// Get trial status string.
		/// </summary>
    	protected string GetStatus(OptionalFeature feature)
    	{
			// Cases that need trial dates require the feature to be a TrialFeature. If that cast
			// fails, or the type has no case, the result stays the empty string.
			var status = "";
			var trial = feature as TrialFeature;
    		// A null feature throws here. The callers shown filter nulls out through
    		// CheckNeedHidden first.
    		switch (feature.Type)
    		{
    			case OptionalFeatureType.Activated:
					status = TranslateHelper.GetTranslation(StatusActivatedLangKey);
    				break;
    			case OptionalFeatureType.Available:
					status = TranslateHelper.GetTranslation(StatusAvailableLangKey);
    				break;
    			case OptionalFeatureType.Demo:
					status = TranslateHelper.GetTranslation(StatusDemoLangKey);
    				break;
    			case OptionalFeatureType.Developer:
					status = TranslateHelper.GetTranslation(StatusDeveloperLangKey);
    				break;
    			case OptionalFeatureType.TrialExpired:
					// An expired trial shows the expired text, filled with the expiry date,
					// followed directly by the Available text.
					if(trial != null)
					status = TranslateHelper.GetTranslation(StatusTrialExpiredLangKey, trial.ExpiredDateStr) + TranslateHelper.GetTranslation(StatusAvailableLangKey);
    				break;
    			case OptionalFeatureType.TrialNotExpired:
					if (trial != null)
						status = TranslateHelper.GetTranslation(StatusTrialLangKey, trial.StartDateStr, trial.ExpiredDateStr);
    				break;
    			case OptionalFeatureType.TrialUnlimited:
					if (trial != null)
						status = TranslateHelper.GetTranslation(StatusTrialUnlimitedLangKey);
    				break;
    			case OptionalFeatureType.TrialNotStart:
					if (trial != null)
						status = TranslateHelper.GetTranslation(StatusTrialNotStartLangKey, trial.StartDateStr);
    				break;
    		}

    		return status;
    	}

		#region public properties
		/// <summary>
		/// Enabled features.
		/// </summary>
		public string EnabledFeatures
		{
			// Read straight from the license manager on each get. The empty setter drops any
			// assignment.
			get
			{
				var enabledFeatures = LicenseManager.EnabledFeatures;
				return enabledFeatures;
			}
			set { }
		}
		#endregion public properties
    }
}
