/*
 * Builds the general system-settings page as an ordered list of named groups, each holding
 * parameter view models bound by key to stored settings. The constructor calls CreateParameters,
 * which adds the groups in a fixed order and then calls InitializeParameters. Many entries appear
 * only when a product resource flag is set or when SystemSettingManager already holds a parameter
 * of the expected type. The BodyPatternSize range in the UIStyles group is copied to and from its
 * stored FloatParameter by hand in InitializeParameters, CheckValueIfChanged and Save. A handler
 * on live-visual working-mode changes hides the contrast-type choice while the tissue mode is
 * ICBI.
 */
using System;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.SystemSettingModule.ViewModels.DateTime;
using Alsaren.Services.SystemServices;
using Alsaren.Services.SystemServices.Licensing;
using UtilityService;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Visuals;
using System.Globalization;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Pages
{
	public class GeneralSettingsViewModel
		: ListPageViewModel
	{
		/// <summary>
		/// These key constants are public, but CreateParameters and its helpers build groups and
		/// parameters from their own string literals. Changing a constant's value here does not
		/// rename the matching group or parameter.
		/// </summary>
		public const string GroupKeyHospitalInformation = "HospitalInformation";

		public const string GroupKeyDateTimeFormat = "DateTimeFormat";

		/// <summary>
		/// The group key differs from its single parameter's key, ParameterKeyLanguage.
		/// </summary>
		public const string GroupKeyLanguage = "ChangeLanguage";

		public const string GroupKeyCineLoopTimeSpane = "Cinelooptimespane";

		public const string GroupKeyTi = "TI";

		public const string GroupKeyAutoOptimaztion = "AutoOptimaztion";

		public const string GroupKeyAutoFrequency = "AutoFrequency";

		public const string GroupKeyAutoInvertWhenSteer = "AutoInvert";

		public const string GroupKeyTouchPanelLayout = "TouchPanelLayout";

		public const string GroupKeyAutoFreeze = "AutoFreeze";

		public const string GroupKeyFlowDisplay = "FlowDisplay";

		public const string GroupKeyBiopsy = "Biopsy";

		public const string GroupKeyUIStyles = "UIStyles";

		public const string GroupKeyInputSetting = "InputSetting";

		public const string GroupLoginWindow = "LoginWindow";

		public const string GroupKeyCommment = "Comments";

		public const string GroupKeyFunctionsSwitch = "Functions";

		public const string GroupKeyRotateDepthKey = "RotateDepthKey";

		public const string GroupKeyPowerSaving = "PowerSaving";

		public const string GroupKeyAfterFreeze = "AfterFreeze";

		public const string ParameterKeyHospitalName = "Hospitalname";

		public const string ParameterKeyDepartment = "Department";

		public const string ParameterKeyAddress = "Address";

		public const string ParameterKeyLanguage = "Language";

		public const string ParameterKeyAutoStyle = "AutoStyle";

		public const string ParameterKeyAutoGMLevel = "AutoGMLevel";

		public const string ParameterKeyBharm = "AutoFrequencyOnTissue";

		public const string ParameterKeyCfiPdi = "AutoFrequencyOnFlow";

		public const string ParameterKeyPwCwTd = "AutoFrequencyOnDoppler";

		public const string ParameterKeySimpleUi = "SimpleUI";

		public const string ParameterKeyAutoFreezeTimeOut = "AutoFreezeTimeOut";

		public const string ParameterKeyAutoFreezeScreenOff = "AutoFreezeScreenOff";

		public const string ParameterKeyAfterFreezeWindowsContinued = "AfterFreezeWindowsContinued";

		public const string ParameterKeyCommentFontSize = "CommentFontSize";

		public const string ParameterKeyCommentsRetainAfterUnfreeze = "CommentsRetainAfterUnfreeze";

		public const string ParameterKeySyncDisplay = "SyncDisplayDefaultState";

		public const string ParameterKeyFullFlowROI = "FullFlowROI";

		public const string ParameterKeyTissueAutoRefresh = "TissueAutoRefresh";

		public const string ParameterKeyDefaultDuplexTriplex = "DefaultDuplexTriplex";

		public const string ParameterKeyReplayDopplerAudio = "ReplayDopplerAudio";

		public const string ParameterKeyReadId = "ReadId";

		public const string ParameterKeyShowLoginWindow = "ShowLoginWindow";

		/// <summary>
		/// This holds the same string as GroupKeyCineLoopTimeSpane, because
		/// CineLoopTimeSpaneViewModel is built with that text as both of its first two arguments.
		/// </summary>
		public const string ParameterKeyCineLoopTimeSpane = "Cinelooptimespane";

		public const string ParameterKeyBiopsyLineType = "BiopsyLineType";

		public const string ParameterKeyBiopsyParallelLineDistance = "BiopsyParallelLineDistance";

		public const string ParameterKeyFullScreen = "FullScreen";

		public const string ParameterKeyImageSizeLevel = "ImageSizeLevel";

		public const string ParameterKeyImageStyle = "ImageStyle";

		public const string GroupKeyImageSetting = "ImageSetting";

		public const string ParameterKeySoftKeyboardCapsLockDefault = "SoftKeyboardCapsLockDefault";

		public const string ParameterKeyPatientIdPrefix = "PatientIdPrefix";

		public const string ParameterKeyAutoInvertWhenSteer = "AutoInvertWhenSteer";

		public const string GroupKeyContrast = "ContrastImaging";

		public const string ParameterKeyCBI_ContrastType = "CBI_ContrastType";

		public const string ParameterKeyRFExport = "ShowRFdataControlPanel";

		public const string ParameterKeyTutorials = "ShowTutorialControlPanel";

		public const string ParameterKeySpeech = "ShowSpeechButton";

		public const string ParameterKeyCounterclockwiseIncreaseDepth = "CounterclockwiseIncreaseDepth";

		public const string ParameterKeyGainKeyRotateFactor = "GainKeyRotateFactor";

		public const string ParameterKeyTgcShownTemporally = "TgcBarShownOnLiveVisualTemporally";

		public const string ParameterKeyPreDopplerMode = "PreDopplerMode";

		public const string parameterkeyZoomInTouchPanel = "ShowZoomPanel";

		/// <summary>
		/// Set only by CreateCBISettingGroup, and only when SupportMultipleContrast is 1. Otherwise
		/// it stays null, and OnLiveVisualWorkingModesChanged then does nothing.
		/// </summary>
		private Alsaren.Infrastructure.ViewModels.RedefineViewModels.ChoicesViewModel _contrastType;

		/// <summary>
		/// Relies on DateTimeViewModel having placed a TimeStringViewModel under the name "Time".
		/// The explicit cast throws if the item found there has another type.
		/// </summary>
		public TimeStringViewModel Time
		{
			get
			{
				return (TimeStringViewModel)GroupViewModels[GroupKeyDateTimeFormat].Parameters["Time"];
			}
		}

		/// <summary>
		/// The base constructor runs first, then CreateParameters fills and initializes the groups.
		/// The mode-change subscription is made only if a probe manager service and its live visual
		/// exist at this moment. If either is missing, the contrast-type visibility is never
		/// updated afterwards.
		/// </summary>
		public GeneralSettingsViewModel(string description, SystemSettingWindowViewModel parent)
			: base(description, parent)
		{
			CreateParameters();
			IProbeManager instance = ServiceManager.Instance.GetService<IProbeManager>();
			if (instance != null && instance.ScanImage.LiveVisual != null)
			{
				instance.ScanImage.LiveVisual.WorkingModesChanged += OnLiveVisualWorkingModesChanged;
			}
		}

		/// <summary>
		/// Ignores sender and the change arguments and reads the live visual again through the
		/// service. For example, if the tissue mode becomes an ICBI, IsVisible turns false; any
		/// other tissue mode sets it back to true.
		/// </summary>
		private void OnLiveVisualWorkingModesChanged(object sender, CollectionChangedArgs<IMode> e)
		{
			if (_contrastType != null)
			{
				ILiveVisual liveVisual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LiveVisual;
				_contrastType.IsVisible = !(liveVisual.Tissue is ICBI);
			}
		}

		/// <summary>
		/// Groups are appended to GroupViewModels in call order, so moving a line changes the group
		/// order. InitializeParameters must stay last, because it reads the UIStyles group and its
		/// BodyPatternSize item, which CreateUIGroups adds.
		/// </summary>
		protected sealed override void CreateParameters()
		{
			GroupViewModel groupViewModel = new GroupViewModel("HospitalInformation");
			groupViewModel.Parameters = new NamedList<NamedViewModelBase>
			{
				new SingleStringViewModel("Hospitalname", 30, false),
				new SingleStringViewModel("Department", 30, false),
				new SingleStringViewModel("Address", 30, false)
			};
			base.GroupViewModels.Add(groupViewModel);
			// DateTimeViewModel is given no parameter list here, so it supplies its own contents.
			// Its date and time are loaded later in InitializeParameters.
			groupViewModel = new DateTimeViewModel("DateTimeFormat");
			base.GroupViewModels.Add(groupViewModel);
			groupViewModel = new FakeGroupViewModel("ChangeLanguage");
			groupViewModel.Parameters = new NamedList<NamedViewModelBase>
			{
				new LanguageChoicesViewModel("Language")
			};
			base.GroupViewModels.Add(groupViewModel);
			// The layout setting defaults to "LayoutA". Only an exact, case-sensitive "Portable"
			// sets isPortableLayout, which is then passed to the cine-loop group and to the
			// AutoFreezeTimeOut choice.
			string value = ResourceManager.GetValue("Layouts_Themes", "Layout", "LayoutA");
			bool isPortableLayout = string.Equals(value, "Portable");
			groupViewModel = new CineLoopTimeSpaneViewModel("Cinelooptimespane", "Cinelooptimespane", isPortableLayout);
			base.GroupViewModels.Add(groupViewModel);
			CreateImageSettingGroup();
			CreateFunctionParams();
			CreateCBISettingGroup();
			CreateUIGroups();
			CreateInputSettingGroup();
			// The power-saving group is created after all the helper groups, so it comes last in
			// the list.
			groupViewModel = new GroupViewModel("PowerSaving");
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.ChoicesViewModel("AutoFreezeTimeOut", isPortableLayout));
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("AutoFreezeScreenOff"));
			base.GroupViewModels.Add(groupViewModel);
			InitializeParameters();
		}

		/// <summary>
		/// Adds the input-setting group with a mix of fixed and resource-gated entries. The group
		/// is appended once all of its entries are in place.
		/// </summary>
		private void CreateInputSettingGroup()
		{
			GroupViewModel groupViewModel = new GroupViewModel("InputSetting");
			// The fallback is 2, so the body-pattern-key switch is shown when the resource key is
			// absent. A configured value other than 2 hides it. The entry is a
			// NeedRestartBoolViewModel.
			if (ResourceManager.GetValue("Product-GeneralSpecification", "BodyPatternKeyDefined", 2) == 2)
			{
				groupViewModel.Parameters.Add(new NeedRestartBoolViewModel("BodyPatternKeyDefined", false, null)
				{
					Description = "UseBodyPatternKey"
				});
			}
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("SoftKeyboardCapsLockDefault")
			{
				Description = "CapsLockDefault"
			});
			// The default is false, so the gain-key rotate factor choice appears only when the
			// product spec enables it explicitly.
			bool value = ResourceManager.GetValue("Product-GeneralSpecification", "SupportGainKeyRotateFactor", false);
			if (value)
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.ChoicesViewModel("GainKeyRotateFactor", false));
			}
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.ChoicesViewModel("AfterFreezeWindowsContinued", false));
			base.GroupViewModels.Add(groupViewModel);
		}

		/// <summary>
		/// Builds the UIStyles group and, when both biopsy parameters exist, a separate Biopsy
		/// group after it.
		/// </summary>
		private void CreateUIGroups()
		{
			GroupViewModel groupViewModel = new GroupViewModel("UIStyles");
			string text = ResourceManager.AppSettings("Product-OptionalFeatures", "SimpleUI", "0");
			string text2 = ResourceManager.AppSettings("Product-GeneralSpecification", "AlwaysUseSimpleUILayout", "0");
			// The simple-UI switch needs SimpleUI set to "1" and AlwaysUseSimpleUILayout left at
			// "0". For example, "1" with "1" hides the switch, and "0" with anything hides it too.
			if ("1" == text && "0" == text2)
			{
				groupViewModel.Parameters.Add(new SimpleUIViewModel());
			}
			if (ResourceManager.AppSettings("PanelResources", "ChangeUITheme", "0") == "1")
			{
				groupViewModel.Parameters.Add(new ThemesChoiceViewModel
				{
					Description = "UIStyle.Theme"
				});
			}
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.ChoicesViewModel("CommentFontSize", false));
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("CommentsRetainAfterUnfreeze"));
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("ShowLoginWindow"));
			// BodyPatternSize is always added. InitializeParameters, CheckValueIfChanged and Save
			// look it up by name in this group and would fail to find it elsewhere.
			groupViewModel.Parameters.Add(new RangeViewModel("BodyPatternSize", 5));
			// This reads the layout again with the same default and the same case-sensitive match
			// as CreateParameters. The universal panel indicator switch appears only for
			// "Portable".
			string value = ResourceManager.GetValue("Layouts_Themes", "Layout", "LayoutA");
			if (string.Equals(value, "Portable"))
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("ShowUniversalPanelIndicator"));
			}
			bool value2 = ResourceManager.GetValue("Product-OptionalFeatures", "TgcBarFunction", 0) == 1;
			if (value2)
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("TgcBarShownOnLiveVisualTemporally"));
			}
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("IsShowFrequencyRange"));
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("IsAutoSelectAllImagesInReport"));
			// The switch is offered only when SystemSettingManager already holds
			// ShowApplicationIcon as a BoolParameter. The as-cast yields null both when the item
			// is missing and when it has another type.
			BoolParameter item = SystemSettingManager.Parameters.TryGetItem("ShowApplicationIcon") as BoolParameter;
			if (item != null)
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("ShowApplicationIcon"));
			}
			base.GroupViewModels.Add(groupViewModel);
			// Both biopsy settings must exist with the exact types StringParameter and
			// FloatParameter. If either is missing or has another type, no Biopsy group is
			// created.
			StringParameter stringParameter = SystemSettingManager.Parameters.TryGetItem("BiopsyLineType") as StringParameter;
			FloatParameter floatParameter = SystemSettingManager.Parameters.TryGetItem("BiopsyParallelLineDistance") as FloatParameter;
			if (stringParameter != null && floatParameter != null)
			{
				groupViewModel = new BiopsyGroupViewModel("Biopsy");
				base.GroupViewModels.Add(groupViewModel);
			}
		}

		/// <summary>
		/// Fills the Functions group with switches, mostly gated by product optional features
		/// defaulting to 0.
		/// </summary>
		private void CreateFunctionParams()
		{
			GroupViewModel groupViewModel = new GroupViewModel("Functions");
			// The group is appended before it is filled. Because the list holds the same object,
			// the parameters added below still show up in it.
			base.GroupViewModels.Add(groupViewModel);
			groupViewModel.Parameters.Add(new SingleStringViewModel("PatientIdPrefix", 4, false));
			bool flag = 1 == ResourceManager.GetValue("Product-OptionalFeatures", "ID Card Reader", 0);
			if (flag)
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("ReadId"));
			}
			bool flag2 = 1 == ResourceManager.GetValue("Product-OptionalFeatures", "Replay Doppler Audio", 0);
			if (flag2)
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("ReplayDopplerAudio"));
			}
			bool flag3 = 1 == ResourceManager.GetValue("Product-OptionalFeatures", "RF data export", 0);
			if (flag3)
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("ShowRFdataControlPanel"));
			}
			if (1 == ResourceManager.GetValue("Product-OptionalFeatures", "Tutorial", 0))
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("ShowTutorialControlPanel"));
			}
			if (ResourceManager.GetValue("Product-OptionalFeatures", "VCommand", 0) == 1)
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("ShowSpeechButton")
				{
					Description = "SpeechRecognition"
				});
			}
			// Quick start needs two settings. ReadDongle defaults to 1, so only the "Alsaren Quick
			// Start" feature must be set, unless ReadDongle is configured to something else.
			if (ResourceManager.GetValue("FactoryDebug", "ReadDongle", 1) == 1 && ResourceManager.GetValue("Product-OptionalFeatures", "Alsaren Quick Start", 0) == 1)
			{
				groupViewModel.Parameters.Add(new NeedRestartBoolViewModel("AllowQuickStart", false, null)
				{
					Description = "Use Quick Start"
				});
			}
			if (1 == ResourceManager.GetValue("Product-OptionalFeatures", "Smart Touch Zoom", 0))
			{
				// Unlike the other restart switches, this one is built with true and a callback.
				// The callback re-syncs multi-touch through the license manager.
				groupViewModel.Parameters.Add(new NeedRestartBoolViewModel("ShowZoomPanel", true, OnShowZoomInTouchValueChanged));
			}
			// The async storage and async export switches each require both the product feature
			// flag and an existing stored BoolParameter. The PView switch below follows the same
			// two-part rule.
			BoolParameter boolParameter = SystemSettingManager.Parameters.TryGetItem("AsyncStorageSupport") as BoolParameter;
			if (ResourceManager.GetValue("Product-OptionalFeatures", "AsyncStorageSupport", 0) == 1 && boolParameter != null)
			{
				groupViewModel.Parameters.Add(new NeedRestartBoolViewModel("AsyncStorageSupport", false, null)
				{
					Description = "Enable Async Storage"
				});
			}
			BoolParameter boolParameter2 = SystemSettingManager.Parameters.TryGetItem("AsyncExport") as BoolParameter;
			if (ResourceManager.GetValue("Product-OptionalFeatures", "Async Export", 0) == 1 && boolParameter2 != null)
			{
				groupViewModel.Parameters.Add(new NeedRestartBoolViewModel("AsyncExport", false, null)
				{
					Description = "Enable Async Export"
				});
			}
			BoolParameter boolParameter3 = SystemSettingManager.Parameters.TryGetItem("PViewAdvancedFeatures") as BoolParameter;
			if (ResourceManager.GetValue("Product-OptionalFeatures", "PView", 0) == 1 && boolParameter3 != null)
			{
				groupViewModel.Parameters.Add(new NeedRestartBoolViewModel("PViewAdvancedFeatures", false, null)
				{
					Description = "PViewAdvancedFeatures"
				});
			}
		}

		/// <summary>
		/// Acts only when the registered license manager is the concrete ProductManagerImpl. Any
		/// other implementation, or none, leaves this as a no-op.
		/// </summary>
		private void OnShowZoomInTouchValueChanged()
		{
			ProductManagerImpl productManagerImpl = ServiceManager.Instance.GetService<ILicenseManager>() as ProductManagerImpl;
			if (productManagerImpl != null)
			{
				productManagerImpl.SynchMultiTouchEnable();
			}
		}

		/// <summary>
		/// Creates the contrast group only when the product supports multiple contrast types, and
		/// keeps a reference to its choice in _contrastType. Nothing here sets the choice's initial
		/// IsVisible. Only a later working-mode change updates it.
		/// </summary>
		private void CreateCBISettingGroup()
		{
			if (1 == ResourceManager.GetValue("Product-GeneralSpecification", "SupportMultipleContrast", 0))
			{
				GroupViewModel groupViewModel = new GroupViewModel("ContrastImaging");
				_contrastType = new Alsaren.Infrastructure.ViewModels.RedefineViewModels.ChoicesViewModel("CBI_ContrastType", false);
				groupViewModel.Parameters.Add(_contrastType);
				base.GroupViewModels.Add(groupViewModel);
			}
		}

		/// <summary>
		/// Builds the ImageSetting group. Some entries always appear, while others depend on
		/// product resources, stored parameters or the host's power version.
		/// </summary>
		private void CreateImageSettingGroup()
		{
			GroupViewModel groupViewModel = new GroupViewModel("ImageSetting");
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.ChoicesViewModel("AutoStyle", false));
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.ChoicesViewModel("AutoGMLevel", false));
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("AutoFrequencyOnTissue"));
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("AutoFrequencyOnFlow"));
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("AutoFrequencyOnDoppler"));
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("AutoInvertWhenSteer"));
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("CounterclockwiseIncreaseDepth"));
			// This flag is compared as the string "1" through AppSettings, while most other flags
			// here are read as integers through GetValue.
			if ("1" == ResourceManager.AppSettings("Product-OptionalFeatures", "B+CF simultaneously", "0"))
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("SyncDisplayDefaultState"));
			}
			BoolParameter item = SystemSettingManager.Parameters.TryGetItem("TissueAutoRefresh") as BoolParameter;
			if (item != null)
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("TissueAutoRefresh"));
			}
			bool value = 1 == ResourceManager.GetValue("Product-OptionalFeatures", "Duplex/Triplex 2D/Color/PW", 0);
			if (value)
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("DefaultDuplexTriplex"));
			}
			if (1 == ResourceManager.GetValue("Product-OptionalFeatures", "PreDopplerMode", 0))
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.ChoicesViewModel("PreDopplerMode", false));
			}
			BoolParameter item2 = SystemSettingManager.Parameters.TryGetItem("FullFlowROI") as BoolParameter;
			if (item2 != null)
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("FullFlowROI"));
			}
			// The dynamic-range switches are considered only when the host's PowerVersion is 1 or
			// higher.
			IHostManager service = ServiceManager.Instance.GetService<IHostManager>();
			if (service.PowerVersion >= 1)
			{
				// The title is translated once and shared by all three probe entries.
				string text = TranslateHelper.Translate("Contrast Dynamic Range");
				bool flag;
				// The same flag variable is reused for each probe type and overwritten by each
				// CheckIsAllowDR call. Each switch depends only on the check just before it.
				ContrastDRProcessor.CheckIsAllowDR(ProbePhysicalEnum.CONVEX, out flag);
				if (flag)
				{
					groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("DREnhance")
					{
						Description = string.Format(CultureInfo.InvariantCulture, "{0}({1})", new object[2]
						{
							text,
							TranslateHelper.Translate("Probe_Convex")
						})
					});
				}
				ContrastDRProcessor.CheckIsAllowDR(ProbePhysicalEnum.LINEAR, out flag);
				if (flag)
				{
					groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("DREnhanceLinear")
					{
						Description = string.Format(CultureInfo.InvariantCulture, "{0}({1})", new object[2]
						{
							text,
							TranslateHelper.Translate("Probe_Linear")
						})
					});
				}
				ContrastDRProcessor.CheckIsAllowDR(ProbePhysicalEnum.SECTOR, out flag);
				if (flag)
				{
					groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("DREnhanceSector")
					{
						Description = string.Format(CultureInfo.InvariantCulture, "{0}({1})", new object[2]
						{
							text,
							TranslateHelper.Translate("Probe_Sector")
						})
					});
				}
			}
			// Only a configured value of exactly -1 adds the new power solution switch. The
			// fallback of 0 and any other value leave it out.
			int value2 = ResourceManager.GetValue("Product-GeneralSpecification", "DCDCPowerModel", 0);
			if (value2 == -1)
			{
				groupViewModel.Parameters.Add(new NeedRestartBoolViewModel("NewPowerSolution", false, null)
				{
					Description = "Use new power solution"
				});
			}
			if (ResourceManager.GetValue("Product-OptionalFeatures", "SupportAdjustMaxSteer", 0) == 1)
			{
				groupViewModel.Parameters.Add(new NeedRestartChoicesViewModel("FlowDopplerMaxSteerAngle"));
			}
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("FullScreen"));
			BoolParameter item3 = SystemSettingManager.Parameters.TryGetItem("EnableScanImageRotation") as BoolParameter;
			if (item3 != null)
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("EnableScanImageRotation")
				{
					Description = "ScanImageRotation"
				});
			}
			// Both image size and image style default to false and appear only when the product
			// spec sets them to true.
			bool value3 = ResourceManager.GetValue("Product-GeneralSpecification", "SupportAdjustImageSize", false);
			if (value3)
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.ChoicesViewModel("ImageSizeLevel", false));
			}
			bool value4 = ResourceManager.GetValue("Product-GeneralSpecification", "SupportImageStyle", false);
			if (value4)
			{
				groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.ChoicesViewModel("ImageStyle", false));
			}
			// The depth-mapping and valid-cycle switches are always added, regardless of product
			// flags.
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("EnableDepthMapping")
			{
				Description = "3D4DUseDepthMapping"
			});
			groupViewModel.Parameters.Add(new Alsaren.Infrastructure.ViewModels.RedefineViewModels.BoolViewModel("ShowValidCycleOnly")
			{
				Description = "ShowValidCycleOnly"
			});
			base.GroupViewModels.Add(groupViewModel);
		}

		/// <summary>
		/// The base initialization runs first. After it, BodyPatternSize takes its range and value
		/// from the stored FloatParameter of the same name. The date and time group is initialized
		/// only if the entry under "DateTimeFormat" really is a DateTimeViewModel.
		/// </summary>
		public override void InitializeParameters()
		{
			base.InitializeParameters();
			RangeViewModel item = base.GroupViewModels["UIStyles"].Parameters.GetItem<RangeViewModel>("BodyPatternSize");
			FloatParameter item2 = SystemSettingManager.Parameters.GetItem<FloatParameter>(item.Name);
			item.UpdateRangeValues(item2);
			DateTimeViewModel dateTimeViewModel = base.GroupViewModels["DateTimeFormat"] as DateTimeViewModel;
			if (dateTimeViewModel != null)
			{
				dateTimeViewModel.InitilizeDateTime();
			}
		}

		/// <summary>
		/// The stored BodyPatternSize is compared only when the base check reports no change. The
		/// stored float is truncated to int before the comparison. For example, a stored 3.7
		/// compares as 3, so a CurrentValue of 3 counts as unchanged.
		/// </summary>
		public override bool CheckValueIfChanged()
		{
			bool changed = base.CheckValueIfChanged();
			if (!changed)
			{
				RangeViewModel item = base.GroupViewModels["UIStyles"].Parameters.GetItem<RangeViewModel>("BodyPatternSize");
				FloatParameter item2 = SystemSettingManager.Parameters.GetItem<FloatParameter>(item.Name);
				changed = ((int)item2.Value != item.CurrentValue);
			}
			return changed;
		}

		/// <summary>
		/// The range's integer CurrentValue is written into the stored FloatParameter before
		/// base.Save runs. For example, 4 becomes 4.0f. This write happens even if base.Save then
		/// returns false.
		/// </summary>
		public override bool Save()
		{
			RangeViewModel item = base.GroupViewModels["UIStyles"].Parameters.GetItem<RangeViewModel>("BodyPatternSize");
			FloatParameter item2 = SystemSettingManager.Parameters.GetItem<FloatParameter>(item.Name);
			item2.Value = (float)item.CurrentValue;
			return base.Save();
		}
	}
}
