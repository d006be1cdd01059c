/*
 * Local image tab. It starts from the report's ImageType.Local images and appends each newly added
 * local exam image that is neither a worksheet image nor an OB graph image. New images are added
 * unselected and named by their Id.
 */
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section
{
    /// <summary>
    /// LocalImges tab item
    /// </summary>
    public class LocalImageTabItemViewModel : AbstractExamImagesViewModel
    {
        #region Public Constructors

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="reportData"></param>
        public LocalImageTabItemViewModel(ReportData reportData)
            : base("LoadingLocalImages", reportData, ImageType.Local)
        {
            Description = "LocalImages";
        }

        #endregion Public Constructors

        protected override void LocalImageArrived(LocalExamImage localExamImage)
        {
            // Worksheet and OB graph images are skipped here; the OB graph tab accepts
            // ObGraphImage instances instead.
            if (localExamImage is WorkSheetImage || localExamImage is ObGraphImage)
            {
                return;
            }
            ExamImageViewModel examImageVm = new ExamImageViewModel
            {
                Name = localExamImage.Id,
                ImageBytes = localExamImage.ImageBytes,
                IsSelected = false
            };
            // Adds to the observable collection on the main dispatcher. Invoke blocks the raising
            // thread until the add has run.
            _platformManager.MainDispatcher.Invoke(() =>
            {
                Images.Add(examImageVm);
            });
        }
    }
}
