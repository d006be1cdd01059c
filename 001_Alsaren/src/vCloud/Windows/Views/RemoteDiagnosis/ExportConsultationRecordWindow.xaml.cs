/*
 * Exports a chosen set of consultation records. A folder dialog and a free-space check choose the
 * target, and the view model's ExportRequest event then hands the records to OnExport, which
 * writes an Excel summary sheet. When OnlyExcel is false, OnExport next calls
 * ExportConsultationAsync, which copies each record's images, videos and report PDFs into a
 * timestamped cache folder. ExportZipFile then zips that folder into the target and deletes it.
 * Records whose media are not all stored locally yet wait in IncompleteDownloadConsultationRecords
 * until the view model raises DownFinished. The IsExporting flag, cleared by EndExport or by
 * closing the window, stops the copy loop and removes the cache folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
// using vCloud.Video.Management.Utilities; // no version declares this namespace; ExcelBuilder is in vCloud.Windows.Utilities
using vCloud.Windows.Utilities;
using vCloud.Windows.Helpers;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels;
using Alsaren.vCloud.Protocol.Messages.Client.RemoteDiagnosis;
// using Alsaren.vCloud.Report.PdfSharp; // no version declares this namespace; nothing of it is used
using Alsaren.vCloud.Upgrade;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
	public partial class ExportConsultationRecordWindow : ModalWindow
	{
		/// <summary>
		/// Taken from DataContext in ModalWindow_DataContextChanged and null until an
		/// ExportConsultationRecordViewModel is assigned; every handler here dereferences it.
		/// </summary>
		private ExportConsultationRecordViewModel viewModel;

		private readonly ILocalDataManager _localDataManager;

		private readonly IPlatformManager _platformManager;

		private readonly IRemoteDiagnosisManager _remoteDiagnosisManager;

		private readonly IUIManager _uIManager;

		/// <summary>
		/// Per-export working folder under the account folder, set in OnExport and shared by the
		/// copy loop, the zip step and the cleanup that runs on error or stop.
		/// </summary>
		private string ExportCachePath;

		/// <summary>
		/// Records skipped because their stored images or videos did not yet match their tokens. It
		/// is cleared at the start of each pass, so the retry pass is given a copy; clearing the
		/// field then does not empty the list being iterated.
		/// </summary>
		private List<ConsultationRecord> IncompleteDownloadConsultationRecords = new List<ConsultationRecord>();

		/// <summary>
		/// Managers are fetched from AppManager once here and reused by every handler.
		/// </summary>
		public ExportConsultationRecordWindow() : base(true, null)
		{
			InitializeComponent();
			_localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
			_remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
			_platformManager = AppManager.Instance.GetManager<IPlatformManager>();
			_uIManager = AppManager.Instance.GetManager<IUIManager>();
		}

		private void OnExport(object sender, List<ConsultationRecord> records)
		{
			// Setting IsExporting before any work lets the copy loop notice a later EndExport or
			// window close.
			viewModel.IsExporting = true;
			Logger.WriteLineInfo($"ExportConsultationRecordWindow OnEndExport  IsExporting = true");
			ConsultationRecord expertInfo = records.First();
			// The cache folder name ends in a second-resolution timestamp, so each export normally
			// gets a fresh folder.
			ExportCachePath = Path.Combine(_platformManager.AccountIdFolder, "ConsultationRecords", TranslateHelper.Translate("AppointmentConsultationRecord") + DateTime.Now.ToString("yyyyMMddHHmmss"));
			if (!Directory.Exists(this.ExportCachePath))
			{
				Directory.CreateDirectory(this.ExportCachePath);
			}

			ExcelBuilder excelBuilder = new ExcelBuilder();
			List<IExcelRow> excelRows = new List<IExcelRow>();

			bool isCh = TranslateHelper.CurrentLanguage == "Chinese";

			//创建单元格样式
			var cellStyle = excelBuilder.CreateCellStyle();
			cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
			cellStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
			cellStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
			cellStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
			cellStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
			//日期单元格样式
			var dateCellStyle = excelBuilder.CreateCellStyle();
			// Only this style carries a date format, and only the appointment time column uses it.
			dateCellStyle.DataFormat = excelBuilder.CreateDataFormat().GetFormat("yyyy-MM-dd hh:mm");
			dateCellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
			dateCellStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
			dateCellStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
			dateCellStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
			dateCellStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
			//数值样式
			var doubleCellStyle = excelBuilder.CreateCellStyle();
			doubleCellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
			doubleCellStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
			doubleCellStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
			doubleCellStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
			doubleCellStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
			//标题样式
			var titleStyle = excelBuilder.CreateCellStyle();
			var titleFont = excelBuilder.CreateFont();
			titleFont.IsBold = true;
			titleFont.FontHeightInPoints = 12;
			titleStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
			titleStyle.SetFont(titleFont);
			titleStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
			titleStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
			titleStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
			titleStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
			//表格样式
			var defaultCellStyle = excelBuilder.CreateCellStyle();
			var defaultcellFont = excelBuilder.CreateFont();
			defaultcellFont.FontHeightInPoints = 12;
			defaultCellStyle.SetFont(defaultcellFont);
			defaultCellStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
			defaultCellStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
			defaultCellStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
			defaultCellStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
			// This style is applied as the builder's DefaultStyle rather than to any one cell
			// created here.
			excelBuilder.DefaultStyle = defaultCellStyle;

			// A title row sits above the ten-column header row.
			IExcelRow titleExcelRow = new ExcelRow();
			titleExcelRow.Add(new StringCell(TranslateHelper.Translate("PatientInfo"), titleStyle, 1, 10));
			titleExcelRow.AddEmptyCell(7);
			excelRows.Add(titleExcelRow);
			IExcelRow excelHeader = new ExcelRow();
			excelHeader.Add(new StringCell(TranslateHelper.Translate("SerialNumber2"), cellStyle));
			excelHeader.Add(new StringCell(TranslateHelper.Translate("Name3"), cellStyle));
			excelHeader.Add(new StringCell(TranslateHelper.Translate("Gender"), cellStyle));
			excelHeader.Add(new StringCell(TranslateHelper.Translate("AgeWithoutColon"), cellStyle));
			excelHeader.Add(new StringCell(TranslateHelper.Translate("AppliedHospital"), cellStyle));
			excelHeader.Add(new StringCell(TranslateHelper.Translate("AppointmentHospital"), cellStyle));
			excelHeader.Add(new StringCell(TranslateHelper.Translate("ConsultationTime"), cellStyle));
			excelHeader.Add(new StringCell(TranslateHelper.Translate("State"), cellStyle));
			excelHeader.Add(new StringCell(TranslateHelper.Translate("AppointmentDoctor"), cellStyle));
			excelHeader.Add(new StringCell(TranslateHelper.Translate("PatientInspectionSite"), cellStyle));
			excelRows.Add(excelHeader);
			// Serial number counter that starts at 1 and grows by one per record, so three records
			// are numbered 1, 2 and 3.
			double num = 1;
			foreach (ConsultationRecord consultationRecord in records)
			{
				IExcelRow excelRow = new ExcelRow();
				excelRow.Add(new DoubleCell(num, cellStyle));
				excelRow.Add(new StringCell(consultationRecord.PatientName, cellStyle));
				excelRow.Add(new StringCell(TranslateHelper.Translate(consultationRecord.PatientGenderType.ToString()), cellStyle));
				// Ages that parse as numbers become numeric cells, so "45" becomes 45. Text such
				// as "3 months" is kept as a string cell.
				if (double.TryParse(consultationRecord.PatientAge, out double age))
				{
					excelRow.Add(new DoubleCell(age, doubleCellStyle));
				}
				else
				{
					excelRow.Add(new StringCell(consultationRecord.PatientAge, cellStyle));
				}
				excelRow.Add(new StringCell(consultationRecord.PrimaryHosptial.OrganizationName, cellStyle));
				excelRow.Add(new StringCell(consultationRecord.CentralHospital.OrganizationName, cellStyle));
				excelRow.Add(new DateCell(consultationRecord.AppointmentTime, dateCellStyle));
				// The state name goes through GetStateDescription, and its result is then passed
				// to Translate.
				excelRow.Add(new StringCell(TranslateHelper.Translate(GetStateDescription(consultationRecord.State.ToString())), cellStyle));
				excelRow.Add(new StringCell(consultationRecord.ExpertInfo.Name, cellStyle));
				excelRow.Add(new StringCell(consultationRecord.CheckPoint, cellStyle));
				excelRows.Add(excelRow);
				num += 1;
			}
			// The sheet takes the translated record title as its name; the last argument is a list
			// of ten null entries, one per header column.
			excelBuilder.CreateSheet(excelRows, TranslateHelper.Translate("AppointmentConsultationRecord"), new double?[10].ToList());
			string text = TranslateHelper.Translate("AppointmentConsultationRecordForm") + DateTime.Now.ToString("yyyyMMddHHmmssff");
			// With OnlyExcel the workbook goes straight to the chosen folder; otherwise it goes
			// into the cache folder so that it ends up inside the zip.
			excelBuilder.Save(Path.Combine(viewModel.OnlyExcel ? _remoteDiagnosisManager.ExportFilePath : ExportCachePath, text + ".xls"));
			var iUIManager = AppManager.Instance.GetManager<IUIManager>();
			// Excel-only exports finish here on the main dispatcher. Full exports close the window
			// later, from ExportZipFile or from the error path.
			if (!viewModel.OnlyExcel)
			{
				ExportConsultationAsync(ExportCachePath, _remoteDiagnosisManager.ExportFilePath, records);
			}
			else
			{
				_platformManager.MainDispatcher.Invoke(() =>
				{
					viewModel.IsBusy = false;
					viewModel.ExportZipEnd(true);
					Logger.WriteLineInfo($"ExportConsultationRecordWindow Export zip  End");
					Close();
				});
			}
		}

		/// <summary>
		/// Maps a state name to display text. Five exact names get their own translation keys, and
		/// qualified and unqualified match in any letter case and share one key. Any other name is
		/// used as its own key.
		/// </summary>
		private string GetStateDescription(string state)
		{
			if (state == "Handled")
			{
				return TranslateHelper.Translate("Handled");
			}
			else if (state == "Started")
			{
				return TranslateHelper.Translate("Consultationing");
			}
			else if (state == "ReportUploading")
			{
				return TranslateHelper.Translate("ConsultationReportUploading");
			}
			else if (state == "ReportUploadFailed")
			{
				return TranslateHelper.Translate("ConsultationReportUploadFailed");
			}
			else if (state == "Withdrawn")
			{
				return TranslateHelper.Translate("Withdrawned");
			}
			else if (state.ToLower() == "qualified" || state.ToLower() == "unqualified")
			{
				return TranslateHelper.Translate("ReportQualifiedAlready");
			}
			else
			{
				return TranslateHelper.Translate(state);
			}
		}

		/// <summary>
		/// Copies the files of each record that has report PDFs into exportPath, as organisation
		/// folder, then patient folder, with Images and Videos subfolders next to the PDFs. Records
		/// without report PDFs appear in the sheet but get no folder. isDownFinished is true only
		/// on the retry pass, which zips even if records were deferred again. The loop runs on the
		/// calling thread.
		/// </summary>
		public void ExportConsultationAsync(string exportPath, string selectedPath, List<ConsultationRecord> records, bool isDownFinished = false)
		{
			try
			{
				// An empty list returns without zipping or closing the window.
				if (records.Count <= 0)
				{
					Logger.WriteLineInfo($"ExportConsultationRecordWindow ExportConsultationAsync non-existent down fail record");
					return;
				}
				// The deferred list is rebuilt from scratch on every pass.
				IncompleteDownloadConsultationRecords.Clear();
				foreach (ConsultationRecord consultationRecord in records)
				{
					// IsExporting is cleared by OnEndExport or OnClosing. The whole cache folder,
					// Excel sheet included, is then deleted and nothing is zipped.
					if (!viewModel.IsExporting)
					{
						Directory.Delete(ExportCachePath, true);
						IncompleteDownloadConsultationRecords.Clear();
						Logger.WriteLineInfo($"ExportConsultationRecordWindow ExportConsultationAsync cacel eport");
						return;
					}
					// These are characters not allowed in Windows file names; Regex.Escape lets
					// them sit inside the character class built below.
					string regexSearch = "\\/:*\"?<>|";
					if (consultationRecord.ReportPreviewPdfs != null && consultationRecord.ReportPreviewPdfs.Count > 0)
					{
						List<ConsultationRecordImage> consultationImages = this._remoteDiagnosisManager.GetSpecifiedImageFile(consultationRecord.Id);
						List<ConsultationRecordVideo> consultationVideos = this._remoteDiagnosisManager.GetSpecifiedVideoFile(consultationRecord.Id);
						// Image tokens are de-duplicated by grouping, so the tokens a, a, b and an
						// empty one count as 2 expected images.
						List<IGrouping<string, string>> consultationRecordImageTakens = (from f in consultationRecord.ImageTokens
																						 where !string.IsNullOrEmpty(f)
																						 select f into x
																						 group x by x).ToList();
						List<VideoTokenInfo> consultationRecordVideoTakens = (from f in consultationRecord.VideoTokens
																			  where !string.IsNullOrEmpty(f.VideoToken)
																			  select f).ToList();
						// A count mismatch means the local download is incomplete, so the record
						// is deferred. Once IsDownFinished is set, such a record is exported with
						// whatever files exist.
						if (consultationImages.Count != consultationRecordImageTakens.Count || consultationVideos.Count != consultationRecordVideoTakens.Count)
						{
							if (!viewModel.IsDownFinished)
							{
								Logger.WriteLineInfo($"ExportConsultationRecordWindow ExportConsultationAsync Export File DownLoad hang in the air  " +
									$"consultationRecord Name:{consultationRecord.PatientName}," +
									$"consultationImages.Count:{consultationImages.Count}," +
									$"consultationRecordImageTakens.Count:{consultationRecordImageTakens.Count}," +
									$"consultationVideos.Count:{consultationVideos.Count}," +
									$"consultationRecordVideoTakens.Count:{consultationRecordVideoTakens.Count}");
								IncompleteDownloadConsultationRecords.Add(consultationRecord);
								continue;
							}
						}

						var orgName = consultationRecord.PrimaryHosptial.OrganizationName;
						// Illegal characters are dropped from the organisation name, so A/B
						// Hospital becomes AB Hospital.
						string replaceOrgName = Regex.Replace(orgName, "[" + Regex.Escape(regexSearch) + "]", "");
						string ExportOrgNamePath = Path.Combine(exportPath, replaceOrgName);
						if (!Directory.Exists(ExportOrgNamePath))
						{
							Directory.CreateDirectory(ExportOrgNamePath);
						}
						// In patient names the same characters become underscores instead, so
						// Li:Wei becomes Li_Wei.
						string name = Regex.Replace(consultationRecord.PatientName, "[" + Regex.Escape(regexSearch) + "]", "_");
						string text = Path.Combine(ExportOrgNamePath, name);
						if (!System.IO.Directory.Exists(text))
						{
							Directory.CreateDirectory(text);
						}
						else
						{
							// A second record with the same patient name under the same
							// organisation gets its record Id appended, so its files do not merge
							// into the first record's folder.
							text = Path.Combine(ExportOrgNamePath, name + "_" + consultationRecord.Id);
							if (!Directory.Exists(text))
							{
								Directory.CreateDirectory(text);
							}
						}
						if (consultationImages.Count > 0)
						{
							Logger.WriteLineInfo($"ExportConsultationRecordWindow ExportConsultationAsync Export image start");
							string imageFold = Path.Combine(text, "Images");
							if (!Directory.Exists(imageFold))
							{
								Directory.CreateDirectory(imageFold);
							}
							foreach (ConsultationRecordImage consultationImage in consultationImages)
							{
								string imagepath = Path.Combine(imageFold, consultationImage.Id + ".jpg");
								try
								{
									Logger.WriteLineInfo($"ExportConsultationRecordWindow ExportConsultationAsync Export image consultationImage.Id:{consultationImage.Id}");
									// The stored bytes are decoded and re-encoded as JPEG. If that
									// throws, the catch copies the cached JPEG from the account's
									// ConsultationRecords/<record Id>/Images folder when it
									// exists; otherwise that image is left out.
									MemoryStream memoryStream = new MemoryStream(consultationImage.ImageBytes);
									System.Drawing.Image.FromStream(memoryStream).Save(imagepath, ImageFormat.Jpeg);
								}
								catch (Exception e)
								{
									Logger.WriteLineInfo($"ExportConsultationRecordWindow ExportConsultationAsync Export image consultationImage.Id:{consultationImage.Id},error:{e}");
									string targetPath = Path.Combine(Path.Combine(_platformManager.AccountIdFolder, "ConsultationRecords", consultationRecord.Id, "Images"), consultationImage.Id + ".jpg");
									if (File.Exists(targetPath))
									{
										File.Copy(targetPath, imagepath, true);
									}
								}
							}
						}
						if (consultationVideos.Count > 0)
						{
							Logger.WriteLineInfo($"ExportConsultationRecordWindow ExportConsultationAsync Export video start");
							// One helper instance serves every video of the record, each written
							// into the Videos folder.
							VideoExportHelper videoExportHelper = new VideoExportHelper();
							string videoFold = Path.Combine(text, "Videos");
							if (!Directory.Exists(videoFold))
							{
								Directory.CreateDirectory(videoFold);
							}
							foreach (ConsultationRecordVideo consultationVideo in consultationVideos)
							{
								Logger.WriteLineInfo($"ExportConsultationRecordWindow ExportConsultationAsync Export video consultationVideo.Id:{consultationVideo.Id}");
								videoExportHelper.ExportVideoAsync(videoFold, consultationVideo);
							}
						}
						if (consultationRecord.ReportPreviewPdfs != null && consultationRecord.ReportPreviewPdfs.Count > 0)
						{
							Logger.WriteLineInfo($"ExportConsultationRecordWindow ExportConsultationAsync Export Report start");
							foreach (ReportPreviewPdfMessage reportPreviewPdf in consultationRecord.ReportPreviewPdfs)
							{
								Logger.WriteLineInfo($"ExportConsultationRecordWindow ExportConsultationAsync Export Report reportPreviewPdf:{reportPreviewPdf.ReportPreviewPdf}");
								// Each PDF is named after the patient plus the report's local
								// update time, so reports of one record get distinct names when
								// their times differ by at least a second.
								this.viewModel.DownLoadReportPdf(text, reportPreviewPdf.ReportPreviewPdf, name + "_" + reportPreviewPdf.UpdateTime.ToLocalTime().ToString("yyyyMMddHHmmss"));
							}
						}
					}
				}
				// Zipping happens when nothing was deferred, or on the retry pass no matter what
				// was deferred again.
				if (IncompleteDownloadConsultationRecords.Count <= 0 || isDownFinished)
				{
					Logger.WriteLineInfo($"ExportConsultationRecordWindow ExportConsultationAsync Export zip");
					ExportZipFile();
					return;
				}
				else
				{
					Logger.WriteLineInfo($"ExportConsultationRecordWindow ExportConsultationAsync There are not exported consultationRecord");
					// This task retries only if DownFinished has already fired by the time it
					// runs. If not, OnDownFinished runs the retry when the event arrives.
					Task.Run(() =>
					{
						if (viewModel.IsDownFinished && IncompleteDownloadConsultationRecords.Count > 0)
						{
							ExportConsultationAsync(ExportCachePath, _remoteDiagnosisManager.ExportFilePath, IncompleteDownloadConsultationRecords.ToList(), true);
						}
					});
				}
				return;
			}
			catch (Exception e)
			{
				// Any exception ends the whole export: the deferred list and the cache folder are
				// discarded, and the window closes with ExportZipEnd(false).
				Logger.WriteLineInfo($"ExportConsultationRecordWindow ExportConsultationAsync error:{e}");
				IncompleteDownloadConsultationRecords.Clear();
				// A cleanup failure is only logged, so the window still closes.
				try
				{
					if (Directory.Exists(this.ExportCachePath))
					{
						Directory.Delete(this.ExportCachePath, true);
					}
				}
				catch (Exception ex)
				{
					Logger.WriteLineInfo($"ExportConsultationRecordWindow ExportConsultationAsync delete cache error:{ex}");
				}
				// UI state and Close go through the main dispatcher because this method can run on
				// a worker thread through Task.Run.
				_platformManager.MainDispatcher.Invoke(() =>
				{
					viewModel.IsBusy = false;
					viewModel.ExportZipEnd(false);
					Logger.WriteLineInfo($"ExportConsultationRecordWindow Export failed");
					Close();
				});
			}
		}

		/// <summary>
		/// Zips the whole cache folder into a timestamped .zip in the chosen folder and deletes the
		/// cache, then reports success and closes on the main dispatcher. It is called inside
		/// ExportConsultationAsync's try, so an exception here ends up reported as a failed export.
		/// </summary>
		private void ExportZipFile()
		{
			string savePathAndName = Path.Combine(_remoteDiagnosisManager.ExportFilePath, TranslateHelper.Translate("AppointmentConsultationRecord") + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip");
			ZipHelper.Zips(this.ExportCachePath, savePathAndName);
			Directory.Delete(this.ExportCachePath, true);
			IncompleteDownloadConsultationRecords.Clear();
			_platformManager.MainDispatcher.Invoke(() =>
			{
				viewModel.ExportZipEnd(true);
				viewModel.IsBusy = false;
				Logger.WriteLineInfo($"ExportConsultationRecordWindow Export zip  End");
				Close();
			});

		}

		/// <summary>
		/// Subscribes to the view model's three events when a matching DataContext is assigned; any
		/// other DataContext leaves viewModel unchanged.
		/// </summary>
		private void ModalWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (this.DataContext is ExportConsultationRecordViewModel)
			{
				viewModel = this.DataContext as ExportConsultationRecordViewModel;
				viewModel.ExportRequest += OnExport;
				viewModel.DownFinished += OnDownFinished;
				viewModel.EndExport += OnEndExport;
			}
		}

		/// <summary>
		/// Only clears IsExporting; the copy loop checks it before each record and stops there.
		/// </summary>
		private void OnEndExport(object sender, bool e)
		{
			viewModel.IsExporting = false;
			Logger.WriteLineInfo($"ExportConsultationRecordWindow OnEndExport  IsExporting = false");
		}

		/// <summary>
		/// Runs on every close, including those after a finished or failed export. Clearing
		/// IsExporting stops a running copy loop, and detaching the handlers keeps the view model
		/// from calling into this window.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			viewModel.IsExporting = false;
			Logger.WriteLineInfo($"ExportConsultationRecordWindow OnClosing  IsExporting = false");
			viewModel.OnClose();
			viewModel.ExportZipEnd(false);
			viewModel.ExportRequest -= OnExport;
			viewModel.DownFinished -= OnDownFinished;
			viewModel.EndExport -= OnEndExport;
			base.OnClosing(e);
		}

		/// <summary>
		/// Sets IsDownFinished and, if records were deferred, runs the retry pass with
		/// isDownFinished true on a copy of the list.
		/// </summary>
		private void OnDownFinished(object sender, EventArgs e)
		{
			viewModel.IsDownFinished = true;
			Logger.WriteLineInfo($"ExportConsultationRecordWindow OnDownFinished end");
			if (IncompleteDownloadConsultationRecords.Count > 0)
			{
				Logger.WriteLineInfo($"ExportConsultationRecordWindow OnDownFinished There are not exported consultationRecord");
				ExportConsultationAsync(ExportCachePath, _remoteDiagnosisManager.ExportFilePath, IncompleteDownloadConsultationRecords.ToList(), true);
			}
		}

		private void ConfirmExport_Click(object sender, RoutedEventArgs e)
		{
			string path = SelectFilePath();
			// An empty path means the dialog was cancelled, and nothing happens.
			if (path != string.Empty)
			{
				bool isEnable = CheckHardDisk(path);
				if (!isEnable)
				{
					_platformManager.MainDispatcher.Invoke(() =>
					{
						_uIManager.ShowMessageBox("Prompt", "InsufficientHardDiskSpace");
					});
					return;
				}
				// The chosen folder is stored only after the space check passes, and the view
				// model is then asked to run ExportExcel.
				_remoteDiagnosisManager.ExportFilePath = path;
				viewModel.ExportExcel();

			}
		}
		/// <summary>
		/// Returns true only when the drive named by the path's first character has at least one
		/// whole GiB free. For example, D:\Exports checks D:\, and 0.9 GiB free truncates to 0 and
		/// fails. If no drive matches, the result is false.
		/// </summary>
		public bool CheckHardDisk(string selectPath)
		{
			string pathRoot = selectPath.Substring(0, 1) + ":" + "\\";
			long totalSize = 0;
			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				if (drive.Name == pathRoot)
				{
					totalSize = (long)(drive.TotalFreeSpace / (1024 * 1024 * 1024));
				}
			}
			if (totalSize >= 1)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Opens a WinForms folder dialog starting at the last export folder, and returns the
		/// chosen folder or an empty string on cancel.
		/// </summary>
		private string SelectFilePath()
		{
			System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			if (!string.IsNullOrEmpty(_remoteDiagnosisManager.ExportFilePath))
			{
				folderBrowserDialog.SelectedPath = _remoteDiagnosisManager.ExportFilePath;
			}
			if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				return folderBrowserDialog.SelectedPath;
			}
			return string.Empty;
		}

		private void CancelExport_Click(object sender, RoutedEventArgs e)
		{
			// Closing runs OnClosing, which also stops any export in progress.
			this.Close();
		}
	}
}
