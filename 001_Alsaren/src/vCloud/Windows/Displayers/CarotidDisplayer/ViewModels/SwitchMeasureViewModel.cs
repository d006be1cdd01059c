/*
 * Toggles the carotid view between ModifyMode and MeasureMode and pushes each new mode to
 * IMeasureImageManager.SwitchDisplayMode. It starts in ModifyMode, and each IsActive change flips
 * the mode. A MeasureModeChanged notice flips the mode only from ModifyMode to MeasureMode, and a
 * change of selected exam forces ModifyMode again. Description shows "SwithToModify" in ModifyMode
 * and "SwithTo3D" in MeasureMode.
 */
using System;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using vCloud.Windows.Displayers.CarotidDisplayer.Manager;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels
{
    public class SwitchMeasureViewModel : ActivableViewModel, IDisposable
    {
        private readonly ICarotidManager _carotidManager;
        private readonly IMeasureImageManager _measureImageManager;
        
        #region 操作字段
        private const string SwithToModify = "SwithToModify";
        private const string SwithTo3D = "SwithTo3D";
        #region 标识状态字段
        /// <summary>
        /// 是否显示Cube 文件
        /// </summary>
        private bool _is3DHost;
        /// <summary>
        /// 当前模式状态
        /// </summary>
        private DisplayMode _mode;
        #endregion

        #endregion
        public SwitchMeasureViewModel()
        {
            _measureImageManager = AppManager.Instance.GetManager<IMeasureImageManager>();
            _measureImageManager.MeasureModeChanged += OnMeasureModeChanged;
            Description = SwithToModify;
            // This is only the local starting state; the manager is not told about it until the
            // first switch or exam change.
            _mode = DisplayMode.ModifyMode;
            _carotidManager = AppManager.Instance.GetManager<ICarotidManager>();
            _carotidManager.SelectedExamDataChanged += OnSelectedExamDataChanged;
        }

        private void OnSelectedExamDataChanged(object sender, EventArgs e)
        {
            Description = SwithToModify;
            _mode = DisplayMode.ModifyMode;
            _measureImageManager.SwitchDisplayMode(_mode);
        }


        /// <summary>
        /// Flips on every IsActive change, so activating and deactivating each count as one switch.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            SwitchMode();
        }

        /// <summary>
        /// 模式改变时修订菜单描述
        /// </summary>
        private void OnMeasureModeChanged(object sender, EventArgs e)
        {
            // Already in measure mode, so there is nothing to do; a repeated notice cannot flip
            // back to ModifyMode.
            if (_mode == DisplayMode.MeasureMode)
            {
                return;
            }
            SwitchMode();
        }

        /// <summary>
        /// Example: from ModifyMode, one call gives MeasureMode with Description "SwithTo3D", and
        /// the next call returns to ModifyMode with "SwithToModify".
        /// </summary>
        private void SwitchMode()
        {
            //默认切换为测量模式
            _mode = _mode == DisplayMode.ModifyMode ? DisplayMode.MeasureMode : DisplayMode.ModifyMode;
            Description = _mode == DisplayMode.ModifyMode ? SwithToModify : SwithTo3D;
            _measureImageManager.SwitchDisplayMode(_mode);
        }

        /// <summary>
        /// Releases both subscriptions taken in the constructor.
        /// </summary>
        public void Dispose()
        {
            _carotidManager.SelectedExamDataChanged -= OnSelectedExamDataChanged;
            _measureImageManager.MeasureModeChanged -= OnMeasureModeChanged;
        }
    }
}
