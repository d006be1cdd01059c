/*
 * Holds the pixel bounds, centimetres per pixel and global offset of a tissue 3D image area, and
 * owns the Tissue3DViewPort created in its constructor. Update stores new values and then makes
 * the view port re-download, and Tissue3DPhysicalCoordinate.Download turns these values into a
 * centred region in centimetres. Cleanup resets the values to empty.
 */
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.FourDMode
{
    /// <summary>
    ///     Contains the data of Tissue3D image.
    /// </summary>
    public class Tissue3DArea : VisualArea<Tissue3DViewPort>
    {
        public Int32Rect  Bounds { get; private set; }

        public double CmPerPixel { get; private set; }

        public Point GlobalOffset { get; private set; }
                
        public VisualAreaIndicator Indicator { get; private set; }

        public Tissue3DArea(IVisual visual, VisualAreaIndicator indicator)
            : base(visual)
        {
            VisualAreaType = default(VisualAreaTypeEnum);
            Indicator = indicator;
            // The indicator's numeric value is added to 'a'; for example, a value of 2 gives
            // "Tissue3DArea_c".
            Id = string.Format("Tissue3DArea_{0}", (char)('a' + indicator));

            if (indicator == VisualAreaIndicator.ThreeD)
                VisualAreaType = VisualAreaTypeEnum.ThreeD;
            else
                VisualAreaType = default(VisualAreaTypeEnum);

            ViewPort = new Tissue3DViewPort(this);

            Cleanup();
        }
        
        public void Cleanup()
        {
            Bounds = Int32Rect.Empty;
            CmPerPixel = 0;
            GlobalOffset = default(Point);
        }

        public void Update(Int32Rect bounds, double cmPerPixel, Point offset)
        {
            // Returns early when nothing changed, comparing cmPerPixel within 1e-06, so repeated
            // identical updates cause no download and no log line.
            if (Bounds == bounds && NumericTools.AlmostEquals(CmPerPixel, cmPerPixel, 1e-06) && GlobalOffset == offset)
            {
                return;
            }

            Bounds = bounds;
            CmPerPixel = cmPerPixel;
            GlobalOffset = offset;

            // Flags the window-scale change first, then downloads.
            ViewPort.CheckModify(DataManager.UpdateIdEnum.WindowScale);
            ViewPort.Download();

            Logger.WriteLineInfo("3D area updated, logical region:{0}.", ViewPort.Region);
        }
    }
}
