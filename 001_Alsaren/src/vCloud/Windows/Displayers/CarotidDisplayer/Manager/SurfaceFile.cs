/*
 * Loads a binary surface file whose fields are read in a fixed order: width, height and depth,
 * then a physical-data block, then an image count with one encoded image per count, then a
 * trailing flag string that may be followed by three 3D points. Each non-empty image is decoded as
 * grayscale and saved as a 1-based numbered jpg in WebTextureFolder, and the one at index 3 is
 * kept as DefaultBitmap. After the file is closed, PhysicalUnit and PhysicalDepth are derived from
 * the tissue coordinates of the first visual in the physical data.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Common.Vid2.Visuals;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Manager
{
    public class SurfaceFile : IDisposable
    {
        #region Propertys

        public Bitmap DefaultBitmap { get; }

        public int ImageCount { get; private set; }

        public int Height { get; }

        public int Width { get; }

        public int Depth { get; }

        public float PhysicalDepth { get; }

        public string PhysicalUnit { get; }

        /// <summary>
        /// For example, PhysicalDepth 0.04 over Height 400 gives 0.0001 per pixel. A Height of 0
        /// gives Infinity or NaN from float division rather than an exception.
        /// </summary>
        public float MeterPerPixel => PhysicalDepth / Height;

        public AlsarenCarotid3DPhysicalData PhysicalData { get; }

        public Vector3D[] AiPoints { get; }
        
        #endregion

        public SurfaceFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                // A missing path surfaces as an exception, which ParseSurface catches and reports
                // as ParseFailed.
                throw new ArgumentException($"Can't load surface file {filePath}");
            }

            using (var fileStream = new FileStream(filePath, FileMode.Open))
            {
                var streamReader = new Carotid3DStreamReader(fileStream);

                Width = streamReader.ReadInt();
                Height = streamReader.ReadInt();
                Depth = streamReader.ReadInt();

                PhysicalData = AlsarenCarotid3DPhysicalData.FromBytes(streamReader.ReadBytes());

                ImageCount = streamReader.ReadInt();

                for (int i = 0; i < ImageCount; i++)
                {
                    byte[] bytes = streamReader.ReadBytes();

                    // An empty block writes no jpg for that index, and if it is index 3,
                    // DefaultBitmap stays null.
                    if (bytes.Any())
                    {
                        using (Mat result = new Mat())
                        {
                            CvInvoke.Imdecode(bytes, ImreadModes.Grayscale, result);

                            if (i == 3)
                            {
                                DefaultBitmap = result.Bitmap;
                            }

                            result.Bitmap.Save(Path.Combine(CarotidConstant.WebTextureFolder, $"{i + 1}.jpg"));
                        }
                    }
                }
                
                var partFlag = streamReader.ReadString();

                // AiPoints is left null unless the flag matches exactly.
                if (partFlag == "AIClip")
                {
                    AiPoints = new Vector3D[3];
                    for (int i = 0; i < 3; i++)
                    {
                        AiPoints[i].X = streamReader.ReadFloat();
                        AiPoints[i].Y = streamReader.ReadFloat();
                        AiPoints[i].Z = streamReader.ReadFloat();
                    }
                }
            }

            if (this.PhysicalData != null)
            {
                // These are direct casts, so a first visual or tissue coordinate of another type
                // throws instead of yielding null.
                var visual = (Alsaren2DVisual)this.PhysicalData.AlsarenVisuals.FirstOrDefault();

                var physicalCoordinate =
                    (AlsarenLinearTissuePhysicalCoordinate)visual?.PhysicalCoordinates?[AlsarenVisualAreaType.Tissue];

                // Without a linear tissue coordinate, PhysicalDepth stays 0 and PhysicalUnit stays
                // null.
                if (physicalCoordinate == null)
                {
                    return;
                }

                var logicalCoordinate = visual.LogicalCoordinates?[AlsarenVisualAreaType.Tissue];

                PhysicalUnit = logicalCoordinate?.YUnit.ToString();

                // For example, DepthStart 0.005 and DepthEnd 0.045 give a PhysicalDepth of 0.04.
                PhysicalDepth = (float)(physicalCoordinate.DepthEnd - physicalCoordinate.DepthStart);
            }
        }

        public void Dispose()
        {
            DefaultBitmap?.Dispose();
        }
    }
}
