/*
 * Backs the undo and undo-all buttons of carotid measurement. Undo removes the most recent feature
 * from ICarotidMeasureManager and UndoAll removes all of them. Every switch of the display mode to
 * ModifyMode also removes all features through the same handler. The display-mode subscription is
 * released in DoDispose.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using vCloud.Windows.Displayers.CarotidDisplayer.Manager;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels
{
    public class MeasureOperatorButtonViewModel : ViewModel
    {
        /// <summary>
        /// Performs the actual removal; this class keeps no list of features of its own.
        /// </summary>
        private readonly ICarotidMeasureManager _carotidMeasureManager;
        private readonly IMeasureImageManager _measureImageManager;

        #region 命令集
        public ButtonCommand ClearCommand { get; }

        public ButtonCommand ClearAllCommand { get; }

        #endregion

        public MeasureOperatorButtonViewModel()
        {
            _measureImageManager = AppManager.Instance.GetManager<IMeasureImageManager>();
            _measureImageManager.DisplayModeChanged += OnDisplayModeChanged;
            _carotidMeasureManager = AppManager.Instance.GetManager<ICarotidMeasureManager>();
            ClearCommand = new ButtonCommand(OnClear, "Undo");
            ClearAllCommand = new ButtonCommand(OnClearAll, "UndoAll"); 
        }

        private void OnDisplayModeChanged(object sender, DisplayModeArgs e)
        {
            // Only ModifyMode clears; entering any other mode leaves the features in place.
            if (e.DisplayMode == DisplayMode.ModifyMode)
            {
                OnClearAll(null);
            }
        }

        /// <summary>
        /// 清空本次测量
        /// </summary>
        private void OnClear(object parameter)
        {
            // Which feature counts as the last one is decided by the manager.
            _carotidMeasureManager.RemoveLastFeatureAction();
        }
        /// <summary>
        /// 清空所有的测量
        /// </summary>
        private void OnClearAll(object parameter)
        {
            _carotidMeasureManager.RemoveAllFeaturesAction();
        }

        protected override void DoDispose()
        {
            _measureImageManager.DisplayModeChanged -= OnDisplayModeChanged;
        }
    }
}
