/*
 * Declares sample line indicators and a named MAM function that reports which MAM kinds can turn
 * on, the active and visible sample lines, and converts line points into beam space.
 */
using System;
using System.Collections.Generic;
using Alsaren.DataManager.Data;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// A through D take the values 0 to 3 with None below them at -1, and each value's Description
    /// attribute holds its letter.
    /// </summary>
    public enum SampleLineIndicatorEnum
    {
        [System.ComponentModel.Description("None")]
        None = -1,

        [System.ComponentModel.Description("A")]
        A = 0,

        [System.ComponentModel.Description("B")]
        B = 1,

        [System.ComponentModel.Description("C")]
        C = 2,

        [System.ComponentModel.Description("D")]
        D = 3
    }
    public interface IMamFunction : IFunction, INamedObject<string>
    {
        event EventHandler ActiveSampleLineIndicatorChanged;

        bool MultiLineSupports { get; }

        bool CanTurnOnMam { get; }

        bool CanTurnOnCurveMam { get; }

        bool IsCurve { get; }

        bool MamOn { get; }

        bool AllowDicomMeasure { get; }

        SampleLineIndicatorEnum ActiveSampleLineIndicator { get; }

        int ActiveSampleLineIndex { get; set; }

        IList<SampleLineIndicatorEnum> GetVisibleSampleLines();

        /// <summary>
        /// Returns a bool and hands back the converted points through the out array; isFlow
        /// defaults to false.
        /// </summary>
        bool ToBeamSpacePoints(DVector3D[] linePoints, out DVector3D[] outLinePoints, bool isFlow = false);

        void UploadFlowMAMPoints();

        void DestroyConnection();

        bool IsCompatibleVersion { get; }
    }

    /// <summary>
    /// Replay variant that adds whether the MD line is straight.
    /// </summary>
    public interface IMamFunctionForReplay : IMamFunction
    {
        bool IsStraightMd { get; }
    }
}
