/*
 * Converts an MdLine's sample volume boundaries into one MdLineGeometry per boundary for
 * MdLineView, and records whether they are MAM boundaries. A runtime type test on the boundary
 * array picks the conversion. MAM boundaries get an empty sub-volume array, so no sub-volume ticks
 * are drawn for them, while other boundaries map each sub-volume boundary to a Volume.
 */
using System.Linq;

using Alsaren.Models.Adorners.MDLines;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Modules.MAM;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

namespace Alsaren.Modules.RenderModule.View.Adorners.MdLines
{
    public class MdLineViewModel : SychroAdornerViewModel<MdLine>
    {
        public IAdornerGeometry[] Datas { get; private set; }

        public bool DrawSampleVolumeLine { get; private set; }

        public bool IsMAMSampleLine { get; private set; }

        public MdLineViewModel(MdLine mdLine, IViewPort viewPort)
            : base(mdLine, viewPort)
        {
        }

        #region Overrides of AdornerViewModelBase

        protected override void OnUpdate(bool viewPortChanged)
        {
            // The test checks the array's runtime type, so the flag is true only when the adorner
            // holds a MAMSampleLineBoundary array; MdLineView reads it to add its end marker.
            IsMAMSampleLine = Adorner.SampleVolumeBoundaries is MAMSampleLineBoundary[];

            // Each boundary keeps its start, end, sample volume and angle in the resulting
            // geometry.
            Datas = Adorner.SampleVolumeBoundaries is MAMSampleLineBoundary[] ?

                (Adorner.SampleVolumeBoundaries as MAMSampleLineBoundary[]).Select(x => new MdLineGeometry(x.Start, x.End, new Volume(x.SampleVolumeBoundary.Start, x.SampleVolumeBoundary.End), new Volume[] { }, x.SampleVolumeAngle)).ToArray() :

                Adorner.SampleVolumeBoundaries.Select(
                x =>
                new MdLineGeometry(x.Start, x.End,
                    new Volume(x.SampleVolumeBoundary.Start, x.SampleVolumeBoundary.End),
                    x.SubVolumeBoundaries.Select(
                        subVolumeBoundary =>
                            new Volume(
                                subVolumeBoundary.Start,
                                subVolumeBoundary.End))
                        .ToArray(),
                    x.SampleVolumeAngle
                    )).ToArray();
        }

        #endregion
    }
}
