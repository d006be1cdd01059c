/*
 * Turns downloaded carotid 3D files for the selected exam into loaded state and reports progress
 * through OnCarotid3DParseStateChanged. It subscribes to the carotid manager. A change of selected
 * exam clears the current SurfaceFile and reports Normal. A download event for the current exam is
 * routed by its type to a failure report, ParseSurface or ParseMdl. ParseSurface has to run before
 * ParseMdl, because the model is built in SliceHelper from the width, height, depth and physical
 * depth of the loaded SurfaceFile; GetSurfaceBitmap then serves either a measurement image from
 * SliceHelper or the surface's default bitmap.
 */
using System;
using System.Drawing;
using System.IO;
using Emgu.CV;
using Alsaren.IUS.Common.Client;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.DownloadArgs;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Common.Vid2.Visuals;
using vCloud.Windows.Displayers.CarotidDisplayer.Utilities;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Manager
{
    public class Parse3DModelManager : ClientManager, IParse3DModelManager
    {
        #region Private Fileds
        private readonly ICarotidManager _carotidManager;
        private SurfaceFile _surfaceFile;
        #endregion

        #region Propertys

        public SurfaceFile SurfaceFile
        {
            get => _surfaceFile;
            private set
            {
                // Replacing the surface disposes the previous one and its DefaultBitmap.
                // Reassigning the same instance is skipped so the live object is not disposed, and
                // setting null disposes and clears it.
                if (value != _surfaceFile)
                {
                    _surfaceFile?.Dispose();

                    _surfaceFile = value;
                }
            }
        }

        public SliceHelper SliceHelper { get; }
        #endregion

        #region Events
        public event EventHandler<Carotid3DParseArgs> OnCarotid3DParseStateChanged;

        public event EventHandler On3DModelDataRelease;
        #endregion

        public Parse3DModelManager()
        {
            SliceHelper = new SliceHelper();

            // Subscriptions are made only when a carotid manager is available, so without one no
            // download or selection event reaches this manager.
            _carotidManager = AppManager.Instance.GetManager<ICarotidManager>();

            if (_carotidManager != null)
            {
                _carotidManager.SelectedExamDataChanged += OnSelectedExamDataChanged;

                _carotidManager.Carotid3DFileDownloaded += OnCarotid3DFileDownloaded;
            }

            // SurfaceFile writes decoded textures into WebTextureFolder, so the folder has to
            // exist before any surface is parsed.
            if (!Directory.Exists(CarotidConstant.WebTextureFolder))
            {
                Directory.CreateDirectory(CarotidConstant.WebTextureFolder);
            }

            if (!Directory.Exists(CarotidConstant.ClipImgFolder))
            {
                Directory.CreateDirectory(CarotidConstant.ClipImgFolder);
            }
        }

        public Bitmap GetSurfaceBitmap(CefInputData data)
        {
            try
            {
                // Measurement input with more than two points is answered by SliceHelper whether
                // or not a surface is loaded. The && keeps PointsList from being read when data is
                // null.
                if (data != null && data.PointsList.Count > 2)
                {
                    return SliceHelper.Get2DMeasureImage(data);
                }

                if (SurfaceFile == null)
                {
                    return null;
                }

                if (data == null)
                {
                    // The returned bitmap belongs to SurfaceFile and is disposed when the surface
                    // is replaced or cleared, so callers should not keep or dispose it.
                    return SurfaceFile.DefaultBitmap;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Get Surface Bitmap failed {e}");
            }

            return null;
        }

        public void Release3DModelData()
        {
            // Listeners are told only after SliceHelper.Release has run, so handlers of
            // On3DModelDataRelease see the helper already released.
            SliceHelper.Release();

            On3DModelDataRelease?.Invoke(this, EventArgs.Empty);
        }

        private void OnCarotid3DFileDownloaded(object sender, ICarotid3DDownloadArgs e)
        {
            // Downloads for an exam that is no longer selected are ignored, which stops a late
            // file from replacing the data of the current exam.
            if (e.ExamDataId != _carotidManager.CurrentSelectedExamDataId)
            {
                return;
            }

            if (e is Download3DFailedArgs)
            {
                Carotid3DParseStateChanged(Carotid3DParseState.ParseFailed, "DownLoad3DModelFailed");

                return;
            }

            if (e is SurfaceDownloadArgs surfaceArgs)
            {
                Logger.WriteLineInfo("Parse surface file " + surfaceArgs.ExamDataId);

                ParseSurface(surfaceArgs);

                return;
            }

            if (e is MdlDownloadArgs mdlArgs)
            {
                Logger.WriteLineInfo("Parse mdl file " + mdlArgs.ExamDataId);

                ParseMdl(mdlArgs);
            }
        }

        private void OnSelectedExamDataChanged(object sender, EventArgs e)
        {
            // Clearing through the property disposes the old surface. A later mdl download then
            // finds no SurfaceFile, and ParseMdl does nothing.
            SurfaceFile = null;

            Carotid3DParseStateChanged(Carotid3DParseState.Normal, string.Empty);
        }

        public void ParseSurface(SurfaceDownloadArgs surfaceArgs)
        {
            // The state starts as failed and is raised to success only at the end of the try, so
            // any exception leaves ParseFailed for the report in finally.
            var parseState = Carotid3DParseState.ParseFailed;

            try
            {
                // If the constructor throws, the assignment never happens and the previous
                // SurfaceFile stays loaded.
                SurfaceFile = new SurfaceFile(surfaceArgs.FilePath);

                var measureManager = AppManager.Instance.GetManager<ICarotidMeasureManager>();

                // Measurement scale is pushed to the measure manager before the exam check, so it
                // is updated even when success is not reported.
                measureManager.Unit = SurfaceFile.PhysicalUnit;

                measureManager.PhysicalLegth = SurfaceFile.PhysicalDepth;

                measureManager.MeterPerPixel = SurfaceFile.MeterPerPixel;

                if (surfaceArgs.ExamDataId == _carotidManager.CurrentSelectedExamDataId)
                {
                    // Success needs all three dimensions positive. For example, a file whose depth
                    // reads 0 is reported as ParseFailed even though it loaded without error.
                    if (SurfaceFile.Depth > 0 && SurfaceFile.Height > 0 && SurfaceFile.Width > 0)
                    {
                        parseState = Carotid3DParseState.ParseSurfaceSuccess;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Parse surface failed {e}");
            }
            finally
            {
                // This runs whether loading succeeded or threw, and the message is passed with
                // every state, including success.
                Carotid3DParseStateChanged(parseState, "Parse3DModelFailed");
            }
        }

        private void ParseMdl(MdlDownloadArgs mdlArgs)
        {
            try
            {
                // Without a loaded surface the model has no dimensions to use, so the call returns
                // without raising any state event.
                if (SurfaceFile != null)
                {
                    var examInfo = _carotidManager.CurrentExamData.CarotidInfo;

                    var result = SliceHelper.SetModelSource(mdlArgs.FilePath, SurfaceFile.Width, SurfaceFile.Height,
                        SurfaceFile.Depth, SurfaceFile.PhysicalDepth, examInfo.CarotidScanDirection, examInfo.CarotidScanType);
                    
                    // The model is built even for a stale exam, but its result is reported only
                    // while that exam is still selected.
                    if (mdlArgs.ExamDataId == _carotidManager.CurrentSelectedExamDataId)
                    {
                        if (result)
                        {
                            Carotid3DParseStateChanged(Carotid3DParseState.Parse3DModelSuccess, "Parse3DModelFailed");
                        }
                        else
                        {
                            Carotid3DParseStateChanged(Carotid3DParseState.ParseFailed, "Parse3DModelFailed");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are reported as failed without the selected-exam check used above.
                Carotid3DParseStateChanged(Carotid3DParseState.ParseFailed, "Parse3DModelFailed");

                Logger.WriteLineError($"Parse mdl file {e}");
            }
        }

        private void Carotid3DParseStateChanged(Carotid3DParseState state, string message)
        {
            var args = new Carotid3DParseArgs(state, message);

            // Handlers run synchronously on the thread that raised the download or selection
            // event.
            OnCarotid3DParseStateChanged?.Invoke(this, args);
        }

        protected override void OnDisposeManagedResource()
        {
            // Unsubscribing stops the carotid manager from calling into a disposed manager and
            // from keeping it referenced through its event lists.
            _carotidManager.SelectedExamDataChanged -= OnSelectedExamDataChanged;
            _carotidManager.Carotid3DFileDownloaded -= OnCarotid3DFileDownloaded;
        }
    }
}
