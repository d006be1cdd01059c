/*
 * Wraps an exam's scan list in an ObservableViewModelCollection that maps each scan to itself. A
 * null exam gets an empty read-only source, so Scans is set in every case.
 */
using System.Collections.ObjectModel;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    public class ExamWithScanList
    {
        public ObservableViewModelCollection<ScanInfo, ScanInfo> Scans { get; private set; }

        public ExamWithScanList(ExamInfo exam)
        {
            ReadOnlyObservableCollection<ScanInfo> scans;
            if (exam != null)
            {
                scans = exam.ScanInfos;
            }
            else
            {
                scans = new ObservableCollection<ScanInfo>().AsReadOnly();
            }
            Scans = new ObservableViewModelCollection<ScanInfo, ScanInfo>(scans, x => x);
        }
    }
}
