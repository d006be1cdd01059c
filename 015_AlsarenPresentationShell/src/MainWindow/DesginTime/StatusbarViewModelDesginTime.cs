/*
 * Design-time status bar view model that sets the clock text, operator name and every connection
 * and busy flag to fixed values, so the XAML designer shows a fully populated bar with image
 * review playback off.
 */
using System;
using Alsaren.Modules.StatusInfoModule.View.ViewModels;
using System.Globalization;
using Alsaren.Presentation.ViewModels;

namespace Alsaren.Presentation.Shell.MainWindow.DesginTime
{
    /// <summary>
    /// MainWindow.xaml 模拟数据类
    /// </summary>
    public class StatusbarViewModelDesginTime : StatusbarViewModel
    {
        public StatusbarViewModelDesginTime()
        {
            //当前日期小时
            this._currentDate = DateTime.UtcNow.ToLocalTime()
                .ToString("MM-dd-yyyy HH:mm", CultureInfo.CreateSpecificCulture("zh-CN"));
            OperatorName = "Demo.Operator";
            IsUsbConnected = true;
            IsUsbBusy = true;
            IsServerBusy = true;
            IsServerConnected = true;
            IsNetworkConnected = true;
        }

        /// <summary>
        /// 是否播放图像回顾。默认不播放
        /// </summary>
        protected override bool IsCilpImagePlaying
        {
            get
            {
                return false;
            }
        }
    }
}
