/*
 * When the bound view model raises ExportRequest with consultation records, it asks for a save
 * path and builds one .xls sheet through ExcelBuilder. The sheet starts with a title row, an
 * appointment date and expert row, and a patient-info heading. For each applying hospital and then
 * each applying doctor, it adds a heading row, a column header row and one row per record. The
 * file is saved to the chosen path and a success hint is shown. Header text comes from the first
 * record, and every row fills nine cell positions.
 */
using Microsoft.Win32;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    /// <summary>
    /// ExportConsultationsView.xaml 的交互逻辑
    /// </summary>
    public partial class ExportConsultationsView : ModalWindow
    {
        public ExportConsultationsView() : base(true)
        {
            InitializeComponent();

            CaptionElements = new FrameworkElement[] { Header };
        }

        /// <summary>
        /// Holds the view model whose ExportRequest event drives OnExport. It is set only when the
        /// DataContext becomes an ExportConsultationsViewModel.
        /// </summary>
        private ExportConsultationsViewModel _viewModel;

        #region 窗口加载

        private void ModalWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other DataContext type leaves _viewModel and its subscription unchanged.
            if (e.NewValue is ExportConsultationsViewModel viewModel)
            {
                _viewModel = viewModel;
                _viewModel.ExportRequest += OnExport;
            }
        }
        #endregion

        #region 导出会诊记录
        /// <summary>
        /// Hospital, date and expert in the file name and title rows come only from the first
        /// record. An empty list makes First() throw InvalidOperationException before the dialog
        /// opens.
        /// </summary>
        private void OnExport(object sender, List<ConsultationRecord> records)
        {
            var fileDialog = new SaveFileDialog();
            var record = records.First();
            fileDialog.Filter = "Excel|*.xls";
            // The default name is the translated title filled with the central hospital name, then
            // the appointment date as yyyy-MM-dd, then the expert name, joined by underscores.
            fileDialog.FileName = $"{string.Format(Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("ExportConsultationTitle"), record.CentralHospital.DisplayName)}_" +
                $"{record.AppointmentTime.ToString("yyyy-MM-dd")}_{record.ExpertInfo.DisplayName}";
            // If the user cancels, ShowDialog does not return true, and nothing is built or
            // written.
            if (fileDialog.ShowDialog() == true)
            {
                ExcelBuilder builder = new ExcelBuilder();
                var rows = new List<IExcelRow>();
                // Labels use a full-width colon when the current language is Chinese and an ASCII
                // colon otherwise, for example AppointmentDate：date versus AppointmentDate:date.
                var punct = Alsaren.IUS.Common.Utilities.TranslateHelper.CurrentLanguage == "Chinese" ? "：" : ":";
                #region 样式

                //正文样式
                ICellStyle cellStyle = builder.CreateCellStyle();
                // cellStyle is used only for the serial-number cells.
                cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                cellStyle.BorderLeft = BorderStyle.Thin;
                cellStyle.BorderTop = BorderStyle.Thin;
                cellStyle.BorderRight = BorderStyle.Thin;
                cellStyle.BorderBottom = BorderStyle.Thin;

                //日期样式
                ICellStyle dateStyle = builder.CreateCellStyle();
                // Consultation time cells show only hours and minutes; the appointment date
                // appears once in the group row.
                dateStyle.DataFormat = builder.CreateDataFormat().GetFormat("hh:mm");
                dateStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;
                dateStyle.BorderLeft = BorderStyle.Thin;
                dateStyle.BorderTop = BorderStyle.Thin;
                dateStyle.BorderRight = BorderStyle.Thin;
                dateStyle.BorderBottom = BorderStyle.Thin;

                //年龄样式
                ICellStyle numStyle = builder.CreateCellStyle();
                // numStyle is applied only to ages that parse as numbers.
                numStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;
                numStyle.BorderLeft = BorderStyle.Thin;
                numStyle.BorderTop = BorderStyle.Thin;
                numStyle.BorderRight = BorderStyle.Thin;
                numStyle.BorderBottom = BorderStyle.Thin;

                //医院样式
                ICellStyle orgStyle = builder.CreateCellStyle();
                // orgStyle, in 16-point bold, is used only for the title row.
                IFont orgFont = builder.CreateFont();
                orgFont.IsBold = true;
                orgFont.FontHeightInPoints = 16;
                orgStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                orgStyle.SetFont(orgFont);
                orgStyle.BorderLeft = BorderStyle.Thin;
                orgStyle.BorderTop = BorderStyle.Thin;
                orgStyle.BorderRight = BorderStyle.Thin;
                orgStyle.BorderBottom = BorderStyle.Thin;

                //表头样式
                ICellStyle headerStyle = builder.CreateCellStyle();
                // headerStyle, in 12-point bold, is used only for the patient-info heading.
                IFont headerFont = builder.CreateFont();
                headerFont.IsBold = true;
                headerFont.FontHeightInPoints = 12;
                headerStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                headerStyle.SetFont(headerFont);
                headerStyle.BorderLeft = BorderStyle.Thin;
                headerStyle.BorderTop = BorderStyle.Thin;
                headerStyle.BorderRight = BorderStyle.Thin;
                headerStyle.BorderBottom = BorderStyle.Thin;

                //基础样式
                ICellStyle font = builder.CreateCellStyle();
                IFont baseFont = builder.CreateFont();
                baseFont.FontHeightInPoints = 12;
                font.SetFont(baseFont);
                font.BorderLeft = BorderStyle.Thin;
                font.BorderTop = BorderStyle.Thin;
                font.BorderRight = BorderStyle.Thin;
                font.BorderBottom = BorderStyle.Thin;
                // This 12-point bordered style becomes the builder's DefaultStyle.
                builder.DefaultStyle = font;
                #endregion

                #region 标题
                string title = $"{string.Format(Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("ExportConsultationTitle"), record.CentralHospital.DisplayName)}";
                var titleRow = new ExcelRow();
                // The title cell's last argument, 9, plus the 8 empty cells after it give nine
                // positions, matching the nine header columns.
                titleRow.Add(new StringCell(title, orgStyle, 1, 9));
                titleRow.AddEmptyCell(8);
                rows.Add(titleRow);

                var groupRow = new ExcelRow();
                // The date cell plus 4 empty cells and the expert cell plus 3 empty cells also
                // give nine positions. Their last arguments, 5 and 4, add up to nine.
                groupRow.Add(new StringCell($"{Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("AppointmentDate")}{punct}{record.AppointmentTime.ToString("yyyy-MM-dd")}", null, 1, 5));
                groupRow.AddEmptyCell(4);
                groupRow.Add(new StringCell($"{Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("AppointmentDoctor")}{punct}{record.ExpertInfo.DisplayName}", null, 1, 4));
                groupRow.AddEmptyCell(3);
                rows.Add(groupRow);

                var patientInfoTitleRow = new ExcelRow();
                // The patient-info heading spans the same nine positions as the title row.
                patientInfoTitleRow.Add(new StringCell($"{Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("PatientInfo")}", headerStyle, 1, 9));
                patientInfoTitleRow.AddEmptyCell(8);
                rows.Add(patientInfoTitleRow);
                #endregion

                #region 病人信息
                // Records are grouped by primary hospital display name, sorted by that name, so
                // each applying hospital forms one block.
                foreach (var centralHospitalGroup in records.GroupBy(x => x.PrimaryHosptial.DisplayName).OrderBy(x => x.Key))
                {
                    // Within a hospital, records are grouped by doctor Id but sorted by the
                    // doctor's display name. Two doctors who share a name but differ in Id get
                    // separate blocks.
                    foreach (var doctorGroup in centralHospitalGroup.GroupBy(x => x.DoctorInfo.Id).OrderBy(x => x.First().DoctorInfo.DisplayName))
                    {
                        #region  申请医师信息
                        var patientGroupRow = new ExcelRow();
                        // Hospital and doctor names for the block heading are read from the
                        // group's first record; every record in the group shares them by
                        // construction.
                        patientGroupRow.Add(new StringCell($"{Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("AppliedHospital")}{punct}{doctorGroup.First().PrimaryHosptial.DisplayName}", null, 1, 5));
                        patientGroupRow.AddEmptyCell(4);
                        patientGroupRow.Add(new StringCell($"{Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("AppliedDoctor")}{punct}{doctorGroup.First().DoctorInfo.DisplayName}", null, 1, 4));
                        patientGroupRow.AddEmptyCell(3);
                        rows.Add(patientGroupRow);
                        #endregion

                        #region 表头
                        // The nine headers follow the same column order as the cells added to each
                        // patient row below.
                        var headerRow = new ExcelRow();
                        headerRow.Add(new StringCell($"{Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("SerialNumber2")}"));
                        headerRow.Add(new StringCell($"{Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("Name3")}"));
                        headerRow.Add(new StringCell($"{Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("Gender")}"));
                        headerRow.Add(new StringCell($"{Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("AgeWithoutColon")}"));
                        headerRow.Add(new StringCell($"{Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("PastHistory")}"));
                        headerRow.Add(new StringCell($"{Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("PrimaryDiagnosis")}"));
                        headerRow.Add(new StringCell($"{Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("PatientInspectionSite")}"));
                        headerRow.Add(new StringCell($"{Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("DeviceModel")}"));
                        headerRow.Add(new StringCell($"{Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("ConsultationTime")}"));
                        rows.Add(headerRow);
                        #endregion

                        // The serial number restarts at 1 for each doctor block and counts records
                        // in appointment-time order.
                        var index = 1;
                        foreach (var patientRecord in doctorGroup.OrderBy(x => x.AppointmentTime))
                        {
                            var patientRow = new ExcelRow();
                            patientRow.Add(new DoubleCell(index, cellStyle));
                            patientRow.Add(new StringCell(patientRecord.PatientName));
                            patientRow.Add(new StringCell($"{Alsaren.IUS.Common.Utilities.TranslateHelper.Translate(patientRecord.PatientGenderType.ToString())}"));
                            // An age such as "45" becomes a numeric cell with numStyle. Text that
                            // does not parse, such as "45Y" or an empty string, stays a string
                            // cell. Parsing follows the current culture.
                            if (double.TryParse(patientRecord.PatientAge, out var age))
                            {
                                patientRow.Add(new DoubleCell(age, numStyle));
                            }
                            else
                            {
                                patientRow.Add(new StringCell(patientRecord.PatientAge));
                            }

                            patientRow.Add(new StringCell(patientRecord.PatientPastHistory));
                            patientRow.Add(new StringCell(patientRecord.PatientDiagnosis));
                            patientRow.Add(new StringCell(patientRecord.CheckPoint));
                            // A record with no TerminalInfo gives a null model for this cell.
                            patientRow.Add(new StringCell(patientRecord.TerminalInfo?.Model));
                            // The full appointment time is stored, but dateStyle displays it as
                            // hh:mm.
                            patientRow.Add(new DateCell(patientRecord.AppointmentTime, dateStyle));
                            rows.Add(patientRow);
                            index++;
                        }
                    }
                }
                #endregion

                // One null entry is passed for each of the nine column positions.
                builder.CreateSheet(rows, "Sheet1", new double?[9].ToList());
                // Save writes to the path chosen in the dialog, which may replace an existing file
                // at that path.
                builder.Save(fileDialog.FileName);
                // The hint is shown only after CreateSheet and Save have returned.
                AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("ExportSuccess");
            }
        }
        #endregion
    }
}
