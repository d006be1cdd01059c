/*
 * Exam-viewing view model that starts with a null-host ArchivePanelViewModel and fills its clip
 * image list from the scan infos of a sample exam numbered 00001.
 */
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ArchiveModule.View.ViewExames;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Presentation.Shell.ArchiveModule.DesignTimer
{
    public class DesignViewExamWindowViewModel : ViewExamWindowViewModel
    {
        public DesignViewExamWindowViewModel()
            : base(new ArchivePanelViewModel(null))
        {
            var examInfo = new ExamInfo(new PatientInfo(System.Guid.NewGuid()), null) {ExamId = "00001"};
            var viewModeImages = new ViewModeImage(examInfo.GetClipImage());
            var viewModeImages2 = new ViewModeImage(examInfo.GetClipImage());
            ClipImages.SetSource(examInfo.ScanInfos);
        }

        /// <summary>
        /// Left empty, so the view-only command does nothing in this subclass.
        /// </summary>
        protected override void OnViewOnlyExecuted(object args)
        {
        }
    }
}
