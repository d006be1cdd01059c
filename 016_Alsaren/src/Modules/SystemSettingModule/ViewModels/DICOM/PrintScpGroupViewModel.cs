/*
 * Represents one DICOM print server in the settings. It has title, IP address and port fields,
 * medium type and printer colour choices, and a Test button. A connection test copies two sets of
 * values into the setting manager's parameters whose keys end in "Test": the local node's title,
 * address and port, taken from the owner of the print tab, and this group's own three values. It
 * then sets the print enable test flag to true and finally back to false. The result is true only
 * when the flag reads true after being set and no exception is thrown.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.DICOM;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels;
using Alsaren.Services.SystemServices;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.DICOM
{
    public class PrintScpGroupViewModel : DicomServiceGroupViewModel
    {
        private const string PrintScpTitle = "DICOMPrintSCPTitle";

        private const string PrintScpAddress = "DICOMPrintSCPAddress";

        private const string PrintScpPort = "DICOMPrintSCPPort";

        private const string PrintEnable = "DICOMEnablePrint";

        private const string PrintMediumType = "DICOMPrintMediumType";

        private const string PrinterColorType = "DICOMPrinterColorType";

        /// <summary>
        /// 打印机pacs的父特性的界面
        /// </summary>
        protected PrintOptionViewModel PrintFeature; 

        public ButtonCommand DeletePrinter { get; protected set; }
        public ChoicesViewModel MediumType { get; set; }

        public ChoicesViewModel ColorType { get; set; }
       
        public PrintScpGroupViewModel(PrintOptionViewModel printFeature, string name)
            :base(name)
        {
            PrintFeature = printFeature;
            // The Test entry is added to Parameters before the two choices, so it comes ahead of
            // them in this constructor's additions.
            Parameters.Add(this.TestCommand);
            // The choices are bound to the medium type and colour type setting keys; their option
            // lists are not filled here.
            MediumType = new ChoicesViewModel(PrintMediumType);
            ColorType = new ChoicesViewModel(PrinterColorType);
            Parameters.Add(MediumType);
            Parameters.Add(ColorType);
        }

        /// <summary>
        /// 用于初始化界面的视图
        /// </summary>
        protected override void Initialize()
        {
            this.Title = new SingleStringViewModel(PrintScpTitle);
            this.Address = new IpAddressViewModel(PrintScpAddress);
            this.Port = new PortViewModel(PrintScpPort);
            // The Test button is wired to OnTestCommandExecute from the base class.
            this.TestCommand = new SingleButtonViewModel("TestAttention", "Test", OnTestCommandExecute);
        }

        /// <summary>
        /// 打印机服务器的连接测试
        /// </summary>
        /// <returns></returns>
        protected override bool TestConnection()
        {
            // Each of the seven GetItem results is dereferenced without a null check, so every key
            // must exist. A null result throws in the assignments below, outside the try block.
            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            StringParameter titeParamtest = systemSettingManager.Parameters.GetItem<StringParameter>("DICOMLocalTitleTest");
            StringParameter LocalIPParamtest = systemSettingManager.Parameters.GetItem<StringParameter>("DICOMLocalAddressTest");
            StringParameter LocalPortParamtest = systemSettingManager.Parameters.GetItem<StringParameter>("DICOMLocalPortTest");
            BoolParameter IsEnablePrintTest = systemSettingManager.Parameters.GetItem<BoolParameter>("DICOMEnablePrintTest");
            StringParameter prtTitileParamtest = systemSettingManager.Parameters.GetItem<StringParameter>("DICOMPrintSCPTitleTest");
            StringParameter prtIPParamtest = systemSettingManager.Parameters.GetItem<StringParameter>("DICOMPrintSCPAddressTest");
            StringParameter prtPortParamtest = systemSettingManager.Parameters.GetItem<StringParameter>("DICOMPrintSCPPortTest");
            // 将本地服务器这个视图中存储的参数赋值给打印机的测试参数
            var local = this.PrintFeature.Owner.LocalGroupViewModel;
            // With no local group, the local test parameters keep whatever values they held before
            // this call.
            if (local!= null)
            {
                titeParamtest.Value = local.Title.Value;
                LocalIPParamtest.Value = local.Address.Value;
                LocalPortParamtest.Value = local.Port.Value;
            }
            // The flag stays false while the server title, address and port are written, and it
            // turns true only after all of them are set.
            IsEnablePrintTest.Value = false;
            prtTitileParamtest.Value = this.Title.Value;
            prtIPParamtest.Value = this.Address.Value;
            prtPortParamtest.Value = this.Port.Value;
            try
            {
                // Setting the flag to true is the only step inside the try. If it throws, or if
                // the flag reads false afterwards, the method returns false.
                IsEnablePrintTest.Value = true;
                if (!IsEnablePrintTest.Value)
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Runs on every exit from the try, whether it returns true, returns false or
                // throws, so each path sets the flag back to false.
                IsEnablePrintTest.Value = false;
            }
            return true;
        }
    }
}
