/*
 * Answers requests whose inputs and outputs are JSON strings, working on the clip slice images of
 * the loaded carotid model. A clip request asks SliceHelper to compute a slice image into the clip
 * folder. When any image parameter is off its standard, the adjust manager also writes an adjusted
 * copy into the temporary clip folder, and the reply names whichever folder holds the image to
 * use. Other methods return the model's AI points, forward the mesh active state as
 * MeasureStateChanged and delete clip images from both folders.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using vCloud.Windows.Displayers.CarotidDisplayer.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Manager
{
    public class JsBindObject
    {
        public event EventHandler<bool> MeasureStateChanged;
        private readonly ICarotidModelAdjustManager _adjustManager;
        private readonly IParse3DModelManager _parse3DModelManager;

        private readonly SliceHelper _sliceHelper;

        public JsBindObject()
        {
            _parse3DModelManager = AppManager.Instance.GetManager<IParse3DModelManager>();
            _adjustManager = AppManager.Instance.GetManager<ICarotidModelAdjustManager>();
            var parse3DModelManager = AppManager.Instance.GetManager<IParse3DModelManager>();
            // The slice helper is read once at construction, so this object keeps the one the
            // parse manager held at that time.
            _sliceHelper = parse3DModelManager.SliceHelper;
        }



        public string GetClipPlaneData(string json)
        {

            var input = JsonConvert.DeserializeObject<CefInputData>(json);
            var clipImageName = Path.Combine(CarotidConstant.ClipImgFolder, input.ClipImageName);
            // The folder check runs first and && short-circuits, so a name that resolves outside
            // the clip folder never reaches the slice calculation and gets the empty result.
            if (IsInFolder(CarotidConstant.ClipImgFolder, clipImageName) && _sliceHelper.Calculate3DSliceImage(input, clipImageName))
            {
                // The adjusted copy is written synchronously before the reply, so the temporary
                // folder already holds it when the caller reads the returned path.
                if (_adjustManager.ParameterWrapper.IsAnyValueNotStandard)
                {
                    _adjustManager.AdjustClipImage(clipImageName);
                    return JsonConvert.SerializeObject(
                    new ClipPlaneData(
                        _sliceHelper.GetModelSliceEndPoint3D(),
                        _sliceHelper.GetModelSliceEndPointPolar2D(),
                        CarotidConstant.TempClipImgFolder,
                        1000));
                }
                return JsonConvert.SerializeObject(
                    new ClipPlaneData(
                        _sliceHelper.GetModelSliceEndPoint3D(),
                        _sliceHelper.GetModelSliceEndPointPolar2D(),
                        CarotidConstant.ClipImgFolder,
                        1000));
            }
            //传了异常参数，返回空。
            return JsonConvert.SerializeObject(
                       new ClipPlaneData(
                           null,
                           null,
                           string.Empty,
                           0));

        }

        //获取斑块坐标
        public string GetVesselClipPlanePoints()
        {
            // When points are present the result carries them with 1000; when they are absent it
            // carries null with 0.
            if (_parse3DModelManager.SurfaceFile.AiPoints != null)
            {
                return JsonConvert.SerializeObject(
                    new ClipPlanePoints(
                        _parse3DModelManager.SurfaceFile.AiPoints,
                        1000
                        ));
            }
            return JsonConvert.SerializeObject(
                new ClipPlanePoints(
                    null,
                    0
                ));
        }

        public void AIClipStateCallBack(bool success)
        {
        }

        public void MeshActiveStatusChanged(bool e)
        {
            MeasureStateChanged?.Invoke(this, e);
        }

        public void DeleteClipImageData(string clipImageName)
        {
            var srcClipImagePath = Path.Combine(CarotidConstant.ClipImgFolder, clipImageName);
            var tempClipImagePath = Path.Combine(CarotidConstant.TempClipImgFolder, clipImageName);
            // Both names must resolve inside their folders or nothing is deleted; for example
            // "../x.jpg" resolves outside and the method returns at once.
            if (!IsInFolder(CarotidConstant.ClipImgFolder, srcClipImagePath) ||
                !IsInFolder(CarotidConstant.TempClipImgFolder, tempClipImagePath))
            {
                return;
            }
            if (File.Exists(srcClipImagePath))
            {
                File.Delete(srcClipImagePath);
            }
            if (File.Exists(tempClipImagePath))
            {
                File.Delete(tempClipImagePath);
            }
        }

        private static bool IsInFolder(string folder, string path)
        {
            // The base is made absolute with exactly one trailing separator, so "clip" does not
            // match "clip2/f.jpg"; an empty folder means the current directory, and the prefix
            // test ignores case.
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                               .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                           + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Deletes the files directly inside both clip folders but keeps the folders themselves and
        /// any subfolders.
        /// </summary>
        public void DeleteAllClipImageData()
        {
            if (Directory.Exists(CarotidConstant.ClipImgFolder))
            {
                var clipFolder = new DirectoryInfo(CarotidConstant.ClipImgFolder);
                foreach (var file in clipFolder.GetFiles())
                {
                    File.Delete(file.FullName);
                }
            }
            if (Directory.Exists(CarotidConstant.TempClipImgFolder))
            {
                var clipFolder = new DirectoryInfo(CarotidConstant.TempClipImgFolder);
                foreach (var file in clipFolder.GetFiles())
                {
                    File.Delete(file.FullName);
                }
            }
        }
    }
}
