/*
 * Maps a Tissue3DArea onto a centimetre region centred on the origin. Download turns the area's
 * pixel size into centimetres and writes the region, no flips and matching image corners into the
 * logical coordinate. It then signals an update, but only when both extents are positive. Convert
 * and ConvertBack return the point unchanged, since logical and physical values are already the
 * same centimetres.
 */
using System;
using System.Xml;
using Alsaren.Models.Base;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.FourDMode
{
    public class Tissue3DPhysicalCoordinate : UpdateObjectBase, IPhysicalCoordinate, ISerialization
    {
        public void Deserialize(XmlReader reader, ILogicalCoordinate logicalCoordinate)
        {
            throw new NotImplementedException();
        }

        public void Serialize(XmlWriter writer)
        {
            throw new NotImplementedException();
        }

        public virtual bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {
            // The cast throws InvalidCastException for any area that is not a Tissue3DArea.
            var tissueArea = (Tissue3DArea)area;
          
            //有效值判断
            var width = tissueArea.Bounds.Width * tissueArea.CmPerPixel;
            // Example: 800 by 600 pixels at 0.02 cm per pixel gives 16 by 12 cm.
            var height = tissueArea.Bounds.Height * tissueArea.CmPerPixel;
            // After Cleanup the scale is 0, so both extents are 0. The method then returns false
            // and leaves the logical coordinate untouched.
            if (width > 0 && height > 0)
            {
                // Centres the region on the origin: for 16 by 12 cm it spans -8 to 8 across and -6
                // to 6 down.
                logicalCoordinate.Region = new RectRegion(-width / 2, -height / 2, width, height);
                logicalCoordinate.IsFlipHorizontal = false;
                logicalCoordinate.IsFlipVertical = false;

                // The corners are read from the Region just assigned, so this must come after it.
                logicalCoordinate.ImageBoundary = new BoundaryBase()
                    {
                        TopLeft = new Alsaren.DataTypes.DPoint(logicalCoordinate.Region.Left, logicalCoordinate.Region.Top),
                        TopRight = new Alsaren.DataTypes.DPoint(logicalCoordinate.Region.Right, logicalCoordinate.Region.Top),
                        BottomLeft = new Alsaren.DataTypes.DPoint(logicalCoordinate.Region.Left, logicalCoordinate.Region.Bottom),
                        BottomRight = new Alsaren.DataTypes.DPoint(logicalCoordinate.Region.Right, logicalCoordinate.Region.Bottom)
                    }
                ;
                
                // Reached only after a valid region is written; the false path signals nothing.
                this.TryUpdate();
                return true;
            }

            return false;
        }

        public void Reset()
        {
           
        }

        /// <summary>
        /// Identity mapping: points pass through unchanged in both directions.
        /// </summary>
        public Alsaren.DataTypes.DPoint Convert(Alsaren.DataTypes.DPoint point)
        {
            return point;
        }

        public Alsaren.DataTypes.DPoint ConvertBack(Alsaren.DataTypes.DPoint point)
        {
            return point;
        }

        public bool CheckBoundary(IImageBoundary boundary)
        {
            return true;
        }
    }
}
