/*
 * Modal window for background image settings. Unlike the parameterless dialogs, it passes false
 * and a caller-supplied owner to ModalWindow, and after loading the XAML it makes Header its
 * caption element.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// 背景图片设置窗口
    /// </summary>
    public partial class BackgroundImageSettingWindow : ModalWindow
    {
        #region Constructor

        /// <summary>
        /// 背景图片设置窗口-初始化
        /// </summary>
        public BackgroundImageSettingWindow(Window owner)
            : base(false, owner)
        {
            this.InitializeComponent();
            this.CaptionElements = new[] {this.Header};
        }

        #endregion
    }
}
