/*
 * Models one 3D tissue display region that owns a Tissue3DViewPort. It keeps the region's pixel
 * bounds and its centimetres-per-pixel scale. The constructor picks the indicator and id, either
 * for the single render area or from an index. Update stores new bounds or scale only when they
 * change, then makes the viewport refresh and download. The viewport's Tissue3DPhysicalCoordinate
 * reads Bounds and CmPerPixel back from this area. Cleanup resets both values to empty and zero,
 * which that coordinate treats as having no valid region.
 */
using System;
using System.Collections.Concurrent;
using Alsaren.DataManager;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Enums;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;
using Alsaren.Utilities;

namespace Alsaren.Models.FourDMode
{
    public class Tissue3DArea : VisualArea<Tissue3DViewPort>
    {
        /// <summary>
        /// Pixel rectangle; the physical coordinate multiplies its width and height by CmPerPixel.
        /// </summary>
        public IntRect Bounds
        {
            get; private set;
        }

        public double CmPerPixel { get; private set; }

        public VisualAreaIndicator Indicator { get; private set; }

        public int Index { get; private set; }

        public Tissue3DArea(IVisual visual, int index, bool render3DArea)
            : base(visual)
        {
            this.VisualAreaType = VisualAreaTypeEnum.NONE;
            this.Index = index;
            if (render3DArea)
            {
                this.Indicator = VisualAreaIndicator.ThreeD;
                this.VisualAreaType = VisualAreaTypeEnum.THREED_VIDEO;
                this.Id = "Tissue3DArea_3D";
            }
            else
            {
                // Indices 0 to 3 are cast straight to VisualAreaIndicator values; any index of 4
                // or more falls back to C.
                this.Indicator = index < 4 ? (VisualAreaIndicator)index : VisualAreaIndicator.C;
                this.VisualAreaType = VisualAreaTypeEnum.NONE;
                // Index 0 gives "Tissue3DArea_PView". Other indices map 1 to 'a', so index 1 gives
                // "Tissue3DArea_a" and index 3 gives "Tissue3DArea_c".
                this.Id = index == 0 ? "Tissue3DArea_PView" : string.Format("Tissue3DArea_{0}", (char)((int)'a' + index - 1));
            }

            // Created only after Id, Indicator and VisualAreaType are set, because the viewport
            // takes this area.
            this.ViewPort = new Tissue3DViewPort(this);
            Cleanup();
        }

        public void Cleanup()
        {
            this.Bounds = IntRect.Empty;
            this.CmPerPixel = 0;
        }

        public void Update(IntRect bounds, double cmPerPixel)
        {
            // A scale change within 1e-6 counts as equal, so 0.0200000 to 0.0200004 does nothing.
            // Any change in bounds always triggers the refresh.
            if (this.Bounds != bounds || !NumericTools.AlmostEquals(this.CmPerPixel, cmPerPixel, 1e-6))
            {
                // Both values are stored before Download so the physical coordinate reads the new
                // ones.
                this.Bounds = bounds;
                this.CmPerPixel = cmPerPixel;
                this.ViewPort.CheckModify(UpdateIdEnum.BY_ANGLE_UPDATE);
                this.ViewPort.Download();
                Logger.WriteLineInfo("3D area updated, logical region:{0}.", this.ViewPort.Region);
            }
        }
    }
}
