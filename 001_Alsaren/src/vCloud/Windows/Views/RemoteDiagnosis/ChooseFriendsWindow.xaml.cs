/*
 * Backs a modal window with an observable list of AppointmentExamRecodViewModel items built from
 * consultation records. A private ConsultationRecordsChanged event is wired in the constructor to
 * a handler that applies added and removed records to ExamRecords. Every change to ExamRecords is
 * marshalled through the platform manager's MainDispatcher. Added items are placed in an order
 * decided by ConsultationRecordCompare. The window also scrolls its ScrollViewer from mouse-wheel
 * input and picks its width from the main window's width.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    /// <summary>
    /// ChooseFriendsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChooseFriendsWindow : ModalWindow
    {
        private readonly IPlatformManager _platformManager;
        private readonly ConsultationRecordCompare _consultationRecordCompare;
        private readonly IRemoteDiagnosisManager _remoteDiagnosisManager;
        /// <summary>
        /// Items stay ordered by the consultation-record comparer, because additions are inserted
        /// in place rather than re-sorted.
        /// </summary>
        public ObservableCollection<AppointmentExamRecodViewModel> ExamRecords { get; set; }
        private event EventHandler<CollectionChangedArgs<ConsultationRecord>> ConsultationRecordsChanged;
        private LocalChatTable localChatTable = new LocalChatTable();
        public ChooseFriendsWindow() : base(true)
        {
            InitializeComponent();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _consultationRecordCompare = new ConsultationRecordCompare();
            ExamRecords = new ObservableCollection<AppointmentExamRecodViewModel>();
            ConsultationRecordsChanged += OnConsultationRecordsChanged;
        }

        /// <summary>
        /// Subtracts the wheel delta from the current offset, so a wheel-up delta of 120 scrolls
        /// the content up by 120 units.
        /// </summary>
        private void OnListBoxPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var e2 = e.Delta;
            var vertical = ScrollViewer.VerticalOffset;
            ScrollViewer.ScrollToVerticalOffset(vertical - e2);
        }

        private void ContactsView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Application.Current.MainWindow != null)
            {
                // Uses a width of 300 when the main window is narrower than 1500 and 450
                // otherwise.
                Width = MainWindow.Instance.ActualWidth < 1500 ? 300 : 450;
            }
        }

        private void OnConsultationRecordsChanged(object sender, CollectionChangedArgs<ConsultationRecord> e)
        {
            if (e.RemovedItems?.Count() > 0)
            {
                // Removed records are matched by Id. Each match is disposed before it is taken out
                // of the list, and records that are not present are skipped.
                foreach (var item in e.RemovedItems)
                {
                    var existItem = ExamRecords.FirstOrDefault(c => c.ConsultationRecord.Id == item.Id);
                    if (existItem != null)
                    {
                       existItem.Dispose();
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            ExamRecords.Remove(existItem);
                        });
                    }
                }
            }
            if (e.AddedItems?.Count() > 0)
            {
                foreach (var item in e.AddedItems)
                {
                    // Takes a fresh snapshot for each added record, so records added earlier in
                    // the same batch count when placing later ones.
                    var temporaryExRecords = ExamRecords.ToList();
                    var newExamRecord = new AppointmentExamRecodViewModel(item);
                    // Only a Compare result of exactly -1 counts. Example: with A, B, C listed, if
                    // Compare(B, new) is the first -1, the new item is inserted at index 1. If no
                    // item matches, the new item is appended.
                    var temporaryExRecord = temporaryExRecords.FirstOrDefault(i =>_consultationRecordCompare.Compare(i.ConsultationRecord, newExamRecord.ConsultationRecord) == -1);
                    if (temporaryExRecord == null)
                    {
                        _platformManager.MainDispatcher.Invoke(() => { ExamRecords.Add(newExamRecord); });
                    }
                    else
                    {
                        // The index is taken before the dispatcher call and then used inside it.
                        var index = ExamRecords.IndexOf(temporaryExRecord);
                        _platformManager.MainDispatcher.Invoke(() => { ExamRecords.Insert(index, newExamRecord); });
                    }
                }
            }
        }
    }
}
