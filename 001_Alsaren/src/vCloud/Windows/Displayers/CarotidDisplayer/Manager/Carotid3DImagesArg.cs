/*
 * Event arguments that carry adjusted carotid images to listeners, with the display mode fixed by
 * which subclass is built. The web variant points at folders of surface and mesh images for the 3D
 * view, and the measure variant carries one adjusted bitmap.
 */
using System;
using System.Drawing;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Manager
{
    public class Carotid3DImagesArgBase : EventArgs
    {
        public DisplayMode DisplayMode { get; }

        public Carotid3DImagesArgBase(DisplayMode displayMode)
        {
            DisplayMode = displayMode;
        }
    }

    public class Carotid3DWebImagesArg : Carotid3DImagesArgBase
    {
        public string SurfaceFolder { get;}
        public string MeshImagePath { get; }

        /// <summary>
        /// Always tags itself as Image3D; both values are folder paths chosen by the caller.
        /// </summary>
        public Carotid3DWebImagesArg(string surfaceFolder, string meshImagePath):base(DisplayMode.Image3D)
        {
            SurfaceFolder = surfaceFolder;
            MeshImagePath = meshImagePath;
        }
    }

    public class Carotid3DMeasureImagesArg : Carotid3DImagesArgBase
    {
        public Bitmap MeasureBitmap { get; }

        public Carotid3DMeasureImagesArg(Bitmap measureBitmap) : base(DisplayMode.Measure)
        {
            MeasureBitmap = measureBitmap;
        }
    }
}
