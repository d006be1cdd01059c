/*
 * Builds the measurement page of the system settings window as named groups of choice and on/off
 * entries, then calls InitializeParameters once every group exists. Product and layout resources
 * decide which OB entries and groups are created. The Display group also gets adorner entries, but
 * only for adorner keys the settings manager already holds. Typed properties reach single entries
 * by group key and then entry key. In scene mode 0, two handlers keep the per-item GA table
 * choices in step: one copies a new global table selection onto each item, and the other reloads
 * choice lists from the settings service after the user-defined table view closes.
 */
using System;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Pages
{
    public class MeasurementSettingsViewModel : ListPageViewModel
    {
        #region strings

        /// <summary>
        /// Group keys name each GroupViewModel built in CreateParameters and are the first index in
        /// the typed property lookups below.
        /// </summary>
        public const string GroupKeyCursor = "Cursor";
        public const string GroupKeyResultWindowSetting = "ResultWindowSetting";
        public const string GroupKeyDisplay = "Display";
        public const string GroupKeyCARD = "CARD";
        public const string GroupOBMeasureGlobalConfig = "OBMeasureGlobalConfig";
        public const string GroupOBItemGATableConfig = "OBItemGATableConfig";

        /// <summary>
        /// Parameter keys serve as entry names, and for the OB entries also as the names looked up
        /// in the settings service; several values differ from their constant name, such as
        /// ParameterKeyMeasureCursorSize holding ShapeCursorSize and ParameterKeyHoldMeasureOnImage
        /// holding HoldMeasureLine, so search by value when tracing a setting.
        /// </summary>
        public const string ParameterKeyCursorType = "CursorType";
        public const string ParameterKeyCursorSize = "CursorSize";
        public const string ParameterKeyMeasureCursorSize = "ShapeCursorSize";
        public const string ParameterKeyShowResultWindow = "ShowResultWindow";
        public const string ParameterKeyResultWindowPosition = "Location";
        public const string ParameterKeyResultFontSize = "FontSize";
        public const string ParameterKeyHoldResultUnFreezed = "HoldResultUnFreezed";
        public const string ParameterKeyClearResultTogetherWithLine = "ClearResultTogetherWithLine";
        public const string ParameterKeyShowCursorLine = "ShowCursorLine";
        public const string ParameterKeyHoldMeasureOnImage = "HoldMeasureLine";
        
        public const string ParameterKeyShowGaAfterMeasure = "ShowGaAfterMeasure";
        public const string ParameterKeyAdd1WeekToEddCalc = "AddOneWeekToEddCalc";
        public const string ParameterKeyShowEddAfterMeasure = "ShowEDDAfterMeasure";
        public const string ParameterKeyShowPercentileAfterMeasure = "ShowPercentileAfterMeasure";
        public const string ParameterKeyAutoEFWCalculator = "AutoEFWCalculator";

        public const string ParameterKeyShowDepthGuideline = "ShowDepthGuideline";
        public const string ParameterKeyMinCursorDistance = "MinCursorDistance";
        public const string ParameterKeyAutoSnapDistance = "AutoSnapDistance";
        public const string ParameterKeyAnnotationFontSize = "AnnotationFontSize";
        public const string ParameterKeyShowBriefAnnotation = "ShowBriefAnnotation";


        public const string ParameterKeyEfwGpTable = "EFW_Table";
        public const string ParameterKeyObTableType = "GA_FGTable";
        public const string ParameterKeyGADisplayFormat = "GADisplayFormat";
        public const string ParameterKeyShowProtocolInWorkSheet = "ShowProtocolInWorkSheet";
        public const string ParameterKeyShowGaByLMP = "ShowGaByLMP";
        public const string ParameterKeyShowItemDetailedInfo = "ShowItemDetailedInfo";
        /// <summary>
        /// Used twice: as the name of the FakeGroupViewModel and as the name of the navigation
        /// entry placed inside it.
        /// </summary>
        public const string ParameterKeyUserDefinedOBTables = "UserDefinedOBTables";
        public const string ParameterKeyEFWUnit = "EFWUnit";
        public const string ParameterKeyShowWorkSheetOnMainWindow = "ShowWorkSheetOnMainWindow";
        public const string ParameterKeyShowWorkSheetOnVideoOutput = "ShowWorkSheetOnVideoOutput";
        public const string ParameterKeyShowOBGraphOnMainWindow = "ShowOBGraphOnMainWindow";
        public const string ParameterKeyShowOBGraphOnVideoOutput = "ShowOBGraphOnVideoOutput";
        public const string ParameterKeyLengthTypeUnit = "LengthTypeUnit";
        public const string ParameterKeyHighFrequencyProbeLengthUnit = "HighFrequencyProbeLengthUnit";

        public const string ParameterKeyShowArrowCursor = "ShowArrowCursor";

        public const string ParameterKeyWorkSheetStatistic = "WorkSheetStatistic";


        #endregion


        #region Property

        /// <summary>
        /// Each property indexes GroupViewModels by group key, then that group's Parameters by
        /// entry key, and converts with As; it only finds entries CreateParameters actually added,
        /// which for several OB entries depends on product resources, as noted below.
        /// </summary>
        public ChoicesViewModel CursorType { get { return GroupViewModels[GroupKeyCursor].Parameters[ParameterKeyCursorType].As<ChoicesViewModel>(); } }
        public ChoicesViewModel CursorSize { get { return GroupViewModels[GroupKeyCursor].Parameters[ParameterKeyCursorSize].As<ChoicesViewModel>(); } }
        public ChoicesViewModel MeasureCursorSize { get { return GroupViewModels[GroupKeyCursor].Parameters[ParameterKeyMeasureCursorSize].As<ChoicesViewModel>(); } }

        public BoolViewModel ShowResultWindow { get { return GroupViewModels[GroupKeyResultWindowSetting].Parameters[ParameterKeyShowResultWindow].As<BoolViewModel>(); } }
        public ChoicesViewModel ResultWindowPosition { get { return GroupViewModels[GroupKeyResultWindowSetting].Parameters[ParameterKeyResultWindowPosition].As<ChoicesViewModel>(); } }
        public ChoicesViewModel FontSize { get { return GroupViewModels[GroupKeyResultWindowSetting].Parameters[ParameterKeyResultFontSize].As<ChoicesViewModel>(); } }

        public BoolViewModel ShowCursorLine { get { return GroupViewModels[GroupKeyDisplay].Parameters[ParameterKeyShowCursorLine].As<BoolViewModel>(); } }
        public BoolViewModel HoldMeasureOnImage { get { return GroupViewModels[GroupKeyDisplay].Parameters[ParameterKeyHoldMeasureOnImage].As<BoolViewModel>(); } }
        public BoolViewModel ShowDepthGuideline { get { return GroupViewModels[GroupKeyDisplay].Parameters[ParameterKeyShowDepthGuideline].As<BoolViewModel>(); } }
        public ChoicesViewModel MinCursorDistance { get { return GroupViewModels[GroupKeyDisplay].Parameters[ParameterKeyMinCursorDistance].As<ChoicesViewModel>(); } }
        public ChoicesViewModel AutoSnapDistance { get { return GroupViewModels[GroupKeyDisplay].Parameters[ParameterKeyAutoSnapDistance].As<ChoicesViewModel>(); } }
        public ChoicesViewModel AnnotationFontSize { get { return GroupViewModels[GroupKeyDisplay].Parameters[ParameterKeyAnnotationFontSize].As<ChoicesViewModel>(); } }
        public BoolViewModel ShowBriefAnnotation { get { return GroupViewModels[GroupKeyDisplay].Parameters[ParameterKeyShowBriefAnnotation].As<BoolViewModel>(); } }
        public BoolViewModel ShowProtocolInWorkSheet { get { return GroupViewModels[GroupKeyDisplay].Parameters[ParameterKeyShowProtocolInWorkSheet].As<BoolViewModel>(); } }
        public BoolViewModel ShowItemDetailedInfo { get { return GroupViewModels[GroupKeyDisplay].Parameters[ParameterKeyShowItemDetailedInfo].As<BoolViewModel>(); } }
        public BoolViewModel ShowGaAfterMeasure { get { return GroupViewModels[GroupOBMeasureGlobalConfig].Parameters[ParameterKeyShowGaAfterMeasure].As<BoolViewModel>(); } }
        /// <summary>
        /// Added only when SupportEDD is true, as is ShowEddAfterMeasure.
        /// </summary>
        public BoolViewModel AddOneWeekToEddCalc { get { return GroupViewModels[GroupOBMeasureGlobalConfig].Parameters[ParameterKeyAdd1WeekToEddCalc].As<BoolViewModel>(); } }
        public BoolViewModel ShowEddAfterMeasure { get { return GroupViewModels[GroupOBMeasureGlobalConfig].Parameters[ParameterKeyShowEddAfterMeasure].As<BoolViewModel>(); } }
        /// <summary>
        /// Present only in scene mode 0, like ShowGaByLMP and ObTableType.
        /// </summary>
        public BoolViewModel ShowPercentileAfterMeasure { get { return GroupViewModels[GroupOBMeasureGlobalConfig].Parameters[ParameterKeyShowPercentileAfterMeasure].As<BoolViewModel>(); } }
        /// <summary>
        /// Present only when SupportEFW is true; EfwGpTable below has the same condition and is
        /// built as an EfwChoicesViewModel but read here as a ChoicesViewModel.
        /// </summary>
        public BoolViewModel AutoEFWCalculator { get { return GroupViewModels[GroupOBMeasureGlobalConfig].Parameters[ParameterKeyAutoEFWCalculator].As<BoolViewModel>(); } }
        /// <summary>
        /// Exists only in scene mode 0; OnUserDefinedOBTableViewClosed refreshes its values through
        /// this property.
        /// </summary>
        public ChoicesViewModel ObTableType { get { return GroupViewModels[GroupOBMeasureGlobalConfig].Parameters[ParameterKeyObTableType].As<ChoicesViewModel>(); } }
        public ChoicesViewModel EfwGpTable { get { return GroupViewModels[GroupOBMeasureGlobalConfig].Parameters[ParameterKeyEfwGpTable].As<ChoicesViewModel>(); } }
        public ChoicesViewModel GADisplayFormat { get { return GroupViewModels[GroupOBMeasureGlobalConfig].Parameters[ParameterKeyGADisplayFormat].As<ChoicesViewModel>(); } }
        public BoolViewModel ShowGaByLMP { get { return GroupViewModels[GroupOBMeasureGlobalConfig].Parameters[ParameterKeyShowGaByLMP].As<BoolViewModel>(); } }
        /// <summary>
        /// Backed by the LengthTypeUnit entry of the Display group rather than a group of its own.
        /// </summary>
        public ChoicesViewModel LengthUnits { get { return GroupViewModels[GroupKeyDisplay].Parameters[ParameterKeyLengthTypeUnit].As<ChoicesViewModel>(); } }

        /// <summary>
        /// Also lives in the Display group, where it is built with false as its second constructor
        /// argument.
        /// </summary>
        public ChoicesViewModel WorkSheetStatistic { get { return GroupViewModels[GroupKeyDisplay].Parameters[ParameterKeyWorkSheetStatistic].As<ChoicesViewModel>(); } }
        #endregion

        /// <summary>
        /// Groups are built during construction, so the typed properties are usable as soon as the
        /// object exists, within the resource conditions.
        /// </summary>
        public MeasurementSettingsViewModel(string description, SystemSettingWindowViewModel parent) : base(description, parent)
        {
            CreateParameters();
        }

        /// <summary>
        /// Sealed because the constructor calls it, so no subclass can replace the build that runs
        /// during construction. Groups are added in a fixed order: Cursor, ResultWindowSetting,
        /// Display, OBMeasureGlobalConfig, then in scene mode 0 OBItemGATableConfig and
        /// UserDefinedOBTables.
        /// </summary>
        protected sealed override void CreateParameters()
        {
            #region local variables

            // The last argument of each GetValue is used as the default: scene mode 0, EFW and EDD
            // supported, layout LayoutA. isPortable is true only for the exact string Portable,
            // since string.Equals compares ordinally and case-sensitively.
            int applicableSceneMode = ResourceManager.GetValue("Product-GeneralSpecification", "ApplicableSceneMode", 0);
            bool isSupportEFW = ResourceManager.GetValue("Product-GeneralSpecification", "SupportEFW", true);
            bool isSupportEDD = ResourceManager.GetValue("Product-GeneralSpecification", "SupportEDD", true);
            string layout = ResourceManager.GetValue("Layouts_Themes", "Layout", "LayoutA");
            bool isPortable = string.Equals(layout, "Portable");

            #endregion

            #region Cursor

            {
                // Each section sits in its own braces so the local name group can be reused for
                // the next section.
                GroupViewModel group = new GroupViewModel(GroupKeyCursor);
                group.Parameters = new NamedList<NamedViewModelBase>
                {
                    new ChoicesViewModel(ParameterKeyCursorType),
                    new ChoicesViewModel(ParameterKeyCursorSize),
                    new ChoicesViewModel(ParameterKeyMeasureCursorSize),
                    new BoolViewModel(ParameterKeyShowArrowCursor),
                };
                GroupViewModels.Add(group);
            }
            #endregion

            #region ResultWindow

            {
                GroupViewModel group = new GroupViewModel(GroupKeyResultWindowSetting);
                group.Parameters = new NamedList<NamedViewModelBase>
                {
                    new BoolViewModel(ParameterKeyShowResultWindow),
                    new ChoicesViewModel(ParameterKeyResultWindowPosition),
                    new ChoicesViewModel(ParameterKeyResultFontSize),
                    new ChoicesViewModel(ParameterKeyHoldResultUnFreezed),
                };
                GroupViewModels.Add(group);
            }

            #endregion

            #region Display      

            {
                GroupViewModel group = new GroupViewModel(GroupKeyDisplay);
                group.Parameters = new NamedList<NamedViewModelBase>
                {
                    new BoolViewModel(ParameterKeyShowCursorLine),
                    new BoolViewModel(ParameterKeyHoldMeasureOnImage),
                    new BoolViewModel(ParameterKeyShowDepthGuideline),
                    new BoolViewModel(ParameterKeyShowBriefAnnotation),
                    new ChoicesViewModel(ParameterKeyMinCursorDistance),
                    new ChoicesViewModel(ParameterKeyAutoSnapDistance),
                    new ChoicesViewModel(ParameterKeyAnnotationFontSize),
                    new BoolViewModel(ParameterKeyShowProtocolInWorkSheet),
                    new BoolViewModel(ParameterKeyShowItemDetailedInfo),
                    new ChoicesViewModel(ParameterKeyLengthTypeUnit, isPortable),
                    new ChoicesViewModel(ParameterKeyHighFrequencyProbeLengthUnit, isPortable),
                    new ChoicesViewModel(ParameterKeyWorkSheetStatistic,false)
                };

                // An adorner key becomes an entry only when the settings manager already holds a
                // parameter of that name, so the Display group ends up with 12 to 15 entries.
                string[] adornerRelatedParameterKeys = {"MeasureAdornerThickness","MeasureAdornerStroke","MeasureAdornerDashLine"};
                foreach (string adornerRelatedParameterKey in adornerRelatedParameterKeys)
                {
                    if (SystemSettingManager.Parameters.ContainsKey(adornerRelatedParameterKey))
                    {
                        group.Parameters.Add(new ChoicesViewModel(adornerRelatedParameterKey,false));
                    }
                }

                GroupViewModels.Add(group);

                // Created before its group so that the same instance can be appended last to this
                // group and later subscribed to SelectItemChanged in the scene mode 0 block.
                var obtableTypeMv = new ChoicesViewModel(ParameterKeyObTableType);
                group = new GroupViewModel(GroupOBMeasureGlobalConfig);
                group.Parameters = new NamedList<NamedViewModelBase>();
                // Entry order follows these checks. With the default resources the group holds ten
                // entries, from ShowGaByLMP to ObTableType. With scene mode 1, EDD on and EFW off,
                // it holds only ShowGaAfterMeasure, the two EDD entries and GADisplayFormat.
                if (applicableSceneMode == 0)
                {
                    group.Parameters.Add(new BoolViewModel(ParameterKeyShowGaByLMP));
                }
                group.Parameters.Add(new BoolViewModel(ParameterKeyShowGaAfterMeasure));
                if (isSupportEDD)
                {
                    group.Parameters.Add(new BoolViewModel(ParameterKeyAdd1WeekToEddCalc));
                    group.Parameters.Add(new BoolViewModel(ParameterKeyShowEddAfterMeasure));
                }

                if (applicableSceneMode == 0)
                {
                    group.Parameters.Add(new BoolViewModel(ParameterKeyShowPercentileAfterMeasure));
                }

                if (isSupportEFW)
                {
                    group.Parameters.Add(new BoolViewModel(ParameterKeyAutoEFWCalculator));
                }
                // GADisplayFormat and ShowGaAfterMeasure are the only entries this group gets
                // regardless of resources.
                group.Parameters.Add(new ChoicesViewModel(ParameterKeyGADisplayFormat));

                if (isSupportEFW)
                {
                    group.Parameters.Add(new EfwChoicesViewModel(ParameterKeyEfwGpTable));
                    group.Parameters.Add(new ChoicesViewModel(ParameterKeyEFWUnit));
                }
                if (applicableSceneMode == 0)
                {
                    group.Parameters.Add(obtableTypeMv);
                }
                
                GroupViewModels.Add(group);

                // The per-item table group, the user-defined tables group and both event
                // subscriptions are created only in scene mode 0, so the two handlers below are
                // wired up only in that mode.
                if (applicableSceneMode == 0)
                {
                    group = new GroupViewModel(GroupOBItemGATableConfig);
                    // Takes every settings parameter in section GATableForSpecificItem except
                    // those named HD and TD and gives each a choice entry of the same name; both
                    // handlers below walk these entries.
                    var model = SystemSettingManager.Parameters.Where(x => x.Meta.Section == "GATableForSpecificItem" && x.Name != "HD" && x.Name != "TD");
                     foreach (var parameter in model)
                     {
                         group.Parameters.Add(new ChoicesViewModel(parameter.Name));
                     }
                     GroupViewModels.Add(group);

                    group = new FakeGroupViewModel(ParameterKeyUserDefinedOBTables);
                    var obTableNav = new UserDefinedOBTableNavigateViewModel(ParameterKeyUserDefinedOBTables);
                    group.Parameters.Add(obTableNav);
                    GroupViewModels.Add(group);
                    // Closing the user-defined table view runs OnUserDefinedOBTableViewClosed,
                    // which reloads the choice lists from the settings service.
                    obTableNav.UserDefinedOBTableViewClosed += OnUserDefinedOBTableViewClosed;

                    obtableTypeMv.SelectItemChanged += ObTablesOnSelectItemChanged;
                }
            }

        #endregion

            InitializeParameters();
        }

        /// <summary>
        /// Copies a new global OB table selection onto every per-item GA table entry. The selected
        /// value string is matched first as is, then with the suffix .KnownLMP. For a selection X,
        /// an item listing X gets that entry, an item listing only X.KnownLMP gets that one, and an
        /// item with neither keeps its current index.
        /// </summary>
        private void ObTablesOnSelectItemChanged(object sender, EventArgs e)
        {
            var choiceViewModel = sender as ChoicesViewModel;
            // A SelectedIndex of -1 means nothing is selected; it is checked before it is used to
            // index Values.
            if (choiceViewModel != null && choiceViewModel.SelectedIndex != -1)
            {
                var groupVm = GroupViewModels.TryGetItem(GroupOBItemGATableConfig);
                if (groupVm != null)
                {
                    foreach (NamedViewModelBase namedViewModelBase in groupVm.Parameters)
                    {
                        var mv = namedViewModelBase as ChoicesViewModel;
                        if (mv != null && mv.Values != null)
                        {
                            string v = choiceViewModel.Values[choiceViewModel.SelectedIndex];
                            var index = mv.Values.IndexOf(v);
                            if (index == -1)
                            {
                                index = mv.Values.IndexOf(v + ".KnownLMP");
                            }
                            if (index != -1)
                            {
                                mv.Index = index;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads choices from the ISystemSettingManager service after the table view closes. For
        /// ObTableType and then for each per-item entry, the handler fetches the parameter of the
        /// same name. When that parameter's Meta is an EnumMeta, it replaces the entry's values
        /// before setting the current value and index, so the index refers to the new list.
        /// </summary>
        private void OnUserDefinedOBTableViewClosed(object sender, EventArgs e)
        {
            var srvc = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (srvc != null)
            {
                var parameter = srvc.Parameters.TryGetItem(ParameterKeyObTableType);
                var meta = parameter.Meta as Models.Base.ParamMetas.EnumMeta;
                if (meta != null)
                {
                    ObTableType.UpdateValues(meta.Values);
                    ObTableType.UpdateValue(parameter.GetAsString(), parameter.Index);
                }
                // The foreach casts every entry to ChoicesViewModel, which holds because this
                // group is filled only with ChoicesViewModel entries; Find locates the group by
                // name, and the group is created in the same scene mode 0 block that subscribes
                // this handler.
                foreach (ChoicesViewModel vm in GroupViewModels.Find(x => x.Name == GroupOBItemGATableConfig).Parameters)
                {
                    string key = vm.Name;
                    parameter = srvc.Parameters.TryGetItem(key);
                    meta = parameter.Meta as Models.Base.ParamMetas.EnumMeta;
                    if (meta != null)
                    {
                        vm.UpdateValues(meta.Values);
                        vm.UpdateValue(parameter.GetAsString(), parameter.Index);
                    }
                }
            }
        }
    }

}
