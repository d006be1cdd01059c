/*
 * Builds the DICOM print tab from two parts: an enable toggle bound to the DICOMEnablePrint key
 * and one print server group. The group's visibility follows the toggle. The group receives this
 * tab as its feature owner, and it later uses that owner to reach the local node's settings during
 * a connection test.
 */
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;
using System.Linq;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.DICOM
{
    public class PrintOptionViewModel : DicomFeatureTabViewModelBase
    {
        private const string PrintGroupTitle = "DICOMPrintSCPSetting";

        private const string ExPrintGroupTitle = "DICOMExPrintSCPSetting";

        public SingleStringViewModel Extension { get; set; }

        public PrintOptionViewModel(string name, DicomSettingsViewModel owner)
            :base(name, owner)
        {

        }

        /// <summary>
        /// 创建关组件
        /// </summary>
        protected override void CreateParameters()
        {
            CreateEnableUiParameter(SysSettingParamKeys.DICOMEnablePrint);
            // Passing this tab lets the group reach Owner.LocalGroupViewModel through PrintFeature
            // during a test.
            AddGroupViewModelItem(new PrintScpGroupViewModel(this, PrintGroupTitle));
        }

        /// <summary>
        /// 不进行打印的情况下不显示详细菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        protected override void EnableOnIsCheckedChanged(object sender, System.EventArgs eventArgs)
        {
            BoolViewModel boolSetting = sender as BoolViewModel;
            // A sender that is not a BoolViewModel is ignored, and so is the case where no
            // PrintScpGroupViewModel has been added yet. Otherwise a checked toggle shows the
            // first such group and an unchecked one hides it.
            if (boolSetting != null)
            {
                var printViewModel =
                    GroupViewModelItems.FirstOrDefault(x => x is PrintScpGroupViewModel);
                if (printViewModel != null)
                {
                    printViewModel.IsVisible = boolSetting.IsChecked;
                }
            }
        }
    }
}
