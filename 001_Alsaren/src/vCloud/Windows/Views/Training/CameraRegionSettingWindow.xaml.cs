/*
 * Modal window for camera region settings. It hands false and the caller's owner window to
 * ModalWindow, loads its XAML, then registers Header as the sole caption element.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// 摄相头区域－设置窗口
    /// </summary>
    public partial class CameraRegionSettingWindow : ModalWindow
    {
        #region Constructor
 
        /// <summary>
        /// 摄相头区域－设置窗口－初始化
        /// </summary>
        public CameraRegionSettingWindow(Window owner) : base(false, owner)
        {
            this.InitializeComponent();
            this.CaptionElements = new[] {this.Header};

        }
        #endregion
    }
}
