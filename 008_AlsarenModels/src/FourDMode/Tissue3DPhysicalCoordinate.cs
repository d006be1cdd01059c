/*
 * Maps a tissue 3D area onto a logical coordinate in centimetres, centred on the origin and never
 * flipped. Point conversion in both directions returns its input, Reset does nothing, and
 * CheckBoundary accepts any boundary.
 */
using System.Windows;
using Alsaren.Models.Base;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.FourDMode
{
    public partial class Tissue3DPhysicalCoordinate : UpdateObjectBase, IPhysicalCoordinate, ISerialization
    {
        #region Implements IPhysicalCoordinate

        /// <summary>
        /// Returns false and leaves the coordinate untouched when either size is not positive, as
        /// after Tissue3DArea.Cleanup, where CmPerPixel is 0. An area of another type throws
        /// InvalidCastException.
        /// </summary>
        public virtual bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {
            Tissue3DArea tissue3DArea = (Tissue3DArea)area;
            double width = tissue3DArea.Bounds.Width * tissue3DArea.CmPerPixel;
            double height = tissue3DArea.Bounds.Height * tissue3DArea.CmPerPixel;

            if (!(width > 0 && height > 0))
            {
                return false;
            }

            // Centres the region on the origin: bounds of 400 by 300 pixels at 0.01 cm per pixel
            // give a 4 by 3 cm region starting at (-2, -1.5).
            logicalCoordinate.Region = new RectRegion(-width / 2, -height / 2, width, height);
            logicalCoordinate.IsFlipHorizontal = false;
            logicalCoordinate.IsFlipVertical = false;
            // The boundary corners are taken from the region that was just set.
            logicalCoordinate.ImageBoundary = new BoundaryBase
            {
                TopLeft = new Point(logicalCoordinate.Region.Left, (logicalCoordinate.Region.Top)),
                TopRight = new Point((logicalCoordinate.Region.Right), (logicalCoordinate.Region.Top)),
                BottomLeft = new Point(logicalCoordinate.Region.Left, (logicalCoordinate.Region.Bottom)),
                BottomRight = new Point((logicalCoordinate.Region.Right), (logicalCoordinate.Region.Bottom)),
            };

            TryUpdate();

            return true;
        }

        #endregion

        #region Implements IPhysicalCoodrinateAccessor

        public void Reset()
        {
            return;
        }

        public Point Convert(Point point)
        {
            return point;
        }

        public Point ConvertBack(Point point)
        {
            return point;
        }


        public bool CheckBoundary(IImageBoundary boundary)
        {
            return true;
        }

        #endregion
    }
}
