using System;
using System.Collections.Generic;
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Utilities;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.DataTypes;

/// <summary>
/// AI contour extraction and cardiac event detection for strain analysis; Dispose releases the
/// model.
/// </summary>
public interface IStrainAiService : IDisposable
{
    /// <summary>
    /// 是否可以进行点分割
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance can extract inner contours; otherwise, <c>false</c>.
    /// </value>
    bool CanExtractInnerContours { get; }

    /// <summary>
    /// 心内膜到心外膜的段划分
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance can process ef contours; otherwise, <c>false</c>.
    /// </value>
    bool CanProcessEfContours { get; }

    //CN属于预留接口，现阶段项目不会调用该接口
    /// <summary>
    /// Detects the CN.
    /// </summary>
    /// <param name="dstDataArray">The DST buffer.</param>
    /// <param name="dstChannel">通道数.</param>
    /// <returns>The contours array,the length of contours array is 2</returns>
    int[][] DetectContours(byte[] dstDataArray, IntRect croppedRect, int dstChannel, bool isShortAxis, bool needSegment);

    /// <summary>
    /// Extracts the inner CN region and create base point arrays
    /// </summary>
    /// <param name="dstDataArray">The DST buffer.</param>
    /// <param name="viewPort">The view port.</param>
    /// <param name="dstChannel">The DST channel.</param>
    /// <returns>base point arrays</returns>
    int[] ExtractInnerContours(byte[] dstDataArray, IntRect viewPort, int dstChannel);

    /// <summary>
    /// Extracts the montage CN region and create intima point and montage point arrays
    /// </summary>
    /// <param name="dstDataArray">The DST buffer.</param>
    /// <param name="viewPort">The view port.</param>
    /// <param name="dstChannel">通道数</param>
    /// <returns>points arrays include intima point and montage point</returns>
    int[] ProcessEfContours(byte[] dstDataArray, IntRect viewPort, int dstChannel, SrVolumeType cardialType);

    /// <summary>
    /// 加载心肌分析模型.
    /// </summary>
    /// <param name="type">检测物种.</param>
    void LoadMyocardialDiagnosisModel(SrSpeciesType type);

    /// <summary>
    /// 检测是否有加载模型.
    /// </summary>
    void UnLoadMyocardialDiagnosisModel();

    /// <summary>
    /// Writes the raw image bytes to a file, with the given width and height.
    /// </summary>
    void SaveImageFile(int width, int height, byte[] imageBytes, string fileName);

    /// <summary>
    /// 获取所有片的ES帧和ED帧.
    /// </summary>
    /// <param name="sliceIndex">当前片的index</param>
    /// <param name="frameCount">当前片的帧数量</param>
    /// <param name="frames">当前片的cine帧</param>
    /// <param name="fps">当前frames的fps</param>
    /// <param name="edIndices">识别到的所有ED帧</param>
    /// <param name="esIndices">识别到的所有ES帧</param>
    void CardiacEventDetect(
        int sliceIndex,
        int frameCount,
        IEnumerable<Tuple<NativeArray, TimeStamp>> srFrames,
        float fps,
        out IReadableList<TimeStamp> edTimeStamps,
        out IReadableList<TimeStamp> esTimeStamps);
}
