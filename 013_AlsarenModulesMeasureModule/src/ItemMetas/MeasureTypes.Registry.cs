// Written for the build: the static constructor of MeasureTypes, declared nowhere in the sources. The
// pieces hold the base-type fields (built from their ids only), the registers (_baseTypes,
// _disabledBaseTypes, _units), CreateBaseType and one meta creator per kind of item, but nothing that
// fills the registers or gives each type its outputs (from its calculator), formulas, meta creator and
// image modes: that is done here, through the pieces' own CreateBaseType. The fetal weight formulas and
// None name methods, not items, and stay out of the register, like the three types no item or
// application uses (TwoDistanceAverage, SemiAutoNT, ResistivityIndexByPSED).
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Models.Base.Modes;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Primitives.AutoOB;
using Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile;
using Alsaren.Modules.MeasureModule.Primitives.ImtNt;
using Alsaren.Modules.MeasureModule.Primitives.LvStudy;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Models.Base.Measure;
using RectItem = Alsaren.Modules.MeasureModule.Primitives.Rect;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    public static partial class MeasureTypes
    {
        /// <summary>
        /// Runs once, before the first access to any static member of MeasureTypes, and assigns
        /// every base-type field in the order written. If any calculator constructor or
        /// CreateBaseType call below throws, the runtime wraps it in a TypeInitializationException
        /// and every later use of MeasureTypes fails the same way, so one faulty type makes the
        /// whole class unusable.
        /// </summary>
        static MeasureTypes()
        {
            // The register must exist before the first CreateBaseType call below, since those
            // calls are what fill it.
            _baseTypes = new NamedList<BaseType>(null, 160);
            // Starts empty; this constructor adds nothing to it directly.
            _disabledBaseTypes = new NamedList<BaseType>();
            // Units are set before any type is created, so they are already in place for every
            // CreateBaseType call that follows.
            _units = InitializeDefaultUnits();

            // Each of the five mode arrays is built once, and the same instance is passed to every
            // type of that mode set: b to most types, m to TissueTM ones such as MDepth and Slope,
            // pw to the Doppler-only ones, and bPw and mPw to types that span two modes, such as
            // Sv and TimeSpan.
            var b = new[] { ModeTypeEnum.Tissue };
            var m = new[] { ModeTypeEnum.TissueTM };
            var pw = new[] { ModeTypeEnum.Doppler };
            var bPw = new[] { ModeTypeEnum.Tissue, ModeTypeEnum.Doppler };
            var mPw = new[] { ModeTypeEnum.TissueTM, ModeTypeEnum.Doppler };
            // This one calculator instance serves DopplerTrace, SemiautoTrace, AutoDopplerTrace,
            // SemiManualTrace and SemiManualTraceByFlowVol, while every other type gets its own
            // calculator from a new expression; whatever state this object keeps is therefore
            // shared by all five types.
            var doppler = new DopplerTraceBase.DopplerTraceCalBase();
            // Output names shared by AreaPerimeterTwoDistance, AreaPerimeter, HC and AC, which use
            // the overload that takes output names instead of a calculator.
            var area = new[] { "Area", "Perimeter" };

            // Points, lines and angles.
            Depth = CreateBaseType(BaseTypeIds.Depth, new Location.TissueDepthCal(), false, null, b);
            // In this overload the calculator comes second, the flag third, the meta creator
            // fourth and the modes last; Depth and MDepth pass null as meta creator, as do other
            // single-geometry types such as Angle, Distance and Rect.
            MDepth = CreateBaseType(BaseTypeIds.MDepth, new Location.MDepthCal(), false, null, m);
            // Velocity is the only location type with a meta creator and the only one on pw.
            Velocity = CreateBaseType(BaseTypeIds.Velocity, new Location.DopplerVelocityCal(), false, CreateVelocity, pw);
            Angle = CreateBaseType(BaseTypeIds.Angle, new Primitives.Angle.AngleCal(), false, null, b);
            Ray = CreateBaseType(BaseTypeIds.Ray, new Primitives.Ray.RayCal(), false, null, b);
            HipOneRay = CreateBaseType(BaseTypeIds.HipOneRay, new Primitives.HipOneRay.HipOneRayCal(), false, CreateHIP, b);
            HipTwoRay = CreateBaseType(BaseTypeIds.HipTwoRay, new Primitives.HipTwoRay.HipTwoRayCal(), false, CreateHIP, b);
            // HipTwoAngle reuses HipTwoRayCal and CreateHIP and differs from HipTwoRay in the
            // flag, true here; the flag is also true on CurveLength, AreaPerimeter, Volume,
            // Bladder, AbRatio, Stenosis, IMT, NT, OBDistance, GS, HC, AC, MultiSimpsonPath, Ef,
            // ResistivityIndex, SemiManualTrace, SemiManualTraceByFlowVol, MultiQpQs and CFVP, and
            // false on every other type.
            HipTwoAngle = CreateBaseType(BaseTypeIds.HipTwoAngle, new Primitives.HipTwoRay.HipTwoRayCal(), true, CreateHIP, b);
            Distance = CreateBaseType(BaseTypeIds.Distance, new StraightLine.DistanceCal(), false, null, b);
            // VerticalDistance differs from Distance only in its id and its modes, m instead of b;
            // both use DistanceCal with no meta creator.
            VerticalDistance = CreateBaseType(BaseTypeIds.VerticalDistance, new StraightLine.DistanceCal(), false, null, m);
            // TimeSpan is offered in both TissueTM and Doppler modes, like Hr and TeiIndex.
            TimeSpan = CreateBaseType(BaseTypeIds.TimeSpan, new StraightLine.TimeSpanCal(), false, null, mPw);
            Slope = CreateBaseType(BaseTypeIds.Slope, new StraightLine.SlopeCal(), false, null, m);
            // SlopeDoppler has its own calculator on pw, where Slope uses SlopeCal on m.
            SlopeDoppler = CreateBaseType(BaseTypeIds.SlopeDoppler, new StraightLine.SlopeDopplerCal(), false, null, pw);
            Pht = CreateBaseType(BaseTypeIds.Pht, new StraightLine.PhtCal(), false, null, pw);
            DepthToBaseLine = CreateBaseType(BaseTypeIds.DepthToBaseLine, new Primitives.DepthToBaseLine.DistanceToRayCal(), false, CreateDepthToBaseLine, b);
            Bnd = CreateBaseType(BaseTypeIds.Bnd, new Primitives.Bnd.SubtractTowDepthCal(), false, CreateBnd, b);
            CardiacAxis = CreateBaseType(BaseTypeIds.CardiacAxis, new Primitives.CardiacAxis.CardiacAxisCal(), false, null, b);

            // Curves, areas and volumes.
            CurveLengthSpline = CreateBaseType(BaseTypeIds.CurveLengthSpline, new Polyline.CurveLengthCal(), false, null, b);
            // CurveLengthSpline, CurveLengthPolyline and CurveLengthTrace share CurveLengthCal and
            // a null meta creator, so they differ only in id.
            CurveLengthPolyline = CreateBaseType(BaseTypeIds.CurveLengthPolyline, new Polyline.CurveLengthCal(), false, null, b);
            CurveLengthTrace = CreateBaseType(BaseTypeIds.CurveLengthTrace, new Polyline.CurveLengthCal(), false, null, b);
            // CurveLength uses the other overload: the output names come as an array, null follows
            // them, and the flag and meta creator each sit one slot later than in the calculator
            // overload.
            CurveLength = CreateBaseType(BaseTypeIds.CurveLength, new[] { "Distance" }, null, true, CreateCurveLength, b);
            AreaPerimeterEllipse = CreateBaseType(BaseTypeIds.AreaPerimeterEllipse, new Ellipse.AreaPerimeterCal(), false, null, b);
            // The spline, polyline and trace area types share Polyline.AreaPerimeterCal, while
            // AreaPerimeterEllipse has Ellipse.AreaPerimeterCal.
            AreaPerimeterSpline = CreateBaseType(BaseTypeIds.AreaPerimeterSpline, new Polyline.AreaPerimeterCal(), false, null, b);
            AreaPerimeterPolyline = CreateBaseType(BaseTypeIds.AreaPerimeterPolyline, new Polyline.AreaPerimeterCal(), false, null, b);
            AreaPerimeterTrace = CreateBaseType(BaseTypeIds.AreaPerimeterTrace, new Polyline.AreaPerimeterCal(), false, null, b);
            // CreateTwoStraightLine is the meta creator of many types in this constructor, from
            // AreaPerimeterTwoDistance through the ratio, stenosis and cardiac index types to
            // TeiIndex; their ids, outputs and modes are what differ.
            AreaPerimeterTwoDistance = CreateBaseType(BaseTypeIds.AreaPerimeterTwoDistance, area, null, false, CreateTwoStraightLine, b);
            AreaPerimeter = CreateBaseType(BaseTypeIds.AreaPerimeter, area, null, true, CreateAreaPerimeter, b);
            VolumeOneDistance = CreateBaseType(BaseTypeIds.VolumeOneDistance, new StraightLine.VolumeOneDistanceCal(), false, null, b);
            VolumeEllipse = CreateBaseType(BaseTypeIds.VolumeEllipse, new Ellipse.VolumeEllipseCal(), false, null, b);
            VolumeTwoDistance = CreateBaseType(BaseTypeIds.VolumeTwoDistance, new[] { "Volume" }, null, false, CreateTwoStraightLine, b);
            // CreateLWHStraightLine is shared by VolumeThreeDistance, ThreeDistanceMean and
            // ThreeDistanceMax.
            VolumeThreeDistance = CreateBaseType(BaseTypeIds.VolumeThreeDistance, new[] { "Volume" }, null, false, CreateLWHStraightLine, b);
            AreaStraightLine = CreateBaseType(BaseTypeIds.AreaStraightLine, new Primitives.AreaStraightLine.AreaStraightLineCal(), false, CreateAreaStraightLine, b);
            Volume = CreateBaseType(BaseTypeIds.Volume, new[] { "Volume" }, null, true, CreateVolume, b);
            // AutoBladder has its own calculator and CreatAutoBladder; Bladder, with the flag
            // true, names only a Volume output and uses CreatBladder.
            AutoBladder = CreateBaseType(BaseTypeIds.AutoBladder, new Primitives.AutoOB.AutoBladder.AutoBladderCal(), false, CreatAutoBladder, b);
            Bladder = CreateBaseType(BaseTypeIds.Bladder, new[] { "Volume" }, null, true, CreatBladder, b);
            // RectItem is the using alias for the Primitives.Rect namespace: inside this class the
            // bare name Rect binds to this field, so the alias is what reaches RectCal here and
            // AutoDistanceCal and AutoPerimeterCal further down.
            Rect = CreateBaseType(BaseTypeIds.Rect, new RectItem.RectCal(), false, null, b);

            // Ratios and stenoses of two measures.
            AbRatioTwoDepth = CreateBaseType(BaseTypeIds.AbRatioTwoDepth, new AbRatioCal(), false, CreateTwoLocation, b);
            // Every AbRatio type gets its own AbRatioCal instance; they differ in meta creator and
            // modes, for example AbRatioTwoDepth on b against AbRatioTwoVelocity on pw with the
            // same CreateTwoLocation.
            AbRatioTwoVelocity = CreateBaseType(BaseTypeIds.AbRatioTwoVelocity, new AbRatioCal(), false, CreateTwoLocation, pw);
            AbRatioTwoArea = CreateBaseType(BaseTypeIds.AbRatioTwoArea, new AbRatioCal(), false, CreateTwoArea, b);
            AbRatioTwoDistance = CreateBaseType(BaseTypeIds.AbRatioTwoDistance, new AbRatioCal(), false, CreateTwoStraightLine, b);
            AbRatioTwoVerticalDistance = CreateBaseType(BaseTypeIds.AbRatioTwoVerticalDistance, new AbRatioCal(), false, CreateTwoStraightLine, m);
            AbRatioTwoTimeSpan = CreateBaseType(BaseTypeIds.AbRatioTwoTimeSpan, new AbRatioCal(), false, CreateTwoStraightLine, mPw);
            AbRatioTwoSlope = CreateBaseType(BaseTypeIds.AbRatioTwoSlope, new AbRatioCal(), false, CreateTwoStraightLine, m);
            AbRatio = CreateBaseType(BaseTypeIds.AbRatio, new AbRatioCal(), true, CreateAbRatio, b);
            // StenosisCal is shared by the three Stenosis types and by FS further down.
            StenosisTwoArea = CreateBaseType(BaseTypeIds.StenosisTwoArea, new StenosisCal(), false, CreateTwoArea, b);
            StenosisTwoDistance = CreateBaseType(BaseTypeIds.StenosisTwoDistance, new StenosisCal(), false, CreateTwoStraightLine, b);
            StenosisTwoVerticalDistance = CreateBaseType(BaseTypeIds.StenosisTwoVerticalDistance, new StenosisCal(), false, CreateTwoStraightLine, m);
            Stenosis = CreateBaseType(BaseTypeIds.Stenosis, new StenosisCal(), true, CreateStenosis, b);
            // TwoDistanceBase and TwoVerticalDistance give MeasureParam.PlaceholderKey as their
            // only output name and differ only in modes.
            TwoDistanceBase = CreateBaseType(BaseTypeIds.TwoDistanceBase, new[] { MeasureParam.PlaceholderKey }, null, false, CreateTwoStraightLine, b);
            TwoVerticalDistance = CreateBaseType(BaseTypeIds.TwoVerticalDistance, new[] { MeasureParam.PlaceholderKey }, null, false, CreateTwoStraightLine, m);
            ResidualUrine = CreateBaseType(BaseTypeIds.ResidualUrine, new[] { "RUV" }, null, false, CreateTwoStraightLine, b);
            ThreeDistanceMean = CreateBaseType(BaseTypeIds.ThreeDistanceMean, new[] { "Distance" }, null, false, CreateLWHStraightLine, b);
            ThreeDistanceMax = CreateBaseType(BaseTypeIds.ThreeDistanceMax, new[] { "Distance" }, null, false, CreateLWHStraightLine, b);
            PSAD = CreateBaseType(BaseTypeIds.PSAD, new Primitives.PSAD.PSADCal(), false, CreatePsad, b);

            // Traces and IMT/NT.
            ManualTrace = CreateBaseType(BaseTypeIds.ManualTrace, new Primitives.ManualTrace.ManualTraceCal(), false, null, b);
            TwoManualTrace = CreateBaseType(BaseTypeIds.TwoManualTrace, new Primitives.TwoManualTrace.TwoManualTraceCal(), false, CreateIMTManualTrace, b);
            // AutoIMTCal backs AutoIMT, AutoIMTBilateral, SemiAutoIMT and IMT; AutoIMT and
            // SemiAutoIMT also share CreateAutoIMT, so only their ids tell them apart.
            AutoIMT = CreateBaseType(BaseTypeIds.AutoIMT, new Primitives.ImtNt.AutoIMT.AutoIMTCal(), false, CreateAutoIMT, b);
            AutoIMTBilateral = CreateBaseType(BaseTypeIds.AutoIMTBilateral, new Primitives.ImtNt.AutoIMT.AutoIMTCal(), false, CreateAutoIMTBilateral, b);
            SemiAutoIMT = CreateBaseType(BaseTypeIds.SemiAutoIMT, new Primitives.ImtNt.AutoIMT.AutoIMTCal(), false, CreateAutoIMT, b);
            ManualIMT = CreateBaseType(BaseTypeIds.ManualIMT, new StraightLine.ManualIMTCal(), false, CreateManualIMT, b);
            IMT = CreateBaseType(BaseTypeIds.IMT, new Primitives.ImtNt.AutoIMT.AutoIMTCal(), true, CreateIMT, b);
            // CreateSpecialDistance is shared by AutoNT and VasPlaqueLine.
            AutoNT = CreateBaseType(BaseTypeIds.AutoNT, new Primitives.ImtNt.AutoNT.AutoNTCal(), false, CreateSpecialDistance, b);
            NT = CreateBaseType(BaseTypeIds.NT, new[] { "Distance" }, null, true, CreateNT, b);
            // VasPlaqueSplitter takes no meta creator, while VasPlaqueLine and VasPlaques take one
            // each.
            VasPlaqueSplitter = CreateBaseType(BaseTypeIds.VasPlaqueSplitter, new Primitives.VasPlaques.VasPlaqueSplitter.VasPlaqueSplitterCal(), false, null, b);
            VasPlaqueLine = CreateBaseType(BaseTypeIds.VasPlaqueLine, new Primitives.VasPlaques.VasPlaqueLines.VasPlaqueLineCal(), false, CreateSpecialDistance, b);
            VasPlaques = CreateBaseType(BaseTypeIds.VasPlaques, new Primitives.VasPlaques.VasPlaquesCal(), false, CreateVasPlaques, b);
            // Strain uses Circle.StrainCal with no meta creator; StrainRatio has its own
            // calculator and CreateStrainRatio.
            Strain = CreateBaseType(BaseTypeIds.Strain, new Circle.StrainCal(), false, null, b);
            StrainRatio = CreateBaseType(BaseTypeIds.StrainRatio, new Primitives.StrainRatio.StrainRatioCal(), false, CreateStrainRatio, b);

            // Obstetrics.
            Afi = CreateBaseType(BaseTypeIds.Afi, new Primitives.Afi.AfiSumCal(), false, CreateAfi, b);
            // AutoOBDistance and AutoPerimeter reach their calculators through the RectItem alias
            // and take no meta creator.
            AutoOBDistance = CreateBaseType(BaseTypeIds.AutoOBDistance, new RectItem.AutoDistanceCal(), false, null, b);
            AutoPerimeter = CreateBaseType(BaseTypeIds.AutoPerimeter, new RectItem.AutoPerimeterCal(), false, null, b);
            OBDistance = CreateBaseType(BaseTypeIds.OBDistance, new[] { "Distance" }, null, true, CreateOBDistance, b);
            GS = CreateBaseType(BaseTypeIds.GS, new Gs.GsCal(), true, CreateGs, b);
            // HcBpdOfd names a Perimeter output and uses CreateTwoStraightLine, while HC and AC
            // use the shared Area and Perimeter names with their own creators and the flag true.
            HcBpdOfd = CreateBaseType(BaseTypeIds.HcBpdOfd, new[] { "Perimeter" }, null, false, CreateTwoStraightLine, b);
            HC = CreateBaseType(BaseTypeIds.HC, area, null, true, CreateHC, b);
            AC = CreateBaseType(BaseTypeIds.AC, area, null, true, CreateAC, b);
            // The six OBRatio types share AbRatioCal and CreateOBRatio, so they differ only in id.
            OBRatioFLAC = CreateBaseType(BaseTypeIds.OBRatioFLAC, new AbRatioCal(), false, CreateOBRatio, b);
            OBRatioFLHC = CreateBaseType(BaseTypeIds.OBRatioFLHC, new AbRatioCal(), false, CreateOBRatio, b);
            OBRatioHCAC = CreateBaseType(BaseTypeIds.OBRatioHCAC, new AbRatioCal(), false, CreateOBRatio, b);
            OBRatioFLBPD = CreateBaseType(BaseTypeIds.OBRatioFLBPD, new AbRatioCal(), false, CreateOBRatio, b);
            OBRatioBPDOFD = CreateBaseType(BaseTypeIds.OBRatioBPDOFD, new AbRatioCal(), false, CreateOBRatio, b);
            OBRatioTCDAC = CreateBaseType(BaseTypeIds.OBRatioTCDAC, new AbRatioCal(), false, CreateOBRatio, b);

            // Cardiac.
            LvStudy = CreateBaseType(BaseTypeIds.LvStudy, new Primitives.LvStudy.LvStudy.SixLinesCal(), false, CreateLvStudy, b);
            // LvStudyLineSeqments and LvStudyByLineGroup take m, unlike LvStudy on b.
            LvStudyLineSeqments = CreateBaseType(BaseTypeIds.LvStudyLineSeqments, new LvStudyLineSegmentsGroup.DistancesCal(), false, CreateLvStudyLineSeqments, m);
            LvStudyByLineGroup = CreateBaseType(BaseTypeIds.LvStudyByLineGroup, new Primitives.LvStudy.LvStudyByLineGroup.LineGroupCal(), false, CreateLvStudyByLineGroup, m);
            LvSimpleTissue = CreateBaseType(BaseTypeIds.LvSimpleTissue, new LvStudySimple.LvStudySimpleCal(), false, CreateLvSimpleTissue, b);
            // LvSimpleTissueTm repeats LvSimpleTissue's calculator class and meta creator and
            // differs only in id and in modes, m instead of b.
            LvSimpleTissueTm = CreateBaseType(BaseTypeIds.LvSimpleTissueTm, new LvStudySimple.LvStudySimpleCal(), false, CreateLvSimpleTissue, m);
            LvSinglePlane = CreateBaseType(BaseTypeIds.LvSinglePlane, new LvStudySinglePlane.LvSinglePlaneCal(), false, CreateLvSinglePlane, b);
            LvMultiAreaDistacne = CreateBaseType(BaseTypeIds.LvMultiAreaDistacne, new LvStudyMultiAreaDistacne.LvMultiAreaDistacneCal(), false, CreateLvMultiAreaDistacne, b);
            LvSimpson = CreateBaseType(BaseTypeIds.LvSimpson, new LvStudySimpson.LvSimpsonCal(), false, CreateLvSimpson, b);
            LvSingleSimpson = CreateBaseType(BaseTypeIds.LvSingleSimpson, new LvStudySingleSimpson.LvSingleSimpsonCal(), false, CreateLvSingleSimpson, b);
            // SimpsonPath, SimpsonTrace and SimpsonAutoTrace share SimpsonPathCal and
            // CreateSimpsonPath, so only their ids differ; MultiSimpsonPath uses the same
            // calculator class with its own creator.
            SimpsonPath = CreateBaseType(BaseTypeIds.SimpsonPath, new Primitives.LvStudy.SimpsonPath.SimpsonPathCal(), false, CreateSimpsonPath, b);
            SimpsonTrace = CreateBaseType(BaseTypeIds.SimpsonTrace, new Primitives.LvStudy.SimpsonPath.SimpsonPathCal(), false, CreateSimpsonPath, b);
            SimpsonAutoTrace = CreateBaseType(BaseTypeIds.SimpsonAutoTrace, new Primitives.LvStudy.SimpsonPath.SimpsonPathCal(), false, CreateSimpsonPath, b);
            // The lambda discards its argument so the parameterless CreateMultiSimpsonPath fits
            // the one-argument meta-creator slot that every other creator here fills directly.
            MultiSimpsonPath = CreateBaseType(BaseTypeIds.MultiSimpsonPath, new Primitives.LvStudy.SimpsonPath.SimpsonPathCal(), true, x => CreateMultiSimpsonPath(), b);
            // EfCube and EfTeich name only an EF output and share CreateTwoStraightLine and m, so
            // they differ only in id; Ef below has EfCal, CreateEf and the flag true.
            EfCube = CreateBaseType(BaseTypeIds.EfCube, new[] { "EF" }, null, false, CreateTwoStraightLine, m);
            EfTeich = CreateBaseType(BaseTypeIds.EfTeich, new[] { "EF" }, null, false, CreateTwoStraightLine, m);
            Ef = CreateBaseType(BaseTypeIds.Ef, new Primitives.MultiMethod.Ef.EfCal(), true, CreateEf, m);
            IvsThck = CreateBaseType(BaseTypeIds.IvsThck, new[] { "%IVS" }, null, false, CreateTwoStraightLine, b);
            MVcf = CreateBaseType(BaseTypeIds.MVcf, new[] { "MVcf" }, null, false, CreateTwoStraightLine, m);
            FS = CreateBaseType(BaseTypeIds.FS, new StenosisCal(), false, CreateTwoStraightLine, b);
            // TeiIndex spans TissueTM and Doppler, as TimeSpan and Hr do.
            TeiIndex = CreateBaseType(BaseTypeIds.TeiIndex, new[] { "Tei Index" }, null, false, CreateTwoStraightLine, mPw);

            // Doppler.
            ResistivityIndexTwoLocationByEd = CreateBaseType(BaseTypeIds.ResistivityIndexTwoLocationByEd, new[] { "RI" }, null, false, CreateTwoLocation, pw);
            // The two ResistivityIndexTwoLocation types name only an RI output and share
            // CreateTwoLocation and pw; ResistivityIndex has the flag true and
            // CreateResistivityIndex.
            ResistivityIndexTwoLocationByMd = CreateBaseType(BaseTypeIds.ResistivityIndexTwoLocationByMd, new[] { "RI" }, null, false, CreateTwoLocation, pw);
            ResistivityIndex = CreateBaseType(BaseTypeIds.ResistivityIndex, new[] { "RI" }, null, true, CreateResistivityIndex, pw);
            MaxPgTwoLocation = CreateBaseType(BaseTypeIds.MaxPgTwoLocation, new[] { "Max PG" }, null, false, CreateTwoLocation, pw);
            Hr = CreateBaseType(BaseTypeIds.Hr, new Primitives.HeartRate.HeartRateCalculator(), false, CreateHR, mPw);
            // These five trace types pass the same doppler instance and share CreateDopplerTrace;
            // the two SemiManual ones differ from the rest only in the flag, true.
            DopplerTrace = CreateBaseType(BaseTypeIds.DopplerTrace, doppler, false, CreateDopplerTrace, pw);
            SemiautoTrace = CreateBaseType(BaseTypeIds.SemiautoTrace, doppler, false, CreateDopplerTrace, pw);
            AutoDopplerTrace = CreateBaseType(BaseTypeIds.AutoDopplerTrace, doppler, false, CreateDopplerTrace, pw);
            SemiManualTrace = CreateBaseType(BaseTypeIds.SemiManualTrace, doppler, true, CreateDopplerTrace, pw);
            SemiManualTraceByFlowVol = CreateBaseType(BaseTypeIds.SemiManualTraceByFlowVol, doppler, true, CreateDopplerTrace, pw);
            // Sv through PISA run in both Tissue and Doppler, each with its own creator; QpQs and
            // MultiQpQs share the AbRatioCal class.
            Sv = CreateBaseType(BaseTypeIds.Sv, new Primitives.SV.SVCal(), false, CreateSv, bPw);
            QpQs = CreateBaseType(BaseTypeIds.QpQs, new AbRatioCal(), false, CreateQpQs, bPw);
            MultiQpQs = CreateBaseType(BaseTypeIds.MultiQpQs, new AbRatioCal(), true, CreateMultiQpQs, bPw);
            FlowAreaByVTI = CreateBaseType(BaseTypeIds.FlowAreaByVTI, new Primitives.FlowAreaByVTI.FlowAreaByVtiCal(), false, CreateFlowAreaByVTI, bPw);
            FlowVol = CreateBaseType(BaseTypeIds.FlowVol, new FlowVolume.FlowVolumeCal(), false, CreateFlowVol, bPw);
            PISA = CreateBaseType(BaseTypeIds.PISA, new Pisa.PisaCal(), false, CreatePisa, bPw);
            // FlowVelocity takes no meta creator, while FlowVelocityProfile has
            // CreateFlowVelocityProfile; both are on b.
            FlowVelocity = CreateBaseType(BaseTypeIds.FlowVelocity, new FlowVelocityLocation.FlowVelocityCal(), false, null, b);
            FlowVelocityProfile = CreateBaseType(BaseTypeIds.FlowVelocityProfile, new FlowVelocityProfileLine.VelocityProfileCal(), false, CreateFlowVelocityProfile, b);
            // CFVP is the last type made and names only a CFVP output, with the flag true.
            CFVP = CreateBaseType(BaseTypeIds.CFVP, new[] { "CFVP" }, null, true, CreateCFVP, b);

            // Called only after every field above is assigned; called earlier, it would run while
            // the later fields were still null.
            UpdateOptionalBaseTypes();
        }
    }
}
