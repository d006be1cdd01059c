/*
 * OB graph tab. It starts from the report's ImageType.Ob images and appends only those newly added
 * local images that are ObGraphImage. New images are added unselected and named by their Id.
 */
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section
{
    /// <summary>
    /// OBGraph tab item
    /// </summary>
    public class OBGraphTabItemViewModel : AbstractExamImagesViewModel
    {
        #region Public Constructors

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="reportData"></param>
        public OBGraphTabItemViewModel(ReportData reportData)
            : base("LoadingOBGraph", reportData, ImageType.Ob)
        {
            Description = "OBGraph";
        }

        #endregion Public Constructors

        protected override void LocalImageArrived(LocalExamImage localExamImage)
        {
            // Any other local image is ignored, which is the mirror of the local image tab's
            // filter.
            if (localExamImage is ObGraphImage)
            {
                ExamImageViewModel examImageVm = new ExamImageViewModel
                {
                    Name = localExamImage.Id,
                    ImageBytes = localExamImage.ImageBytes,
                    IsSelected = false
                };
                // Adds to the observable collection on the main dispatcher. Invoke waits until the
                // add completes.
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    Images.Add(examImageVm);
                });
            }
        }
    }
}
