/*
 * Client manager for carotid measurement images. It exposes the current measure bitmap, switches
 * display mode asynchronously, and raises events when the display or measure mode changes. Callers
 * register a function that asynchronously yields clip info as CefInputData.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Manager
{
    public interface IMeasureImageManager : IClientManager
    {
        event EventHandler<DisplayModeArgs> DisplayModeChanged;
        event EventHandler MeasureModeChanged;
        /// <summary>
        /// 当前显示的测量Bitmap
        /// </summary>
        Bitmap CurrentMeasureBitmap { get; }

        Task SwitchDisplayMode(DisplayMode mode);

        void RegistGetClipInfoDataFunc(Func<Task<CefInputData>> getClipInfoDataFunc);
        void EnterMeasureMode();
    }
}
