/*
 * Builds the Measure section of the system settings as a fixed list of groups, each wrapping
 * system setting parameters, looked up by key, in bool or choice item view models. The OB item
 * group is filled from every parameter whose meta section is GATableForSpecificItem. A change of
 * the global OB table choice is then carried to that group: each item moves to the entry with the
 * same table name, or that name plus .KnownLMP, when one exists.
 */
using System.Linq;
using Alsaren.Services.SystemServices;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure.Settings
{
    public class MeasureSettingVm : SettingCategoryVm
    {
        /// <summary>
        /// Key of this setting section
        /// </summary>
        public const string Id = "Measure";
        /// <summary>
        /// Key of cursor
        /// </summary>
        public const string GroupKeyCursor = "Cursor";
        /// <summary>
        /// Key of result window
        /// </summary>
        public const string GroupKeyResultWindowSetting = "ResultWindowSetting";
        /// <summary>
        /// Key of display
        /// </summary>
        public const string GroupKeyDisplay = "Display";
        /// <summary>
        /// Key of GA、EDD         OB/FGTables、EFW_Table
        /// </summary>
        public const string GroupOBMeasureGlobalConfig = "OBMeasureGlobalConfig";
        /// <summary>
        /// Key of OB ModeItemDetailD table Config
        /// </summary>
        public const string GroupOBItemGATableConfig = "OBItemGATableConfig";

        public MeasureSettingVm(ISystemSettingManager systemSettingManager)
            : base(systemSettingManager)
        {
            Description = Id;
            Initialize();
        }

        private void Initialize()
        {
            var group = new GroupVm(GroupKeyCursor);
            // Parameters are looked up by ParamKeys values, which sometimes differ from the
            // constant names; MeasureCursorSize, for example, looks up ShapeCursorSize.
            group.Parameters.Add(new ChoiceItemVm(SystemSettingManager.Parameters[ParamKeys.CursorType]));
            group.Parameters.Add(new ChoiceItemVm(SystemSettingManager.Parameters[ParamKeys.CursorSize]));
            group.Parameters.Add(new ChoiceItemVm(SystemSettingManager.Parameters[ParamKeys.MeasureCursorSize]));
            Groups.Add(group);

            group = new GroupVm(GroupKeyResultWindowSetting);
            group.Parameters.Add(new BoolItemVm(SystemSettingManager.Parameters[ParamKeys.ShowResultWindow]));
            group.Parameters.Add(new ChoiceItemVm(SystemSettingManager.Parameters[ParamKeys.ResultWindowPosition]));
            group.Parameters.Add(new ChoiceItemVm(SystemSettingManager.Parameters[ParamKeys.ResultWindowFontSize]));
            Groups.Add(group);

            group = new GroupVm(GroupKeyDisplay);
            group.Parameters.Add(new BoolItemVm(SystemSettingManager.Parameters[ParamKeys.ShowCursorLine]));
            group.Parameters.Add(new BoolItemVm(SystemSettingManager.Parameters[ParamKeys.HoldMeasureLine]));

            group.Parameters.Add(new BoolItemVm(SystemSettingManager.Parameters[ParamKeys.ShowDepthGuideline]));
            group.Parameters.Add(new BoolItemVm(SystemSettingManager.Parameters[ParamKeys.ShowBriefAnnotation]));
            group.Parameters.Add(new ChoiceItemVm(SystemSettingManager.Parameters[ParamKeys.MinCursorDistance]));
            group.Parameters.Add(new ChoiceItemVm(SystemSettingManager.Parameters[ParamKeys.AutoSnapDistance]));
            group.Parameters.Add(new ChoiceItemVm(SystemSettingManager.Parameters[ParamKeys.AnnotationFontSize]));
            group.Parameters.Add(new BoolItemVm(SystemSettingManager.Parameters[ParamKeys.ShowProtocolInWorkSheet]));
            group.Parameters.Add(new BoolItemVm(SystemSettingManager.Parameters[ParamKeys.ShowItemDetailedInfo]));
            Groups.Add(group);

            // The OB table choice is kept in a local so its selection event can be wired after
            // every group exists, because the handler finds the OB item group by its description.
            var obTables = new ChoiceItemVm(SystemSettingManager.Parameters[ParamKeys.ObTableType]);
            group = new GroupVm(GroupOBMeasureGlobalConfig);
            group.Parameters.Add(new BoolItemVm(SystemSettingManager.Parameters[ParamKeys.ShowGaByLMP]));
            group.Parameters.Add(new BoolItemVm(SystemSettingManager.Parameters[ParamKeys.ShowGaAfterMeasure]));
            group.Parameters.Add(new BoolItemVm(SystemSettingManager.Parameters[ParamKeys.AddOneWeekToEddCalc]));
            group.Parameters.Add(new BoolItemVm(SystemSettingManager.Parameters[ParamKeys.ShowEDDAfterMeasure]));
            group.Parameters.Add(new BoolItemVm(SystemSettingManager.Parameters[ParamKeys.ParameterKeyShowPercentileAfterMeasure]));
            group.Parameters.Add(new ChoiceItemVm(SystemSettingManager.Parameters[ParamKeys.GADisplayFormat]));
            // EfwChoiceItemVm alters the display name of one entry in the EFW table list.
            group.Parameters.Add(new EfwChoiceItemVm(SystemSettingManager.Parameters[ParamKeys.EfwGpTable]));
            group.Parameters.Add(obTables);
            Groups.Add(group);

            group = new GroupVm(GroupOBItemGATableConfig);
            // The size of this group depends on the data: each parameter in that section becomes a
            // choice item, and with none the group stays empty.
            foreach (var parameter in SystemSettingManager.Parameters.Where(x => x.Meta.Section == "GATableForSpecificItem"))
            {
                group.Parameters.Add(new ChoiceItemVm(parameter));
            }
            Groups.Add(group);

            // The heart cycle group is named by its parameter key and shown without a border.
            group = new GroupVm(ParamKeys.HeartCycle, false);
            group.Parameters.Add(new ChoiceItemVm(SystemSettingManager.Parameters[ParamKeys.HeartCycle]));
            Groups.Add(group);

            // Subscribing only now means selection changes raised while the items were being built
            // are not carried to the per-item tables.
            obTables.SelectItemChanged += ObTablesOnSelectItemChanged; ;
        }

        private void ObTablesOnSelectItemChanged(object sender, System.EventArgs e)
        {
            var chicvm = (ChoiceItemVm)sender;
            // An index of -1 means nothing is selected, and the per-item choices are left
            // untouched.
            if (chicvm.SelectedIndex != -1)
            {
                // The cast in foreach relies on Initialize adding only ChoiceItemVm instances to
                // this group.
                foreach (ChoiceItemVm vm in Groups.First(x => x.Description == GroupOBItemGATableConfig).Parameters)
                {
                    // Example: with the global table set to T, an item whose list holds T is set
                    // to T, one that holds only T.KnownLMP is set to that, and one with neither
                    // keeps its current index.
                    var tableName = chicvm.Values[chicvm.SelectedIndex];
                    var itableIndex = vm.Values.IndexOf(tableName);
                    if (itableIndex == -1)
                    {
                        itableIndex = vm.Values.IndexOf(tableName + ".KnownLMP");
                    }

                    if (itableIndex != -1)
                    {
                        vm.Index = itableIndex;
                    }
                }
            }
        }

    }
}
