using System;
using System.Runtime.Serialization;
using Alsaren.Collections;
using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.ScanHq.Common;

namespace Alsaren
{
    /// <summary>
    /// This interface provides abilities used in log/dr/map editor which used in image processing.
    /// All it's methods access and edit the log/dr/map param singletons, so clients can just
    /// subscribe the ParamChenged event to get notification if something changed the params.
    /// Currently the extended math model is not supported.
    /// During editing, the corresponding setting is set null.
    /// </summary>
    public interface ILogDrMapEditor
    {
        /// <summary>
        /// Get editing log param, may return null, in that case, there is no editing log.
        /// </summary>
        LogParamInfo Log { get; }
        /// <summary>
        /// Get editing dr param, may return null, in that case, there is no editing dr.
        /// </summary>
        DrParamInfo Dr { get; }

        /// <summary>
        /// Get editing map param, may return null, in that case, there is no editing map.
        /// </summary>
        MapParamInfo Map { get; }

        /// <summary>
        /// Get editing tint map param
        /// </summary>
        TintMapParamInfo TintMap { get; }
        
        /// <summary>
        /// Get the histogram status
        /// </summary>
        HistogramStatusInfo HistogramStatus { get; }

        /// <summary>
        /// Gray levels of the current map; GrayScaleChanged reports updates.
        /// </summary>
        List<int> GrayScaleList { get; }

        /// <summary>
        /// Manage Map configuration list.
        /// </summary>
        Dictionary<string, MapConfiguration> MapConfigDic { get; set; }

        /// <summary>
        /// Manage TintMap configuration list.
        /// </summary>
        Dictionary<string, TintMapConfiguration> TintMapConfigDic { get; }

        /// <summary>
        /// Raised when log, dr, or map changed, make sure changed happen.
        /// </summary>
        event EventHandler ParamChanged;

        /// <summary>
        /// Event raise when UserDR Is Changed, open,save, or loaded.
        /// </summary>
        event EventHandler UserDrChanged;

        /// <summary>
        /// Raised when a user map is opened, saved, loaded or deleted.
        /// </summary>
        event EventHandler UserMapChanged;
        event EventHandler GrayScaleChanged;

        /// <summary>
        /// Indicate whether image processing module should unconditionally update
        /// cur log/dr/map values, as closing the params manually won't raise ParamsChanged.
        /// </summary>
        bool NeedForceUpdate { get; }

        /// <summary>
        /// Whether open grayscale dialog
        /// </summary>
        bool IsOpen { get; set; }

        /// <summary>
        /// Are you in a custom map edit mode?
        /// </summary>
        bool IsEditMap { get; set; }


        /// <summary>
        /// Reset editing log mode curve to default. In other words, linear log param.
        /// </summary>
        void ResetLog();

        /// <summary>
        /// Reset editing dr mode curve to default. In other words, linear dr param.
        /// </summary>
        void ResetDr();

        /// <summary>
        /// Reset editing map curve to default. In other words, linear map param.
        /// </summary>
        void ResetMap();

        /// <summary>
        /// Update editing log mode curve based on changed from UI.
        /// </summary>
        void UpdateLog(LogParamInfo param);

        /// <summary>
        /// Update editing dr mode curve based on changed from UI.
        /// The circumstance that the edit value changes is called here. 
        /// </summary>
        void UpdateDr(DrParamInfo param);

        /// <summary>
        /// Update editing map curve based on changed from UI.
        /// </summary>
        void UpdateMap(double[] x, double[] y);

        /// <summary>
        /// Save editing map curve to file.
        /// </summary>
        void SaveMap(int index, string path);

        /// <summary>
        /// Updates editing map curve from ICS mapped CSV file specified.
        /// </summary>
        void LoadActiveMap(string index);

        /// <summary>
        /// Updates editing map curve from ICS mapped CSV file specified.
        /// </summary>
        void LoadMap(string path);

        /// <summary>
        /// Turning the histogram on makes UpdateImageInfo and UpdateHistogramRect relevant.
        /// </summary>
        void SwitchOnHistogram(bool isOn);

        /// <summary>
        /// index selects the entry in MapConfigDic to remove, together with its file at path.
        /// </summary>
        void DeleteMap(int index, string path);

        /// <summary>
        /// The buffer must hold at least pixWidth * pixHeight pixels.
        /// </summary>
        void UpdateImageInfo(Alsaren.Collections.VList<UInt32> buffer, int pixWidth, int pixHeight);

        /// <summary>
        /// The rectangle is in image coordinates; it limits the region the histogram counts.
        /// </summary>
        void UpdateHistogramRect(double x, double y, double width, double height);

        void UpdateHistogramStatus(HistogramStatusInfo statusInfo);

        /// <summary>
        /// x and y must be the same length; name selects the channel.
        /// </summary>
        void UpdateTintMap(string name, double[] x, double[] y);

        /// <summary>
        /// Each channel's x and y arrays must match in length.
        /// </summary>
        void UpdateTintMap(double[] rx, double[] ry, double[] gx, double[] gy, double[] bx, double[] by);

        /// <summary>
        /// Reset editing tint map curve to default. In other words, linear map param.
        /// </summary>
        void ResetTintMap();

        /// <summary>
        /// Save editing tint map curve to file.
        /// </summary>
        void SaveTintMap(int index, string path);

        /// <summary>
        /// Updates editing map curve from ICS mapped CSV file specified.
        /// </summary>
        void LoadActiveTintMap(string index);

        /// <summary>
        /// Updates editing map curve from ICS mapped CSV file specified.
        /// </summary>
        void LoadTintMap(string path);
        

        /// <summary>
        /// Mirrors DeleteMap for tint maps.
        /// </summary>
        void DeleteTintMap(int index, string path);
    }


    /// <summary>
    /// The data detail needed to record the Gray curve.
    /// </summary>
    [DataContract (Namespace = "")]
    public struct MapConfiguration
    {
        /// <summary>
        /// The file name of Gray curve image.
        /// </summary>
        [DataMember(Name = "GrayScaleMap")]
        public string GrayScaleMap;

        /// <summary>
        /// The point count to draw the gray curve.
        /// </summary>
        [DataMember(Name = "GMapSplineCtrlPtCount")]
        public string GMapSplineCtrlPtCount;

        /// <summary>
        /// X value string of each point to draw the gray curve.
        /// </summary>
        [DataMember(Name = "GMapSplineCtrlPtX")]
        public string GMapSplineCtrlPtX;

        /// <summary>
        /// Y value string of each point to draw the gray curve.
        /// </summary>
        [DataMember(Name = "GMapSplineCtrlPtY")]
        public string GMapSplineCtrlPtY;
    }

    /// <summary>
    /// The data detail needed to record the TintMap curve.
    /// </summary>
    [DataContract(Namespace = "")]
    public struct TintMapConfiguration
    {
        /// <summary>
        /// The file name of TintMap curve image.
        /// </summary>
        [DataMember(Name = "GrayScaleMap")]
        public string GrayScaleMap;

        /// <summary>
        /// The point count to draw the TintMap curve.
        /// </summary>
        [DataMember(Name = "RGB_MapSplineCtrlPtCount")]
        public string RGB_MapSplineCtrlPtCount;

        /// <summary>
        /// X value string of each point to draw the R curve.
        /// </summary>
        [DataMember(Name = "R_MapSplineCtrlPtX")]
        public string R_MapSplineCtrlPtX;

        /// <summary>
        /// Y value string of each point to draw the R curve.
        /// </summary>
        [DataMember(Name = "R_MapSplineCtrlPtY")]
        public string R_MapSplineCtrlPtY;

        /// <summary>
        /// X value string of each point to draw the G curve.
        /// </summary>
        [DataMember(Name = "G_MapSplineCtrlPtX")]
        public string G_MapSplineCtrlPtX;

        /// <summary>
        /// Y value string of each point to draw the G curve.
        /// </summary>
        [DataMember(Name = "G_MapSplineCtrlPtY")]
        public string G_MapSplineCtrlPtY;

        /// <summary>
        /// X value string of each point to draw the B curve.
        /// </summary>
        [DataMember(Name = "B_MapSplineCtrlPtX")]
        public string B_MapSplineCtrlPtX;

        /// <summary>
        /// Y value string of each point to draw the B curve.
        /// </summary>
        [DataMember(Name = "B_MapSplineCtrlPtY")]
        public string B_MapSplineCtrlPtY;
    }
}
