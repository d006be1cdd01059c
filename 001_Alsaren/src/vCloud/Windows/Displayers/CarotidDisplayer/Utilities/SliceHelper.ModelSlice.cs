/*
 * Loads a stack of grayscale image planes from a model file into memory and keeps the state needed
 * to cut planar slices through that volume. SetModelSource must succeed first: it allocates one
 * byte plane per depth index, fills the planes through ParseMdl and FillImageArray, sizes the
 * slice buffers and sets _isSourceBeSet, which CheckBeforeGetModelSlice requires. GetModelSlice
 * then runs a fixed pipeline: validate the input points, pick a usable triple, classify the slice,
 * intersect the plane with the model box, build the 3D-to-2D transformation, size the slice panel
 * and fill the slice pixels. Fields written by one step, such as _endPointList3D and
 * _planeBasic3DPoints, are read by later steps, so their order matters.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using Size = System.Drawing.Size;
using vCloud.Windows.Displayers.CarotidDisplayer.MathTools;
using Emgu.CV;
using Emgu.CV.CvEnum;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities
{
    public partial class SliceHelper
    {
         #region 主方法1主要类

        /// <summary>
        /// Voxel counts along X, Y and Z plus the size of one Z plane; replaced by each
        /// SetModelSource call that gets past the depth check, and used for bounds by all
        /// extraction code.
        /// </summary>
        ModelSize _modelSize;
        // 模型平面边界判断
        ModelEdgeChecker _modelEdgeChecker;

        // 模型数据
        byte[][] _modelData;

        // 一般Slice数据
        ModelSlice _generalModelSlice;

        // 测量使用的Slice数据
        ModelMeasureSlice _modelMeasureSlice;

        // 保存图像用的Slice数据
        ModelSlice _resizedModelSlice;

        // 模型数据是否已设置
        bool _isSourceBeSet;

        //输入点附近的点数据
        One3DPlaneThreeBasicPoints _inputThreeBasic3DPoints;

        //存放模型与输入3D平面相交的点
        List<Vector3D> _endPointList3D;
        //存放模型与输入3D平面相交点 在旋转2D平面的对应点
        List<Vector2I> _endPointList2I;
        //存放模型与输入3D平面相交点 在旋转2D平面的对应点，用极坐标画出
        readonly List<Vector2> _endPointList2DPolar;

        //从3D图到2D图的坐标转换矩阵
        CoordinateTransformation3D _coordinateTransformation3D;

        //保存图片 的最大宽度和高度
        int _sliceWidth2N;
        /// <summary>
        /// With _sliceWidth2N, written in SaveImage before ChangeToPolarCoordinates divides both by
        /// the downscale ratios, so the polar list only matches the most recent save.
        /// </summary>
        int _sliceHeight2N;

        // 数据的最大长度
        int _sliceMaxLength;

        // 扫描深度
        float _scanDepth;

        // 扫描方向
        CarotidScanDirection _scanDirection;

        // 扫描类型
        CarotidScanType _scanType;

        // 基础点
        One2DPlaneThreeBasic3DPoints _planeBasic3DPoints;

        // 基础点
        One2DPlaneThreeBasic2DPoints _planeBasic2DPoints;

        /// <summary>
        /// Shared by the Parallel.For loops that fill slice rows; each iteration writes its own row
        /// range of the slice buffer, so rows can run concurrently.
        /// </summary>
        readonly ParallelOptions _parallelOption = new ParallelOptions { MaxDegreeOfParallelism = 2 * Environment.ProcessorCount }; //_core为实际的CPU核心数,允许的最大并行核心数为CPU核心的二倍

        #endregion
        /// <summary>
        /// The slice buffers start without pixel storage until SetModelSource allocates it.
        /// _endPointList2DPolar is created once here and, being readonly, is later cleared and
        /// refilled, so a list obtained from GetModelSliceEndPointPolar2D tracks later saves.
        /// </summary>
        public SliceHelper()
        {
            _generalModelSlice = new ModelSlice();
            _resizedModelSlice = new ModelSlice();
            _inputThreeBasic3DPoints = new One3DPlaneThreeBasicPoints();
            _endPointList3D = new List<Vector3D>();
            _endPointList2I = new List<Vector2I>();
            _endPointList2DPolar = new List<Vector2>();
        }

        #region 入口方法1.1

        /// <summary>
        /// 得到模型数据, 并初始化切割器
        /// </summary>
        /// <param name="mdlFilePath"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="depth"></param>
        /// <param name="scanDepth"></param>
        /// <param name="direction"></param>
        /// <param name="scanType"></param>
        /// <returns></returns>
        public bool SetModelSource(string mdlFilePath, int width, int height, int depth, float scanDepth, CarotidScanDirection direction, CarotidScanType scanType)
        {
            // Any exception, including a missing or unreadable file raised inside ParseMdl, is
            // logged and reported as false.
            try
            {
                // Volumes with fewer than five planes are rejected before any existing model is
                // released, so the previous source stays usable in that case.
                if (depth < 5)
                {
                    Logger.WriteLineInfo($"{nameof(SliceHelper)},Do SetModelSource,depth<5.");
                    return false;
                }

                if (_isSourceBeSet)
                {
                    Release();
                }

                // Cleared before loading so a failure partway through leaves the helper marked as
                // having no source, which makes CheckBeforeGetModelSlice refuse slicing.
                _isSourceBeSet = false;

                _modelSize = new ModelSize
                {
                    ModelLengthX = width,
                    ModelLengthY = height,
                    ModelLengthZ = depth,
                    OneFacePixelsNum = width * height
                };

                // One byte array per Z index, each holding a row-major Y-by-X plane, so a voxel is
                // read as _modelData[z][y * ModelLengthX + x]. Example: width 100, height 80,
                // depth 60 allocates 60 arrays of 8000 bytes.
                _modelData = new byte[_modelSize.ModelLengthZ][];
                for (int i = 0; i < _modelSize.ModelLengthZ; ++i)
                {
                    _modelData[i] = new byte[_modelSize.OneFacePixelsNum];
                }
                if (!ParseMdl(mdlFilePath, depth))
                {
                    return false;
                }

                // Buffers start at the largest squared face diagonal; GetSlicePanelSize enlarges
                // them when a particular slice needs more.
                _sliceMaxLength = GetMaxImageLength();

                _generalModelSlice.SliceImageData = new byte[_sliceMaxLength];
                _resizedModelSlice.SliceImageData = new byte[_sliceMaxLength];
                _modelMeasureSlice = new ModelMeasureSlice(_sliceMaxLength);
                _modelEdgeChecker = new ModelEdgeChecker(_modelSize);

                // The input triple is reset to the origin; GetBasePoint overwrites it on each
                // slice request.
                _inputThreeBasic3DPoints = new One3DPlaneThreeBasicPoints
                {
                    PointA = new Vector3D(0, 0, 0),
                    PointB = new Vector3D(0, 0, 0),
                    PointC = new Vector3D(0, 0, 0)
                };

                _scanDepth = scanDepth;
                _scanDirection = direction;
                _scanType = scanType;

                // Set only after the parse and every allocation have succeeded.
                _isSourceBeSet = true;
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"{nameof(SliceHelper)}, SetModelSource error,{e.Message},{e.StackTrace}");
                return false;
            }
        }

        /// <summary>
        /// 获取模型数据
        /// </summary>
        /// <param name="modelFilePath"></param>
        /// <param name="depth"></param>
        /// <returns></returns>
        bool ParseMdl(string modelFilePath, int depth)
        {
            // FileMode.Open throws when the file does not exist; the exception reaches
            // SetModelSource's handler.
            using (FileStream stream = new FileStream(modelFilePath, FileMode.Open))
            {
                Carotid3DStreamReader streamReader = new Carotid3DStreamReader(stream);
                string firstString = streamReader.ReadString();
                // A leading "V1" string marks a format whose payload is one GZip-compressed byte
                // block; the decompressed stream is then read with the same layout as an
                // uncompressed file.
                if (firstString == "V1")
                {
                    using (MemoryStream encodeStream = new MemoryStream(streamReader.ReadBytes()))
                    {
                        using (GZipStream unzipStream = new GZipStream(encodeStream, CompressionMode.Decompress))
                        {
                            Carotid3DStreamReader mappedStreamReader = new Carotid3DStreamReader(unzipStream);
                            return FillImageArray(mappedStreamReader, depth);
                        }
                    }
                }

                // For any other leading string the reader is reset and the same file is parsed as
                // the uncompressed layout.
                streamReader.Reset();
                return FillImageArray(streamReader, depth);
            }
        }

        /// <summary>
        /// 得到数据并赋值给 byte[][]  int[][]
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="depth"></param>
        /// <returns></returns>
        bool FillImageArray(Carotid3DStreamReader reader, int depth)
        {
            // One Mat is reused as the decode target for every plane.
            using (Mat images = new Mat())
            {
                // The file's plane count must equal the depth passed to SetModelSource; otherwise
                // nothing is copied and loading fails.
                int size = reader.ReadInt();
                if (size != depth)
                {
                    Logger.WriteLineError("mdl file's image count not equal with model depth.");
                    return false;
                }

                for (int i = 0; i < size; ++i)
                {
                    // Each plane is stored as its own encoded image; it is decoded as
                    // single-channel grayscale and exactly OneFacePixelsNum bytes are copied from
                    // the decoded pixel buffer into plane i, so the decoded image is expected to
                    // have width times height pixels.
                    CvInvoke.Imdecode(reader.ReadBytes(), ImreadModes.Grayscale, images);
                    Marshal.Copy(images.DataPointer, _modelData[i], 0, _modelSize.OneFacePixelsNum);
                }
            }

            return true;
        }
        #endregion
        #region  释放1.2

        /// <summary>
        /// 释放变量
        /// </summary>
        public void Release()
        {
            // Only the pixel buffers and the volume are dropped; the measure slice and edge
            // checker keep their objects.
            _generalModelSlice.SliceImageData = null;
            _resizedModelSlice.SliceImageData = null;
            _modelData = null;

            // Forces a collection so the dropped plane arrays can be reclaimed right away.
            GC.Collect();
        }

        #endregion
        #region 获取2d测量图像1.3

        /// <summary>
        /// 获取3D坐标系中平面切割的平面与切割坐标2D坐标系中的X轴直线正方向的交点，
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        List<Vector3D> GetLastThreePoints(IReadOnlyList<double> line)
        {
            // line is read as the 2D line z = line[0] * x + line[1] in the X-Z plane. The first
            // block finds where it meets the top face (z = ModelLengthZ - 1), the left edge (x =
            // 0) or the right edge (x = ModelLengthX - 1) and adds that point at y = 0 and y =
            // ModelLengthY - 1; the second block finds where it meets z = 0 or a side edge and
            // adds one point at y = 0. Every coordinate is rounded and clamped into the model; an
            // exception yields an empty list.
            try
            {
                List<Vector3D> list = new List<Vector3D>();

                int xValue;
                int yValue;

                // 沿xz平面的交点
                double tempXZ = (_modelSize.ModelLengthZ - 1 - line[1]) / line[0];
                // Example: X = 100, Z = 50, line = {0.5, 10}: tempXZ = (49 - 10) / 0.5 = 78,
                // inside 0..99, so (78, 0, 49) and (78, Y - 1, 49) are added.
                if (tempXZ < 0)
                {
                    xValue = (int)Math.Round(line[1]);
                    xValue = Math.Max(0, xValue);
                    xValue = Math.Min(xValue, _modelSize.ModelLengthZ - 1);
                    list.Add(new Vector3D(0, 0, xValue));
                    list.Add(new Vector3D(0, _modelSize.ModelLengthY - 1, xValue));
                }
                else
                {
                    if (tempXZ < _modelSize.ModelLengthX - 1)
                    {
                        xValue = (int)Math.Round(tempXZ);
                        xValue = Math.Max(xValue, 0);
                        xValue = Math.Min(xValue, _modelSize.ModelLengthX - 1);
                        list.Add(new Vector3D(xValue, 0, _modelSize.ModelLengthZ - 1));
                        list.Add(new Vector3D(xValue, _modelSize.ModelLengthY - 1, _modelSize.ModelLengthZ - 1));
                    }
                    else
                    {
                        // The top-face crossing lies beyond x = ModelLengthX - 1, so the line's z
                        // at the right edge is used instead.
                        xValue = (int)Math.Round(line[0] * (_modelSize.ModelLengthX - 1) + line[1]);
                        xValue = Math.Max(xValue, 0);
                        xValue = Math.Min(xValue, _modelSize.ModelLengthZ - 1);
                        list.Add(new Vector3D(_modelSize.ModelLengthX - 1, 0, xValue));
                        list.Add(new Vector3D(_modelSize.ModelLengthX - 1, _modelSize.ModelLengthY - 1, xValue));
                    }
                }

                // 沿xy平面的交点
                double tempXY = -line[1] / line[0];
                // Same example: tempXY = -10 / 0.5 = -20 is negative, so the third point is (0, 0,
                // 10), the intercept on x = 0.
                if (tempXY < 0)
                {
                    yValue = (int)Math.Round(line[1]);
                    yValue = Math.Max(yValue, 0);
                    yValue = Math.Min(yValue, _modelSize.ModelLengthZ - 1);
                    list.Add(new Vector3D(0, 0, yValue));
                }
                else
                {
                    if (tempXY < _modelSize.ModelLengthX - 1)
                    {
                        yValue = (int)Math.Round(-line[1] / line[0]);
                        yValue = Math.Max(yValue, 0);
                        yValue = Math.Min(yValue, _modelSize.ModelLengthX - 1);
                        list.Add(new Vector3D(yValue, 0, 0));
                    }
                    else
                    {
                        yValue = (int)Math.Round((_modelSize.ModelLengthX - 1) * line[0] + line[1]);
                        yValue = Math.Max(yValue, 0);
                        yValue = Math.Min(yValue, _modelSize.ModelLengthZ - 1);
                        list.Add(new Vector3D(_modelSize.ModelLengthX - 1, 0, yValue));
                    }
                }

                return list;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"SliceHelper, GetLastThreePoints error {e}");
                return new List<Vector3D>();
            }

        }

        /// <summary>
        /// 判断能否手动截取图像，并计算出它的3d坐标
        /// </summary>
        /// <param name="beginIndex"></param>
        /// <param name="endIndex"></param>
        void FilterBetterImages(out int beginIndex, out int endIndex)
        {
            // The whole depth range is kept when the scan type is neither of the two handled
            // below.
            beginIndex = 0;
            endIndex = _modelSize.ModelLengthZ - 1;
            // Both scan types use the same rule: ToLeft keeps the first three quarters of the
            // planes, any other direction the last three quarters. Example: ModelLengthZ = 100
            // gives 0..75 for ToLeft and 25..99 otherwise.
            if (_scanType == CarotidScanType.LengthScan) //纵扫
            {
                if (_scanDirection == CarotidScanDirection.ToLeft)
                {
                    beginIndex = 0;
                    endIndex = _modelSize.ModelLengthZ * 3 / 4;
                }
                else
                {
                    beginIndex = _modelSize.ModelLengthZ / 4;
                    endIndex = _modelSize.ModelLengthZ - 1;
                }
            }

            if (_scanType == CarotidScanType.RotateScan) //旋扫
            {
                if (_scanDirection == CarotidScanDirection.ToLeft)
                {
                    beginIndex = 0;
                    endIndex = _modelSize.ModelLengthZ * 3 / 4;
                }
                else
                {
                    beginIndex = _modelSize.ModelLengthZ / 4;
                    endIndex = _modelSize.ModelLengthZ - 1;
                }
            }
        }
        #region 核验入口参数 


        /// <summary>
        /// Returns the largest squared face diagonal of the model box, used as the initial slice
        /// buffer size. Example: 100 x 80 x 60 gives squared diagonals 16400 (XY), 10000 (YZ) and
        /// 13600 (XZ), so 16400.
        /// </summary>
        int GetMaxImageLength()
        {
            List<int> numbers = new List<int>
            {
                _modelSize.ModelLengthX,
                _modelSize.ModelLengthY,
                _modelSize.ModelLengthZ
            };

            double lengthXY = Math.Sqrt(numbers[0] * numbers[0] + numbers[1] * numbers[1]);
            double lengthYZ = Math.Sqrt(numbers[1] * numbers[1] + numbers[2] * numbers[2]);
            double lengthXZ = Math.Sqrt(numbers[0] * numbers[0] + numbers[2] * numbers[2]);

            double maxLength = Math.Max(Math.Max(lengthXY, lengthYZ), lengthXZ);
            return (int)Math.Round(maxLength * maxLength);
        }

        /// <summary>
        /// 核验入口参数
        /// </summary>
        /// <param name="inputData"></param>
        /// <returns></returns>
        bool CheckBeforeGetModelSlice(CefInputData inputData)
        {
            // Fails until SetModelSource has completed successfully.
            if (!_isSourceBeSet)
            {
                Logger.WriteLineError("SliceHelper,Model source not be set");
                return false;
            }

            // Three points define the cutting plane; extra points give GetBasePoint more triples
            // to try.
            if (inputData.PointsList.Count < 3)
            {
                Logger.WriteLineError("SliceHelper,input point count is less than 3");
                return false;
            }

            foreach (var point in inputData.PointsList)
            {
                // A single point outside the model bounds rejects the whole request.
                if (!_modelEdgeChecker.IsInModel(point))
                {
                    Logger.WriteLineError($"SliceHelper,Slice input point error: out of model x:{point.X}, y:{point.Y}, z:{point.Z}");
                    return false;
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// 生成三维坐标转换矩阵,求解出方程参考 http://planetmath.org/TranslationBetween3DCoordinateSystems
        /// </summary>
        /// <returns></returns>
        CoordinateTransformation3D GetCoordinateTransformation()
        {
            // Derives the plane's base points from the current intersection points and stores both
            // the 3D and 2D forms in fields; GetRotatedImageEndPoints, SortEndPointClockwise and
            // Get2DMeasureImage read those fields afterwards, so this must run after
            // _endPointList3D is replaced and before them.
            _planeBasic3DPoints = MathTools3D.GetOne2DPlaneBasicPoints(_endPointList3D);
            _planeBasic2DPoints = MathTools3D.ChangePlaneBasic3DPointTo2D(_planeBasic3DPoints);

            return MathTools3D.GetCoordinateTransformationParameter(_planeBasic3DPoints, _planeBasic2DPoints);
        }

        /// <summary>
        ///2D平面旋转过程，数据截取
        /// </summary>
        /// <param name="inputData"></param>
        /// <returns></returns>
        bool GetModelSlice(CefInputData inputData)
        {
            // Each step consumes fields set by the one before: the chosen triple, the intersection
            // points, the transformation and plane basis, the 2D end points, the panel size and
            // finally the pixel data. Returns false at the first failing step; any exception is
            // logged and reported as false and can leave those fields partly updated.
            try
            {
                // 核验
                if (!CheckBeforeGetModelSlice(inputData))
                {
                    return false;
                }

                // Fails when MathTools3D.IsParallel rejects every ordered triple of the input
                // points.
                if (!GetBasePoint(inputData))
                {
                    Logger.WriteLineError("SliceHelper,Input point is parallel.");
                    return false;
                }

                // 计算切割方式
                ModelSliceType sliceType = MathTools3D.GetModelSliceType(_inputThreeBasic3DPoints);
                // 计算3D焦点
                _endPointList3D = MathTools3D.GetIntersectionOfPlaneAndModel(_inputThreeBasic3DPoints, _modelSize, sliceType);

                // 转换方程
                _coordinateTransformation3D = GetCoordinateTransformation();

                // The 2D end points in the rotated plane later set the panel size for Normal
                // slices and feed ChangeToPolarCoordinates.
                _endPointList2I = MathTools3D.GetRotatedImageEndPoints(_endPointList3D, _planeBasic3DPoints, sliceType);
                MathTools3D.SortEndPointClockwise(_planeBasic2DPoints, _endPointList3D, _endPointList2I);

                //计算slice大小
                GetSlicePanelSize(sliceType);


                // 获取数据 截切去数据
                return SetModelSliceData(sliceType);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($" {nameof(SliceHelper)}, GetModelSlice error.{e.Message},{e.StackTrace}");
                return false;
            }
        }

        /// <summary>
        /// Searches ordered triples of distinct input points, outer index first, and keeps in
        /// _inputThreeBasic3DPoints the first triple that IsParallel does not flag. With n points
        /// up to n(n-1)(n-2) triples are checked, six for three points. When none qualifies it
        /// returns false and the field holds the last triple tried.
        /// </summary>
        bool GetBasePoint(CefInputData inputData)
        {
            var pointCount = inputData.PointsList.Count;
            for (int i = 0; i < pointCount; i++)
            {
                for (int j = 0; j < pointCount; j++)
                {
                    for (int k = 0; k < pointCount; k++)
                    {
                        if (i != j && j != k && i != k)
                        {
                            _inputThreeBasic3DPoints.PointA = ChangePrecision(inputData.PointsList[i]);
                            _inputThreeBasic3DPoints.PointB = ChangePrecision(inputData.PointsList[j]);
                            _inputThreeBasic3DPoints.PointC = ChangePrecision(inputData.PointsList[k]);
                            if (!MathTools3D.IsParallel(_inputThreeBasic3DPoints.PointA, _inputThreeBasic3DPoints.PointB, _inputThreeBasic3DPoints.PointC))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }



        /// <summary>
        /// 将精度改为3位小数。如果值非常小如1E-14,此方法可以在计算角度的情况下等效简单到0。
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        Vector3D ChangePrecision(Vector3D value)
        {
            // Example: 1.23456 becomes 1.235; the rounded value is then narrowed to float.
            var x = (float)Math.Round(value.X, 3, MidpointRounding.AwayFromZero);
            var y = (float)Math.Round(value.Y, 3, MidpointRounding.AwayFromZero);
            var z = (float)Math.Round(value.Z, 3, MidpointRounding.AwayFromZero);
            return new Vector3D(x, y, z);
        }
        #endregion
    }
}
