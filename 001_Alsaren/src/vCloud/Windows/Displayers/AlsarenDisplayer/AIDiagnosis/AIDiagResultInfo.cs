// Written: the AI diagnosis results the display draws (declared by no version, and no protocol message carries them).
// Only the members the display's view models, ImageTemplate and AlsarenDisplayPanel use; the results are the client's own data, held on ExamData.
using System;
using System.Collections.Generic;

namespace Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis
{
    /// <summary>
    /// The AI diagnosis result of one frame of an exam's image.
    /// </summary>
    public class AIDiagResultInfo
    {
        public int Index { get; set; }

        public int FrameCount { get; set; }

        public AIDiagResult AIDiagResult { get; set; }
    }

    public class AIDiagResult
    {
        public List<AIDiagResultPerOrganInfo> OrganDiagResults { get; set; }
    }

    public class AIDiagResultPerOrganInfo
    {
        public List<DetectedObjectInfo> DetectedObjects { get; set; }
    }

    public class DetectedObjectInfo
    {
        public AILabelEnum Label { get; set; }

        public List<AIDiagnosisDescriptionInfo> Descriptions { get; set; }

        /// <summary>The object's outline in image pixels (ImageTemplate draws it).</summary>
        public List<System.Windows.Point> Contor { get; set; }

        /// <summary>The box around the object in image pixels (AlsarenDisplayPanel frames and hit-tests it).</summary>
        public VcloudRectangle BondingBox { get; set; }
    }

    public class VcloudRectangle
    {
        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width => Right - Left;

        public int Height => Bottom - Top;
    }

    public class AIDiagnosisDescriptionInfo
    {
        public string Description { get; set; }

        /// <summary>What the description tells; "LesionSize" holds the lesion's measuring points (ImageTemplate draws them).</summary>
        public string DescriptionType { get; set; }
    }

    /// <summary>
    /// Kind of a detected object, in the order the display compares them: nothing found, lesions
    /// (up to Malign), drawn shapes from Circle on, the skeleton lines last.
    /// </summary>
    public enum AILabelEnum
    {
        Invalid = 0,
        Malign,
        Circle,
        Skeleton
    }

    /// <summary>
    /// What the image displayer hands its view to draw one frame's findings: the result and the image's size.
    /// </summary>
    public class DrawAIRectangleInfo : EventArgs
    {
        public int ImageWidth { get; set; }

        public int ImageHeight { get; set; }

        public AIDiagResultInfo AIDiagResultInfo { get; set; }

        public double LengthPerPixel { get; set; }
    }
}
