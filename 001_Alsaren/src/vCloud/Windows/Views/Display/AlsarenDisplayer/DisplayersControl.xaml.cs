/*
 * Turns hit testing on the image controls on or off whenever the selected exam record changes.
 * Input is blocked when the record's data source text is "local" or "forward", compared
 * case-insensitively. The update is marshalled through the platform manager's main dispatcher, so
 * the UI element is changed on that dispatcher's thread.
 */
using System;
using System.Windows;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer
{
    public partial class DisplayersControl
    {
        public DisplayersControl()
        {
            InitializeComponent();
            
            AppManager.Instance.GetManager<IExamRecordManager>().SelectedExamRecordChanged += OnSelectedExamRecordChanged;
        }

        private void OnSelectedExamRecordChanged(object sender, EventArgs e)
        {
            var PlatformManager = AppManager.Instance.GetManager<Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.IPlatformManager>();
            var ExamRecordManager = AppManager.Instance.GetManager<Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.IExamRecordManager>();
            // With no selected record the null-conditional chain yields null, which differs from
            // both strings, so hit testing stays on. A source whose text is "Forward" lowercases
            // to "forward" and turns it off.
            bool canShowMeasure = ExamRecordManager?.SelectedExamRecord?.ExamDatasource.ToString()?.ToLower() != "local" &&
                ExamRecordManager?.SelectedExamRecord?.ExamDatasource.ToString()?.ToLower() != "forward";

            // Invoke runs the assignment synchronously on the main dispatcher before the handler
            // returns.
            PlatformManager.MainDispatcher.Invoke(() =>
            {
                ImageControls.IsHitTestVisible = canShowMeasure;
            });
        }
        
    }
}
