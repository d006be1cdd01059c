// Written for the build: declared nowhere in the sources (ItemMeta.CreateItem calls it). Each base type
// names the item factory that builds it, as the items' own Create methods check; a multi-method parent
// with no class of its own (IMT, NT) is a plain MultiMethodItem over its methods.
using System;
using System.Collections.Generic;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Primitives.AutoOB;
using Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile;
using Alsaren.Modules.MeasureModule.Primitives.ImtNt;
using Alsaren.Modules.MeasureModule.Primitives.LvStudy;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Rect = Alsaren.Modules.MeasureModule.Primitives.Rect;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    /// <summary>
    /// Maps each measurement base type to the creator of its item class, so CreateMeasureItem can
    /// build any registered item from an ItemMeta and its parent with one dictionary lookup instead
    /// of a switch.
    /// </summary>
    internal static class MeasureItemFactory
    {
        /// <summary>
        /// Null until Creators is first read; after that it holds the full table.
        /// </summary>
        private static Dictionary<BaseType, Func<ItemMeta, IMeasureItem, MeasureItem>> _creators;

        private static Dictionary<BaseType, Func<ItemMeta, IMeasureItem, MeasureItem>> Creators
        {
            get
            {
                // The table is built on first use. With no lock, two threads reading it first
                // could each build a table, and the later assignment wins; both tables hold the
                // same entries.
                if (_creators == null)
                {
                    // Filled in a local and published only at the end, so _creators is either null
                    // or a complete table.
                    var creators = new Dictionary<BaseType, Func<ItemMeta, IMeasureItem, MeasureItem>>();
                    // Registers one creator under every listed type. The indexer overwrites
                    // instead of throwing, so a type listed twice keeps its last creator.
                    Action<Func<ItemMeta, IMeasureItem, MeasureItem>, BaseType[]> add = (create, types) =>
                    {
                        foreach (var type in types) creators[type] = create;
                    };
                    // Example: the Doppler folder's Velocity item has base type
                    // MeasureTypes.Velocity, so CreateMeasureItem calls
                    // Location.CreateDopplerVelocity(meta, parent). Depth and MDepth go to two
                    // other Location methods.
                    add(Location.CreateTissueDepth, new[] { MeasureTypes.Depth });
                    add(Location.CreateMDepth, new[] { MeasureTypes.MDepth });
                    add(Location.CreateDopplerVelocity, new[] { MeasureTypes.Velocity });
                    add(FlowVelocityLocation.CreateFlowVelocity, new[] { MeasureTypes.FlowVelocity });
                    add(Angle.Create, new[] { MeasureTypes.Angle });
                    add(Ray.Create, new[] { MeasureTypes.Ray });
                    add(HipOneRay.CreateHipOneRay, new[] { MeasureTypes.HipOneRay });
                    add(HipTwoRay.CreateHipTwoRay, new[] { MeasureTypes.HipTwoRay });
                    add(HipTwoAngle.Create, new[] { MeasureTypes.HipTwoAngle });
                    // StraightLine serves eight base types, each through its own method. In the
                    // Doppler folder, Time, Slope and PHT are built through CreateTimeSpan,
                    // CreateSlopeDoppler and CreatePht.
                    add(StraightLine.CreateDistance, new[] { MeasureTypes.Distance });
                    add(StraightLine.CreateVerticalDistance, new[] { MeasureTypes.VerticalDistance });
                    add(StraightLine.CreateTimeSpan, new[] { MeasureTypes.TimeSpan });
                    add(StraightLine.CreateSlope, new[] { MeasureTypes.Slope });
                    add(StraightLine.CreateSlopeDoppler, new[] { MeasureTypes.SlopeDoppler });
                    add(StraightLine.CreateVolume, new[] { MeasureTypes.VolumeOneDistance });
                    add(StraightLine.CreateManualIMT, new[] { MeasureTypes.ManualIMT });
                    add(StraightLine.CreatePht, new[] { MeasureTypes.Pht });
                    add(FlowVelocityProfileLine.CreateVelocityProfile, new[] { MeasureTypes.FlowVelocityProfile });
                    add(DepthToBaseLine.CreateDepthToBaseLine, new[] { MeasureTypes.DepthToBaseLine });
                    add(Bnd.CreateBnd, new[] { MeasureTypes.Bnd });
                    // Polyline and Trace each have separate creators for curve length and for area
                    // and perimeter. The spline and polyline variants are distinct keys that point
                    // at different Polyline methods.
                    add(Polyline.CreateCurveLengthSpline, new[] { MeasureTypes.CurveLengthSpline });
                    add(Polyline.CreateCurveLength, new[] { MeasureTypes.CurveLengthPolyline });
                    add(Trace.CreateCurveLength, new[] { MeasureTypes.CurveLengthTrace });
                    add(CurveLength.Create, new[] { MeasureTypes.CurveLength });
                    add(Ellipse.CreateAreaPerimeter, new[] { MeasureTypes.AreaPerimeterEllipse });
                    add(Polyline.CreateAreaPerimeterSpline, new[] { MeasureTypes.AreaPerimeterSpline });
                    add(Polyline.CreateAreaPerimeter, new[] { MeasureTypes.AreaPerimeterPolyline });
                    add(Trace.CreateAreaPerimeter, new[] { MeasureTypes.AreaPerimeterTrace });
                    // HC and AC are built by the same AreaPerimeter.Create as the plain
                    // AreaPerimeter type, so the only inputs that differ between them are the meta
                    // and the parent passed in.
                    add(AreaPerimeter.Create, new[] { MeasureTypes.AreaPerimeter, MeasureTypes.HC, MeasureTypes.AC });
                    add(Ellipse.CreateVolume, new[] { MeasureTypes.VolumeEllipse });
                    add(Volume.Create, new[] { MeasureTypes.Volume });
                    // Every two-distance type shares TwoStraightLine.Create, from the A/B ratios
                    // and stenosis to EF, FS and the OB ratios FL/BPD and BPD/OFD. A new two-line
                    // type needs its key appended to this array.
                    add(TwoStraightLine.Create, new[]
                        {
                            MeasureTypes.AreaPerimeterTwoDistance, MeasureTypes.VolumeTwoDistance, MeasureTypes.TwoDistanceBase,
                            MeasureTypes.TwoVerticalDistance, MeasureTypes.AbRatioTwoDistance, MeasureTypes.AbRatioTwoVerticalDistance,
                            MeasureTypes.AbRatioTwoTimeSpan, MeasureTypes.AbRatioTwoSlope, MeasureTypes.StenosisTwoDistance,
                            MeasureTypes.StenosisTwoVerticalDistance, MeasureTypes.HcBpdOfd, MeasureTypes.ResidualUrine,
                            MeasureTypes.EfCube, MeasureTypes.EfTeich, MeasureTypes.MVcf, MeasureTypes.IvsThck,
                            MeasureTypes.TwoDistanceAverage, MeasureTypes.FS, MeasureTypes.TeiIndex,
                            MeasureTypes.OBRatioFLBPD, MeasureTypes.OBRatioBPDOFD
                        });
                    // The three-distance types (volume, mean and max) share
                    // LWHStraightLine.Create.
                    add(LWHStraightLine.Create, new[] { MeasureTypes.VolumeThreeDistance, MeasureTypes.ThreeDistanceMean, MeasureTypes.ThreeDistanceMax });
                    add(AreaStraightLine.Create, new[] { MeasureTypes.AreaStraightLine, MeasureTypes.OBRatioFLAC, MeasureTypes.OBRatioFLHC, MeasureTypes.OBRatioTCDAC });
                    add(TwoArea.Create, new[] { MeasureTypes.AbRatioTwoArea, MeasureTypes.StenosisTwoArea, MeasureTypes.OBRatioHCAC });
                    // The Doppler folder's RI, Max PG and A/B Ratio items use
                    // ResistivityIndexTwoLocationByEd, MaxPgTwoLocation and AbRatioTwoVelocity, so
                    // all three are built here by TwoLocation.Create.
                    add(TwoLocation.Create, new[]
                        {
                            MeasureTypes.AbRatioTwoDepth, MeasureTypes.AbRatioTwoVelocity, MeasureTypes.MaxPgTwoLocation,
                            MeasureTypes.ResistivityIndexTwoLocationByEd, MeasureTypes.ResistivityIndexTwoLocationByMd
                        });
                    add(AbRatio.Create, new[] { MeasureTypes.AbRatio });
                    add(Stenosis.Create, new[] { MeasureTypes.Stenosis });
                    add(ResistivityIndex.Create, new[] { MeasureTypes.ResistivityIndex });
                    add(Ef.Create, new[] { MeasureTypes.Ef });
                    add(Gs.Create, new[] { MeasureTypes.GS });
                    add(AutoBladder.Create, new[] { MeasureTypes.AutoBladder });
                    add(Bladder.Create, new[] { MeasureTypes.Bladder });
                    add(OBDistance.Create, new[] { MeasureTypes.OBDistance });
                    // Rect is Primitives.Rect through the using alias at the top. It has three
                    // creators here, one for each of three keys.
                    add(Rect.CreateAutoDistance, new[] { MeasureTypes.AutoOBDistance });
                    add(Rect.CreateAutoPerimeter, new[] { MeasureTypes.AutoPerimeter });
                    add(Rect.Creat, new[] { MeasureTypes.Rect });
                    add(ManualTrace.Create, new[] { MeasureTypes.ManualTrace });
                    add(TwoManualTrace.Create, new[] { MeasureTypes.TwoManualTrace });
                    // Reached by its full path. One creator covers AutoIMT, AutoIMTBilateral and
                    // SemiAutoIMT.
                    add(Primitives.ImtNt.AutoIMT.AutoIMTItem.Create, new[] { MeasureTypes.AutoIMT, MeasureTypes.AutoIMTBilateral, MeasureTypes.SemiAutoIMT });
                    add(AutoNT.Create, new[] { MeasureTypes.AutoNT });
                    // The lambda matches the creator signature, so MultiMethodItem's constructor
                    // can sit in the table alongside the static methods.
                    add((meta, parent) => new MultiMethodItem(meta, parent), new[] { MeasureTypes.IMT, MeasureTypes.NT });
                    add(Afi.CreateAfi, new[] { MeasureTypes.Afi });
                    add(CardiacAxis.Create, new[] { MeasureTypes.CardiacAxis });
                    add(LvStudy.Create, new[] { MeasureTypes.LvStudy });
                    add(LvStudyLineSegmentsGroup.Create, new[] { MeasureTypes.LvStudyLineSeqments });
                    add(LvStudyByLineGroup.Create, new[] { MeasureTypes.LvStudyByLineGroup });
                    add(LvStudySimple.CreateLvSimpleTissue, new[] { MeasureTypes.LvSimpleTissue });
                    add(LvStudySimple.CreateLvSimpleTissueTm, new[] { MeasureTypes.LvSimpleTissueTm });
                    add(LvStudySinglePlane.Create, new[] { MeasureTypes.LvSinglePlane });
                    add(LvStudyMultiAreaDistacne.Create, new[] { MeasureTypes.LvMultiAreaDistacne });
                    add(LvStudySimpson.Create, new[] { MeasureTypes.LvSimpson });
                    add(LvStudySingleSimpson.Create, new[] { MeasureTypes.LvSingleSimpson });
                    add(SimpsonPath.Create, new[] { MeasureTypes.SimpsonPath });
                    add(SimpsonTrace.Create, new[] { MeasureTypes.SimpsonTrace });
                    add(SimpsonAutoTrace.Create, new[] { MeasureTypes.SimpsonAutoTrace });
                    add(MultiSimpsonPath.Create, new[] { MeasureTypes.MultiSimpsonPath });
                    add(VasPlaques.CreateVasPlaque, new[] { MeasureTypes.VasPlaques });
                    add(VasPlaques.VasPlaqueLines.CreateVasPlaqueLine, new[] { MeasureTypes.VasPlaqueLine });
                    add(VasPlaques.VasPlaqueSplitter.CreateVasPlaqueSplitter, new[] { MeasureTypes.VasPlaqueSplitter });
                    add(CFVP.Create, new[] { MeasureTypes.CFVP });
                    add(HeartRate.Create, new[] { MeasureTypes.Hr });
                    add(TwoSV.CreateQpQs, new[] { MeasureTypes.QpQs });
                    add(MultiQpQs.Create, new[] { MeasureTypes.MultiQpQs });
                    add(FlowAreaByVTI.Create, new[] { MeasureTypes.FlowAreaByVTI });
                    add(FlowVolume.Create, new[] { MeasureTypes.FlowVol });
                    add(SV.Create, new[] { MeasureTypes.Sv });
                    // One creator covers DopplerTrace, SemiautoTrace and AutoDopplerTrace.
                    add(DopplerTraceBase.CreateDopplerTraceItem, new[] { MeasureTypes.DopplerTrace, MeasureTypes.SemiautoTrace, MeasureTypes.AutoDopplerTrace });
                    add(SemiManualTrace.Create, new[] { MeasureTypes.SemiManualTrace, MeasureTypes.SemiManualTraceByFlowVol });
                    add(Pisa.Create, new[] { MeasureTypes.PISA });
                    add(PSAD.Create, new[] { MeasureTypes.PSAD });
                    add(Circle.CreateStrain, new[] { MeasureTypes.Strain });
                    add(StrainRatio.Create, new[] { MeasureTypes.StrainRatio });
                    // Assigned only after every add call has run.
                    _creators = creators;
                }
                return _creators;
            }
        }

        /// <summary>
        /// Builds the item the meta's base type names; a base type with no item (the fetal weight
        /// formulas, None) throws.
        /// </summary>
        internal static MeasureItem CreateMeasureItem(ItemMeta meta, IMeasureItem parent)
        {
            Func<ItemMeta, IMeasureItem, MeasureItem> create;
            // A null meta or a null BaseType fails before TryGetValue, which would throw
            // ArgumentNullException for a null key. An unregistered type fails at the lookup
            // itself. All three cases end in the same NotSupportedException.
            if (meta == null || meta.BaseType == null || !Creators.TryGetValue(meta.BaseType, out create))
            {
                // string.Format prints a null argument as empty, so when meta itself is null the
                // message ends with nothing after "base type".
                throw new NotSupportedException(string.Format("No measure item for base type {0}", meta != null ? meta.BaseType : null));
            }

            // The parent is passed through unchanged to the registered creator, and the item it
            // returns goes straight back to the caller.
            return create(meta, parent);
        }
    }
}
