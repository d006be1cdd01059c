/*
 * Tracks the cross guider position for display. While IsActive is true, the view model listens to
 * the measure manager's current cross guider item and copies each reported carotid point into
 * MouseLocation, raising property change notifications for binding.
 */
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes
{
    public class CrossGuiderShapeViewModel : ViewModel
    {
        

        #region 数据/字段
        private Point _mouseLocation;
        private bool _isActive;
        private readonly ICarotidMeasureManager _measureManager;
        #endregion

        #region 初始化
        public CrossGuiderShapeViewModel()
        {
            _measureManager = AppManager.Instance.GetManager<ICarotidMeasureManager>();
        }
        #endregion

        #region 公共方法/属性

        /// <summary>
        /// The handler is attached or detached only when the value actually changes, so it is never
        /// attached twice. It is attached to whichever item CurrentCrossGuiderItem returns at that
        /// moment.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                if(_isActive!=value)
                {
                    _isActive = value;
                    if (_isActive)
                    {
                        _measureManager.CurrentCrossGuiderItem.MeasureCarotidPointChanged += OnMeasureCarotidPointChanged;
                    }
                    else
                    {
                        _measureManager.CurrentCrossGuiderItem.MeasureCarotidPointChanged -= OnMeasureCarotidPointChanged;
                    }
                    OnPropertyChanged(nameof(IsActive));
                }
            }
        }
        public Point MouseLocation
        {
            get => _mouseLocation;
            set
            {
                // Skipping an equal point avoids a redundant change notification when the same
                // position is reported again.
                if(_mouseLocation!=value)
                {
                    _mouseLocation = value;
                    OnPropertyChanged(nameof(MouseLocation));
                }
            }
        }
        #endregion

        #region 受保护的方法
        private void OnMeasureCarotidPointChanged(object sender, MeasureCarotidPoint e)
        {
            MouseLocation = new Point(e.X,e.Y);
        }

        #endregion

        #region 私有方法
        #endregion

    }
}
