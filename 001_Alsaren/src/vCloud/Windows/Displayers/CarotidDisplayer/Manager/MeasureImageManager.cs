/*
 * Tracks display mode switches and holds the bitmap used for measuring. A caller registers an
 * async function that supplies clip information. SwitchDisplayMode awaits that function only when
 * entering Measure mode; it then fetches the matching surface bitmap and decides whether the clip
 * matches the model's AI points. In every mode it finishes by raising DisplayModeChanged.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Manager
{
    class MeasureImageManager : ClientManager, IMeasureImageManager
    {
        private Func<Task<CefInputData>> _getClipInfoDataFunc;

        public event EventHandler MeasureModeChanged;

        public Bitmap CurrentMeasureBitmap { get; private set; }

        public event EventHandler<DisplayModeArgs> DisplayModeChanged;

        public async Task SwitchDisplayMode(DisplayMode displayMode)
        {
            var parse3DModelManager = AppManager.Instance.GetManager<IParse3DModelManager>();
            var isAiClip = false;
            if (displayMode == DisplayMode.Measure && _getClipInfoDataFunc != null)
            {
                var clipInfoData = await _getClipInfoDataFunc();
                // Without clip data or AI points the clip counts as not AI, and the bitmap is
                // still requested even when clipInfoData is null.
                if (clipInfoData != null && parse3DModelManager.SurfaceFile.AiPoints != null)
                {
                    isAiClip = IsAiPoints(parse3DModelManager.SurfaceFile.AiPoints, clipInfoData);
                }
                CurrentMeasureBitmap = parse3DModelManager.GetSurfaceBitmap(clipInfoData);
            }
            
            DisplayModeChanged?.Invoke(this, new DisplayModeArgs(displayMode, isAiClip));
        }

        public void RegistGetClipInfoDataFunc(Func<Task<CefInputData>> getClipInfoDataFunc)
        {
            _getClipInfoDataFunc = getClipInfoDataFunc;
        }

        public void EnterMeasureMode()
        {
            MeasureModeChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool IsAiPoints(Vector3D[] aiPoints, CefInputData inputData)
        {
            // True only when every AI point is found in the clip's point list; an empty AI point
            // array gives true.
            foreach (var point in aiPoints)
            {
                if (!inputData.PointsList.Contains(point))
                {
                    return false;
                }
            }
            return true;
        }

        protected override void OnDisposeManagedResource()
        {
            // Disposes only the bitmap currently held.
            CurrentMeasureBitmap?.Dispose();
        }
    }
}
