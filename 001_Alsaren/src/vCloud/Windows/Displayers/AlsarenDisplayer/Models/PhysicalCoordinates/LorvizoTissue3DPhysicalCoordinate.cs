/*
 * Derives from Tissue3DPhysicalCoordinate and adds no members. Unlike the linear TView and
 * time-motion coordinates here, its constructor passes no factory to the base, and it does not
 * override Download, so all of its behaviour comes from the base class.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.ViewPorts;
using System.Windows.Forms;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.VisualAreas;
using Rect = System.Windows.Rect;
using Alsaren.vCloud.Common.Vid2.Visuals;
using Alsaren.Models.FourDMode;
using Alsaren.Models.SpecificImpl.PhysicalCoordinates;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using System.Collections.Concurrent;
using Alsaren.Infrastructure.Enums;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.PhysicalCoordinates
{
    public class LorvizoTissue3DPhysicalCoordinate : Tissue3DPhysicalCoordinate
    {
        public LorvizoTissue3DPhysicalCoordinate()
        {
        }
    }
}
