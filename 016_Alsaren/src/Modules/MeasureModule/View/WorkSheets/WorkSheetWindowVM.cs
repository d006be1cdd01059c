/*
 * Drives the modal worksheet window: it lists the non-empty scan nodes of the running exam, shows
 * the selected one in the worksheet, and offers edit, print and IMT trend commands. Activation
 * loads the current exam, and deactivation leaves edit mode and clears the exam. Selection changes
 * feed the worksheet through OnSelectedScanInfoChanged, which a ProcessingBreaker suppresses while
 * UpdateExam rebuilds the lists. Printing takes a snapshot of the worksheet and sends it to the
 * printer chosen in a PrinterSelectorViewModel stored under the worksheet printer key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media.Imaging;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.Dicom.Print;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.PrintModule;
using Alsaren.Modules.SystemSettingModule.ViewModels.Print;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Services.MessageService;
using Alsaren.Services.SystemServices;
using Alsaren.Modules.SystemSettingModule;

namespace Alsaren.Modules.MeasureModule.View.WorkSheets
{
    public class WorkSheetWindowVM : ModalUiViewModel
    {
        private readonly ObservableCollection<ScanNodeInfoVM> _scanNodes;
        private ScanNodeInfoVM _selectedScanNode;
        /// <summary>
        /// Paused during exam reloads, so selection changes made there do not rebuild the
        /// worksheet.
        /// </summary>
        private readonly ProcessingBreaker _scanChangeBreaker;
        private readonly PrinterSelectorViewModel _printerSelector;
        private const string WorkSheetPrinterKeyName = "WorksheetPrinter";
        private ExamInfo _currentExam;
        /// <summary>
        /// Starts true, so editing stays hidden until an open exam is loaded.
        /// </summary>
        private bool _isExamClosed = true;

        public ToggleCommand EditCommand { get; private set; }

        public WorkSheetViewModel WorkSheet { get; private set; }

        public ReadOnlyObservableCollection<ScanNodeInfoVM> ScanNodes { get; private set; }

        public PrinterInfoViewModel PrinterInfo
        {
            get { return _printerSelector.PrinterInfo; }
        }

        public ButtonCommand ConfigDetailCommand
        {
            get { return _printerSelector.ConfigDetailCommand; }
        }

        public ScanNodeInfoVM SelectedScanNode
        {
            get { return _selectedScanNode; }
            set
            {
                // Only nodes in the list, or null, are accepted; any other value is ignored.
                if (_selectedScanNode != value &&
                    (_scanNodes.Contains(value) || value == null))
                {
                    _selectedScanNode = value;
                    OnSelectedScanInfoChanged();
                }

                // Commands and the bound property are refreshed even when the value was rejected,
                // so bindings re-read the selection that was kept.
                EditCommand.RaiseCanExecuteChanged();
                PrintCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => SelectedScanNode);
            }
        }

        public ButtonCommand PrintCommand { get; private set; }

        public ButtonCommand EnterIMTTrendCommand { get; private set; }

        public WorkSheetWindowVM()
        {
            // The breaker is built around the worksheet refresh, which checks the breaker's Paused
            // flag.
            _scanChangeBreaker = new ProcessingBreaker(OnSelectedScanInfoChanged);
            _scanNodes = new ObservableCollection<ScanNodeInfoVM>();
            // The view gets a read-only wrapper; only this class changes the list.
            ScanNodes = _scanNodes.AsReadOnly();

            Cancel.Description = "Exit";

            EditCommand = new ToggleCommand("Edit", OnEditCommandExecuted, OnEditCommandCanExecuted, "Edit")
                              {Icon = IconEnum.Edit};

            WorkSheet = new WorkSheetViewModel();
            PrintCommand = new ButtonCommand("Print", OnPrintCommandExecuted, OnPrintCommandCanExecuted, "Print")
                               {Icon = IconEnum.Print};

            EnterIMTTrendCommand = new ButtonCommand("EnterIMTTrendCommand", OnEnterOBGraph, null, "IMT")
                 {
                     Icon = IconEnum.Target
                 };

            // The IMT trend button shows only when the product option reads 1; a missing entry
            // defaults to 0 and hides it.
            EnterIMTTrendCommand.IsVisible = ResourceManager.GetValue<int>("Product-OptionalFeatures", "IMT Trend Analysis", 0) == 1;

            _printerSelector = new PrinterSelectorViewModel(WorkSheetPrinterKeyName, false);
            _printerSelector.PrinterSelectionChanged += PrinterSelectorOnPrinterSelectionChanged;
        }

        private bool OnEditCommandCanExecuted(object arg)
        {
            // The can-execute check also sets visibility: edit needs a selected node with a scan
            // node and an open exam.
            EditCommand.IsVisible = SelectedScanNode != null && SelectedScanNode.ScanNode != null && !_isExamClosed;

            // If edit becomes hidden while it is still on, it is switched off here, which also
            // invalidates the exam's worksheet XML.
            if (!EditCommand.IsVisible &&
                EditCommand.IsChecked)
            {
                OnEditCommandExecuted(null);
            }
            return EditCommand.IsVisible;
        }

        private void OnEnterOBGraph(object args)
        {
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            var window = uiService.CreateWindow("ImtTrendWindow", null);
            uiService.ShowUi(window);
        }

        private void PrinterSelectorOnPrinterSelectionChanged(object sender, EventArgs eventArgs)
        {
            // A new printer changes the info and the detail command, and may change whether
            // printing is allowed.
            RaisePropertyChanged(() => PrinterInfo);
            RaisePropertyChanged(() => ConfigDetailCommand);

            PrintCommand.RaiseCanExecuteChanged();
        }

        private void OnEditCommandExecuted(object obj)
        {
            EditCommand.IsChecked = !EditCommand.IsChecked;
            WorkSheet.IsEditing = EditCommand.IsChecked;

            // Leaving edit mode marks the exam's worksheet XML as out of date.
            if (!WorkSheet.IsEditing && _currentExam != null)
            {
                _currentExam.InvalidateWorksheetXml();
            }
        }

        private bool OnPrintCommandCanExecuted(object arg)
        {
            // The placeholder name NotSelected, in any letter case, means no printer is chosen.
            if (string.Equals(_printerSelector.PrintConfiguration.PrinterName, "NotSelected", StringComparison.InvariantCultureIgnoreCase))
                return false;

            return ((SelectedScanNode != null && SelectedScanNode.ScanNode != null));
        }

        private void OnPrintCommandExecuted(object obj)
        {
            using (new AuditTrial("Print work sheet action is triggerd"))
            {
                using (new AuditTrial("Print work sheet action is triggerd, PrinterName is {0}", _printerSelector.PrintConfiguration.PrinterName))
                {
                    var messageService = ServiceManager.Instance.GetService<IMessageBoxService>();
                    // Print runs as a modal action of the message box service.
                    messageService.DoModalAction(Print);
                }
            }
        }

        private void Print()
        {
            try
            {
                var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
                if (clipboardService != null)
                {
                    // A snapshot of the worksheet is taken and turned into a bitmap for printing.
                    BitmapSource image = clipboardService.TakeSnapShot(SnapshotType.WorkSheet, false, true).GetBitmap();
                    IPrintService service = ServiceManager.Instance.GetService<IPrintService>();

                    if (image != null && service != null)
                    {
                        PrintConfiguration configuration;

                        // Looks up the provider named in the saved configuration; an unknown name
                        // yields null and falls to the else branch.
                        var provider = service.PrinterProviders.FirstOrDefault(x => x.ProviderName == _printerSelector.PrintConfiguration.ProviderName);
                        if (provider is DicomPrinterProvider)
                        {
                            // For a DICOM provider, the printer's default configuration is the
                            // base, and the selected name, provider, page size and orientation are
                            // copied onto it.
                            configuration = provider.GetDefaultConfiguration(_printerSelector.PrintConfiguration.PrinterName);
                            configuration.PrinterName = _printerSelector.PrintConfiguration.PrinterName;
                            configuration.ProviderName = _printerSelector.PrintConfiguration.ProviderName;
                            configuration.PageSize = _printerSelector.PrintConfiguration.PageSize;
                            configuration.Orientation = _printerSelector.PrintConfiguration.Orientation;
                        }
                        else
                        {
                            configuration = _printerSelector.PrintConfiguration;
                        }

                        if (configuration != null)
                        {
                            // Every worksheet print is one image per page, with no background and
                            // one copy.
                            configuration.Format = PrintFormat.Images1X1;
                            configuration.IsDrawBackground = false;
                            configuration.NumberOfCopies = 1;

                            _printerSelector.Print(image, configuration);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown to the modal action.
                Logger.WriteLineError("Exception when worksheet,detail {0}", ex);
            }
        }

#pragma warning disable 628
        public override void OnActive()
        {
            base.OnActive();
            WorkSheet.IsActive = true;
            // Loads whatever exam is running; a null exam leaves both lists empty.
            var exam = ServiceManager.Instance.GetService<IRunningExam>().CurrentExam;

            // show worksheet with current exam after active
            UpdateExam(exam);

            // The Print button shows only when the ShowWorkSheetOnMainWindow setting exists as a
            // BoolParameter set to true.
            var parameter =
                ServiceManager.Instance.GetService<ISystemSettingManager>().Parameters.TryGetItem("ShowWorkSheetOnMainWindow") as BoolParameter;
            if (parameter != null && parameter.Value)
            {
                PrintCommand.IsVisible = true;
            }
            else
            {
                PrintCommand.IsVisible = false;
            }
        }
#pragma warning restore 628

        private void UpdateExam(ExamInfo currentExam)
        {
            _currentExam = currentExam;

            string currentScanNodeId = string.Empty;


            // Treated as closed until an exam says otherwise, so a null exam disables editing.
            _isExamClosed = true;
            // Collection notifications are held and the selection refresh is paused while both
            // lists are rebuilt.
            using (WorkSheet.ScanNodes.LockOnCollectionChanged())
            using (_scanChangeBreaker.PauseProcessing())
            {
                WorkSheet.ScanNodes.Clear();
                WorkSheet.OBInfoVM.UpdateExamInfo(currentExam);

                _scanNodes.Clear();

                if (currentExam != null)
                {
                    _isExamClosed = currentExam.IsClosed;

                    foreach (var node in currentExam.ScanNodes)
                    {
                        var measureScan = node as ScanNode;
                        // Only ScanNode instances that are not empty are listed.
                        if (measureScan != null && measureScan.IsEmpty == false)
                        {
                            _scanNodes.Add(new ScanNodeInfoVM(measureScan));
                        }
                    }

                    if (_scanNodes.Count > 0)
                    {
                        // The current scan node id is looked up only when there is a node to
                        // select.
                        currentScanNodeId = ScanNodeContext.GetCurrentScanNodeId(currentExam);
                    }
                }

                // Prefers the node whose name matches the current scan node id, otherwise the last
                // node; with no nodes the selection becomes null.
                SelectedScanNode = _scanNodes.FirstOrDefault(x => x.Name == currentScanNodeId) ??
                                   _scanNodes.LastOrDefault();
            }
        }

        public override void OnDeActive()
        {
            base.OnDeActive();
            // Edit mode is left while _currentExam is still set, so its worksheet XML is
            // invalidated before the exam is cleared.
            if (WorkSheet.IsEditing)
            {
                OnEditCommandExecuted(null);
            }

            UpdateExam(null);

            WorkSheet.IsActive = false;
		}

        private void OnSelectedScanInfoChanged()
        {
            // Skipped while UpdateExam holds the breaker paused.
            if (_scanChangeBreaker.Paused)
                return;

            ScanNode currentNode = null;
            if (SelectedScanNode != null)
            {
                currentNode = SelectedScanNode.ScanNode;
            }

            // With no node, the worksheet is simply emptied.
            if (currentNode == null)
            {
                WorkSheet.ScanNodes.Clear();
            }
            else
            {
                // The clear and the add run under the notification lock, so the worksheet ends up
                // holding only the selected node.
                using (WorkSheet.ScanNodes.LockOnCollectionChanged())
                {
                    WorkSheet.ScanNodes.Clear();
                    WorkSheet.ScanNodes.Add(currentNode);
                }
            }
            // update worksheet should disable edit mode.
            if (WorkSheet.IsEditing &&
                EditCommand.IsVisible)
            {
                // EditCommand runs OnEditCommandExecuted, so the exam's worksheet XML is
                // invalidated as well.
                EditCommand.Execute(null);
            }
        }
    }
}
