/*
 * Declares the fixed set of measurement base types as shared static BaseType instances, some of
 * them composites built from child types, and builds default configuration trees for several of
 * them. The private Create helpers return MeasureMetaSection trees: a parent section for a base
 * type holding child method sections, with key/value argument lists for the section, its method
 * and each output, all handed to CreateItemMetaSection or CreateItemMetaSectionFull. Helpers nest:
 * CreateMultiQpQs calls CreateQpQs, which calls CreateSV twice; CreateVolume calls
 * CreateAreaStraightLine twice; every Doppler trace builder here ends in CreateDopplerTraceMeta.
 * The composite fields read their children during static initialization, so children are declared
 * above them.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Adorners.DopplerTraces;
using Alsaren.Modules.MeasureModule.Primitives;
using System;
using System.Globalization;
using Alsaren.Models.Base.Measure;

namespace Alsaren.Modules.MeasureModule.ItemMetas {
    public static partial class MeasureTypes {
        #region Sets

        /// <summary>
        /// Each simple type wraps one id from BaseTypeIds; the builders below choose their branch
        /// by comparing an incoming BaseType against these fields with ==.
        /// </summary>
        public static readonly BaseType Depth
            = new BaseType(BaseTypeIds.Depth);

        public static readonly BaseType MDepth
            = new BaseType(BaseTypeIds.MDepth);
        
        public static readonly BaseType Velocity
            = new BaseType(BaseTypeIds.Velocity);

        public static readonly BaseType Angle
            = new BaseType(BaseTypeIds.Angle);

        public static readonly BaseType HipTwoAngle
            = new BaseType(BaseTypeIds.HipTwoAngle);

        public static readonly BaseType HipOneRay
            = new BaseType(BaseTypeIds.HipOneRay);

        public static readonly BaseType HipTwoRay
            = new BaseType(BaseTypeIds.HipTwoRay);

        public static readonly BaseType Ray
            = new BaseType(BaseTypeIds.Ray);

        public static readonly BaseType Distance
            = new BaseType(BaseTypeIds.Distance);

        public static readonly BaseType CurveLengthSpline = 
            new BaseType(BaseTypeIds.CurveLengthSpline);

        public static readonly BaseType CurveLengthPolyline = 
            new BaseType(BaseTypeIds.CurveLengthPolyline);

        public static readonly BaseType CurveLengthTrace = 
            new BaseType(BaseTypeIds.CurveLengthTrace);

        /// <summary>
        /// Composite type: the children after the id go to the constructor. C# runs static field
        /// initializers in textual order, so each child must stay declared above its composite; a
        /// child declared below would still be null when read here.
        /// </summary>
        public static readonly BaseType CurveLength
            = new BaseType(BaseTypeIds.CurveLength, CurveLengthSpline, CurveLengthPolyline, CurveLengthTrace);

        public static readonly BaseType VerticalDistance
            = new BaseType(BaseTypeIds.VerticalDistance);

        public static readonly BaseType DepthToBaseLine
            = new BaseType(BaseTypeIds.DepthToBaseLine);

        public static readonly BaseType AreaPerimeterEllipse
            = new BaseType(BaseTypeIds.AreaPerimeterEllipse);

        public static readonly BaseType AreaPerimeterSpline
            = new BaseType(BaseTypeIds.AreaPerimeterSpline);

        public static readonly BaseType AreaPerimeterPolyline
            = new BaseType(BaseTypeIds.AreaPerimeterPolyline);

        public static readonly BaseType AreaPerimeterTrace
            = new BaseType(BaseTypeIds.AreaPerimeterTrace);

        public static readonly BaseType AreaPerimeterTwoDistance
            = new BaseType(BaseTypeIds.AreaPerimeterTwoDistance);

        /// <summary>
        /// Groups five area/perimeter drawing methods; CreateAreaPerimeter gives each one a child
        /// section under the ids LW, Ellipse, Polygon, Spline and Trace.
        /// </summary>
        public static readonly BaseType AreaPerimeter = new BaseType(BaseTypeIds.AreaPerimeter,
                    AreaPerimeterEllipse, AreaPerimeterPolyline,
                    AreaPerimeterSpline, AreaPerimeterTrace,
                    AreaPerimeterTwoDistance);

        public static readonly BaseType Pht
            = new BaseType(BaseTypeIds.Pht);

        public static readonly BaseType VolumeOneDistance
            = new BaseType(BaseTypeIds.VolumeOneDistance);

        public static readonly BaseType VolumeEllipse
            = new BaseType(BaseTypeIds.VolumeEllipse);

        public static readonly BaseType VolumeTwoDistance
            = new BaseType(BaseTypeIds.VolumeTwoDistance);

        public static readonly BaseType VolumeThreeDistance
            = new BaseType(BaseTypeIds.VolumeThreeDistance);

        /// <summary>
        /// Besides being a child of Volume, this type is the base type of both the Ellipse&amp;H
        /// and the Trace&amp;H sections built in CreateVolume, which tell them apart only by id.
        /// </summary>
        public static readonly BaseType AreaStraightLine 
            = new BaseType(BaseTypeIds.AreaStraightLine);

        /// <summary>
        /// Lists the five volume methods; CreateVolume builds a child section for each and two for
        /// AreaStraightLine.
        /// </summary>
        public static readonly BaseType Volume =
                    new BaseType(BaseTypeIds.Volume, VolumeOneDistance,
                        VolumeEllipse, VolumeTwoDistance,
                        VolumeThreeDistance, AreaStraightLine);

        public static readonly BaseType AutoBladder
            = new BaseType(BaseTypeIds.AutoBladder);

        public static readonly BaseType Bladder
            = new BaseType(BaseTypeIds.Bladder);

        public static readonly BaseType AbRatioTwoDepth
            = new BaseType(BaseTypeIds.AbRatioTwoDepth);

        public static readonly BaseType AbRatioTwoVelocity
            = new BaseType(BaseTypeIds.AbRatioTwoVelocity);

        public static readonly BaseType AbRatioTwoArea
            = new BaseType(BaseTypeIds.AbRatioTwoArea);

        public static readonly BaseType AbRatioTwoDistance
            = new BaseType(BaseTypeIds.AbRatioTwoDistance);

        public static readonly BaseType AbRatioTwoVerticalDistance
            = new BaseType(BaseTypeIds.AbRatioTwoVerticalDistance);

        public static readonly BaseType AbRatioTwoTimeSpan
            = new BaseType(BaseTypeIds.AbRatioTwoTimeSpan);

        public static readonly BaseType AbRatioTwoSlope
            = new BaseType(BaseTypeIds.AbRatioTwoSlope);

        /// <summary>
        /// Composite of the seven two-measurement ratio variants declared just above.
        /// </summary>
        public static readonly BaseType AbRatio
            = new BaseType(BaseTypeIds.AbRatio,
                AbRatioTwoDepth,
                AbRatioTwoVelocity,
                AbRatioTwoArea,
                AbRatioTwoDistance,
                AbRatioTwoVerticalDistance,
                AbRatioTwoTimeSpan,
                AbRatioTwoSlope);

        public static readonly BaseType StenosisTwoArea
            = new BaseType(BaseTypeIds.StenosisTwoArea);

        public static readonly BaseType StenosisTwoDistance
            = new BaseType(BaseTypeIds.StenosisTwoDistance);

        public static readonly BaseType StenosisTwoVerticalDistance
                = new BaseType(BaseTypeIds.StenosisTwoVerticalDistance);
        /// <summary>
        /// Children are handed over in the order area, vertical distance, distance, which differs
        /// from their declaration order above.
        /// </summary>
        public static readonly BaseType Stenosis
            = new BaseType(BaseTypeIds.Stenosis,
                StenosisTwoArea,
                StenosisTwoVerticalDistance,
                StenosisTwoDistance);
        
        public static readonly BaseType ManualTrace
            = new BaseType(BaseTypeIds.ManualTrace);

        public static readonly BaseType TwoManualTrace
            = new BaseType(BaseTypeIds.TwoManualTrace);

        public static readonly BaseType AutoIMT =
            new BaseType(BaseTypeIds.AutoIMT);

        public static readonly BaseType AutoIMTBilateral
            = new BaseType(BaseTypeIds.AutoIMTBilateral);

        public static readonly BaseType SemiAutoIMT =
            new BaseType(BaseTypeIds.SemiAutoIMT);

        public static readonly BaseType ManualIMT =
            new BaseType(BaseTypeIds.ManualIMT);

        /// <summary>
        /// AutoIMTBilateral is declared second but passed last; the constructor receives the
        /// children in the order written here.
        /// </summary>
        public static readonly BaseType IMT =
            new BaseType(BaseTypeIds.IMT,
                AutoIMT,
                SemiAutoIMT,
                ManualIMT,
                AutoIMTBilateral);
        
        public static readonly BaseType AutoNT =
            new BaseType(BaseTypeIds.AutoNT);

        public static readonly BaseType SemiAutoNT =
            new BaseType(BaseTypeIds.SemiAutoNT);

        /// <summary>
        /// NT holds its automatic and semi-automatic variants as children.
        /// </summary>
        public static readonly BaseType NT =
            new BaseType(BaseTypeIds.NT, AutoNT, SemiAutoNT);

        public static readonly BaseType Bnd
            = new BaseType(BaseTypeIds.Bnd);

        public static readonly BaseType HcBpdOfd
            = new BaseType(BaseTypeIds.HcBpdOfd);

        public static readonly BaseType Afi
            = new BaseType(BaseTypeIds.Afi);

        public static readonly BaseType AutoOBDistance
            = new BaseType(BaseTypeIds.AutoOBDistance);

        public static readonly BaseType AutoPerimeter
            = new BaseType(BaseTypeIds.AutoPerimeter);

        /// <summary>
        /// AutoPerimeter is a child of OBDistance, HC and AC alike: all three composites reference
        /// this one shared instance.
        /// </summary>
        public static readonly BaseType OBDistance
            = new BaseType(BaseTypeIds.OBDistance, AutoOBDistance, AutoPerimeter);

        public static readonly BaseType GS
            = new BaseType(BaseTypeIds.GS);

        /// <summary>
        /// HC and AC each take AutoPerimeter as their only child.
        /// </summary>
        public static readonly BaseType HC
            = new BaseType(BaseTypeIds.HC, AutoPerimeter);

        public static readonly BaseType AC
            = new BaseType(BaseTypeIds.AC, AutoPerimeter);

        public static readonly BaseType OBRatioFLAC =
            new BaseType(BaseTypeIds.OBRatioFLAC);

        public static readonly BaseType OBRatioFLHC =
            new BaseType(BaseTypeIds.OBRatioFLHC);

        public static readonly BaseType OBRatioHCAC =
            new BaseType(BaseTypeIds.OBRatioHCAC);

        public static readonly BaseType OBRatioFLBPD =
            new BaseType(BaseTypeIds.OBRatioFLBPD);

        public static readonly BaseType OBRatioBPDOFD =
            new BaseType(BaseTypeIds.OBRatioBPDOFD);

        public static readonly BaseType OBRatioTCDAC =
            new BaseType(BaseTypeIds.OBRatioTCDAC);

        #region 一次法轴面积粘连之类的指标
        public static readonly BaseType CardiacAxis
            = new BaseType(BaseTypeIds.CardiacAxis);

        public static readonly BaseType LvStudy
            = new BaseType(BaseTypeIds.LvStudy);

        public static readonly BaseType
            LvStudyLineSeqments = new BaseType(BaseTypeIds.LvStudyLineSeqments);

        public static readonly BaseType
            LvStudyByLineGroup = new BaseType(BaseTypeIds.LvStudyByLineGroup);

        public static readonly BaseType LvSimpleTissue
            = new BaseType(BaseTypeIds.LvSimpleTissue);

        public static readonly BaseType LvSimpleTissueTm
            = new BaseType(BaseTypeIds.LvSimpleTissueTm);

        public static readonly BaseType LvSinglePlane
            = new BaseType(BaseTypeIds.LvSinglePlane);

        public static readonly BaseType LvMultiAreaDistacne
            = new BaseType(BaseTypeIds.LvMultiAreaDistacne);

        public static readonly BaseType LvSimpson
            = new BaseType(BaseTypeIds.LvSimpson);

        public static readonly BaseType LvSingleSimpson
            = new BaseType(BaseTypeIds.LvSingleSimpson);

        public static readonly BaseType SimpsonPath
            = new BaseType(BaseTypeIds.SimpsonPath);

        public static readonly BaseType SimpsonTrace
            = new BaseType(BaseTypeIds.SimpsonTrace);

        public static readonly BaseType SimpsonAutoTrace
            = new BaseType(BaseTypeIds.SimpsonAutoTrace);

        public static readonly BaseType MultiSimpsonPath
            = new BaseType(BaseTypeIds.MultiSimpsonPath);
        #endregion

        /// <summary>
        /// Inside MeasureTypes this field hides System.TimeSpan brought in by the using directive,
        /// so code in this class that needs the system type must write System.TimeSpan.
        /// </summary>
        public static readonly BaseType TimeSpan
            = new BaseType(BaseTypeIds.TimeSpan);

        public static readonly BaseType Slope
            = new BaseType(BaseTypeIds.Slope);

        public static readonly BaseType SlopeDoppler
            = new BaseType(BaseTypeIds.SlopeDoppler);

        public static readonly BaseType TwoDistanceBase
            = new BaseType(BaseTypeIds.TwoDistanceBase);

        public static readonly BaseType TwoVerticalDistance
            = new BaseType(BaseTypeIds.TwoVerticalDistance);

        public static readonly BaseType ResidualUrine
            = new BaseType(BaseTypeIds.ResidualUrine);
        //左室收缩功能测量指标
        public static readonly BaseType EfCube
            = new BaseType(BaseTypeIds.EfCube);

        public static readonly BaseType EfTeich
            = new BaseType(BaseTypeIds.EfTeich);

        public static readonly BaseType IvsThck
            = new BaseType(BaseTypeIds.IvsThck);

        public static readonly BaseType TwoDistanceAverage
            = new BaseType(BaseTypeIds.TwoDistanceAverage);

        public static readonly BaseType MVcf
            = new BaseType(BaseTypeIds.MVcf);

        public static readonly BaseType Ef
            = new BaseType(BaseTypeIds.Ef);

        public static readonly BaseType FS
            = new BaseType(BaseTypeIds.FS);

        public static readonly BaseType ThreeDistanceMean
            = new BaseType(BaseTypeIds.ThreeDistanceMean);

        public static readonly BaseType ThreeDistanceMax
            = new BaseType(BaseTypeIds.ThreeDistanceMax);

        public static readonly BaseType VasPlaqueSplitter
            = new BaseType(BaseTypeIds.VasPlaqueSplitter);

        public static readonly BaseType VasPlaqueLine
            = new BaseType(BaseTypeIds.VasPlaqueLine);

        public static readonly BaseType VasPlaques
            = new BaseType(BaseTypeIds.VasPlaques);

        public static readonly BaseType PSAD 
            = new BaseType(BaseTypeIds.PSAD);

        public static readonly BaseType FlowVelocity 
            = new BaseType(BaseTypeIds.FlowVelocity);

        public static readonly BaseType FlowVelocityProfile
            = new BaseType(BaseTypeIds.FlowVelocityProfile);

        public static readonly BaseType CFVP 
            = new BaseType(BaseTypeIds.CFVP);

        #region 胎儿EFW
        /// <summary>
        /// 根据所有公式算出来的结果集
        /// </summary>
        public static readonly BaseType Efw
            = new BaseType(BaseTypeIds.Efw);

        public static readonly BaseType EfwByHadlock1
            = new BaseType(BaseTypeIds.EfwByHadlock1);

        public static readonly BaseType EfwByHadlock2
            = new BaseType(BaseTypeIds.EfwByHadlock2);

        public static readonly BaseType EfwByHadlock3
            = new BaseType(BaseTypeIds.EfwByHadlock3);

        public static readonly BaseType EfwByHadlock4
            = new BaseType(BaseTypeIds.EfwByHadlock4);

        public static readonly BaseType EfwByHadlock5
            = new BaseType(BaseTypeIds.EfwByHadlock5);

        public static readonly BaseType EfwByCampbell
            = new BaseType(BaseTypeIds.EfwByCampbell);

        public static readonly BaseType EfwByShepard
            = new BaseType(BaseTypeIds.EfwByShepard);

        public static readonly BaseType EfwByShepard_Warsof
            = new BaseType(BaseTypeIds.EfwByShepard_Warsof);

        public static readonly BaseType EfwByMerz1
            = new BaseType(BaseTypeIds.EfwByMerz1);

        public static readonly BaseType EfwByMerz2
            = new BaseType(BaseTypeIds.EfwByMerz2);

        public static readonly BaseType EfwByHansmann1
            = new BaseType(BaseTypeIds.EfwByHansmann1);

        public static readonly BaseType EfwByHansmann2
            = new BaseType(BaseTypeIds.EfwByHansmann2);

        public static readonly BaseType EfwByShinozuka1
            = new BaseType(BaseTypeIds.EfwByShinozuka1);

        public static readonly BaseType EfwByShinozuka2
            = new BaseType(BaseTypeIds.EfwByShinozuka2);

        public static readonly BaseType EfwByShinozuka3
            = new BaseType(BaseTypeIds.EfwByShinozuka3);

        public static readonly BaseType EfwByTokyo
            = new BaseType(BaseTypeIds.EfwByTokyo);

        public static readonly BaseType EfwByOsaka
            = new BaseType(BaseTypeIds.EfwByOsaka);

        public static readonly BaseType EfwByRichards_Berkowitz
            = new BaseType(BaseTypeIds.EfwByRichards_Berkowitz);

        public static readonly BaseType EfwByJSUM
            = new BaseType(BaseTypeIds.EfwByJSUM);
        #endregion

        #region 多普勒测量

        public static readonly BaseType ResistivityIndexTwoLocationByEd
            = new BaseType(BaseTypeIds.ResistivityIndexTwoLocationByEd);

        public static readonly BaseType ResistivityIndexTwoLocationByMd
            = new BaseType(BaseTypeIds.ResistivityIndexTwoLocationByMd);

        public static readonly BaseType ResistivityIndexByPSED
            = new BaseType(BaseTypeIds.ResistivityIndexByPSED);

        public static readonly BaseType MaxPgTwoLocation
            = new BaseType(BaseTypeIds.MaxPgTwoLocation);

        public static readonly BaseType TeiIndex
            = new BaseType(BaseTypeIds.TeiIndex);

        public static readonly BaseType Hr
            = new BaseType(BaseTypeIds.Hr);

        /// <summary>
        /// Default output list that CreateDopplerTraceMeta offers on top-level trace sections.
        /// CreateSv repeats the same twelve names inline, in the same order, to disable each of
        /// them, so a name added to one list does not reach the other.
        /// </summary>
        static readonly string[] DefaultDopplerTraceWorkingOutputs = { "PS", "ED", "MD", "HR",
            "Acceleration", "AT", "PS/ED", "ED/PS", "PI", "PI(MD)", "RI", "RI(MD)" };

        #region LvOut

        /// <summary>
        /// Used both directly and as the base type of the two nested variants that CreateMultiQpQs
        /// builds.
        /// </summary>
        public static readonly BaseType QpQs
            = new BaseType(BaseTypeIds.QpQs);

        public static readonly BaseType MultiQpQs
            = new BaseType(BaseTypeIds.MultiQpQs);

        public static readonly BaseType FlowAreaByVTI
            = new BaseType(BaseTypeIds.FlowAreaByVTI);
        #endregion
        #region 主动脉流出道FF

        public static readonly BaseType ResistivityIndex
            = new BaseType(BaseTypeIds.ResistivityIndex);

        public static readonly BaseType FlowVol
            = new BaseType(BaseTypeIds.FlowVol);
        #endregion

        public static readonly BaseType Sv =
            new BaseType(BaseTypeIds.Sv);
        #region Trace相关

        /// <summary>
        /// DopplerTrace, SemiautoTrace, AutoDopplerTrace, SemiManualTrace and
        /// SemiManualTraceByFlowVol are the only types CreateDopplerTrace accepts; the first three
        /// also serve as the Manual, Semiauto and Auto child methods of the last two.
        /// </summary>
        public static readonly BaseType DopplerTrace
            = new BaseType(BaseTypeIds.DopplerTrace);

        public static readonly BaseType SemiautoTrace
            = new BaseType(BaseTypeIds.SemiautoTrace);

        public static readonly BaseType AutoDopplerTrace
            = new BaseType(BaseTypeIds.AutoDopplerTrace);

        public static readonly BaseType SemiManualTrace
            = new BaseType(BaseTypeIds.SemiManualTrace);

        /// <summary>
        /// Used as the trace step of FlowVol; unlike the three basic trace types it gets no
        /// trace-mode arguments of its own in CreateDopplerTraceMeta.
        /// </summary>
        public static readonly BaseType SemiManualTraceByFlowVol
            = new BaseType(BaseTypeIds.SemiManualTraceByFlowVol);
        #endregion

        #region PISA
        public static readonly BaseType PISA =
            new BaseType(BaseTypeIds.PISA);

        #endregion

        #region Other
        public static readonly BaseType Strain =
            new BaseType(BaseTypeIds.Strain);

        public static readonly BaseType StrainRatio =
            new BaseType(BaseTypeIds.StrainRatio);
        #endregion

        #endregion

        #endregion

        #region MessageTypes

        public static readonly BaseType Rect
            = new BaseType(BaseTypeIds.Rect);

        /// <summary>
        /// Rect and None sit under MessageTypes but are built the same way as the measurement
        /// types.
        /// </summary>
        public static readonly BaseType None
            = new BaseType(BaseTypeIds.None);
        #endregion

        /// <summary>
        /// These statics are readonly, so they can be assigned only in a field initializer or the
        /// static constructor of MeasureTypes; none of the Create helpers shown here reads or
        /// writes them.
        /// </summary>
        private static readonly NamedList<BaseType> _baseTypes;

        private static readonly NamedList<BaseType> _disabledBaseTypes;

        /// <summary>
        /// A Dictionary with string keys and no comparer argument uses the default ordinal
        /// comparer, so unit keys are case-sensitive.
        /// </summary>
        private static readonly Dictionary<string, Unit> _units;

        #region Canned
        /// <summary>
        /// Builds the AreaPerimeter tree: one child per drawing method, each created with the flag
        /// true and no nested sections. LW gets the description L&amp;W; the other four children
        /// pass a null description.
        /// </summary>
        private static MeasureMetaSection CreateAreaPerimeter(BaseType baseType) {
            List<MeasureMetaSection> sections = new List<MeasureMetaSection>() {
                CreateItemMetaSection(AreaPerimeterTwoDistance, "LW", "L&W", true, null, null),
                CreateItemMetaSection(AreaPerimeterEllipse, "Ellipse", null, true, null, null),
                CreateItemMetaSection(AreaPerimeterPolyline, "Polygon", null, true, null, null),
                CreateItemMetaSection(AreaPerimeterSpline, "Spline", null, true, null, null),
                CreateItemMetaSection(AreaPerimeterTrace, "Trace", null, true, null, null)
            };

            // The parent gets the flag false and the five children; its last argument, Trace,
            // matches the id of the trace child.
            return CreateItemMetaSection(baseType, null, null, false, sections, "Trace");
        }

        /// <summary>
        /// Builds one stroke-volume subsection: a Distance keyed SV.ItemDiamKey and a
        /// SemiManualTrace keyed SV.ItemTraceKey, each labelled with the caller's text. CreateQpQs
        /// calls it once for Qp and once for Qs.
        /// </summary>
        private static MeasureMetaSection CreateSV(string id, string description, 
                    string diam, string vti) {
            var methodSections = new List<MeasureMetaSection>{
                CreateItemMetaSection(Distance, SV.ItemDiamKey, diam, true, null, null),
                CreateItemMetaSection(SemiManualTrace, SV.ItemTraceKey, vti, true, null, null)
            };

            // The Sv section is created first and the two method sections are appended with
            // AddRange instead of being passed as its child list.
            var section = CreateItemMetaSection(Sv, id, description, true, null, null, "SV");
            // AddRange shows MeasureMetaSection is itself a collection of sections, so children
            // live inside the section object.
            section.AddRange(methodSections);
            return section;
        }

        private static MeasureMetaSection CreateQpQs(BaseType baseType) {
            // Default pair: a null id, so the full overload gets the flag true, with RVOT feeding
            // Qp and LVOT feeding Qs.
            return CreateQpQs(baseType, null, "RVOT", "LVOT");
        }

        private static MeasureMetaSection CreateQpQs(BaseType baseType, string id, 
                string qp, string qs) {            
            // Labels come from concatenation: with qp RVOT, the Qp subsection, keyed TwoSV.QpKey,
            // gets the descriptions RVOT Diam and RVOT VTI.
            var methodSections = new List<MeasureMetaSection>{
                CreateSV(TwoSV.QpKey, "Qp", qp + " Diam", qp + " VTI"),
                CreateSV(TwoSV.QsKey, "Qs", qs + " Diam", qs + " VTI")
            };

            // The flag is string.IsNullOrEmpty(id): true for the plain QpQs built with a null id,
            // false for each named variant nested inside MultiQpQs.
            return CreateItemMetaSectionFull(baseType, id, null, string.IsNullOrEmpty(id), null, null, methodSections);
        }

        private static MeasureMetaSection CreateMultiQpQs(BaseType baseType) {            
            // Both variants use the QpQs base type and differ only by id and labels: RVOT/LVOT,
            // and Pulmonic/Systemic.
            var methodSections = new List<MeasureMetaSection>{
                CreateQpQs(QpQs, "RVOT/LVOT", "RVOT", "LVOT"),
                CreateQpQs(QpQs, "Pulmonic/Systemic", "Pulmonic", "Systemic")
            };

            // The parent gets the flag false, the two variants as children and a null last
            // argument.
            return CreateItemMetaSection(baseType, null, null, false, methodSections, null);
        }

        /// <summary>
        /// Builds a Sv tree whose trace step is a SemiManualTrace configured directly through
        /// CreateItemMetaSectionFull rather than CreateDopplerTraceMeta, so it carries no
        /// trace-mode, direction or heart-cycle arguments.
        /// </summary>
        private static MeasureMetaSection CreateSv(BaseType baseType) {
            // Section arguments: description VTI, Semiauto and Manual as available methods, and no
            // valid heart cycle required, stored as the invariant text False.
            var sectionArgs = new List<KeyValuePair<string,string>>{
                new KeyValuePair<string, string>(MeasureParam.DescriptionKey, "VTI"),
                CreateAvailableArg(MeasureParam.AvailableMethodsKey, new []{"Semiauto", "Manual"}),
                new KeyValuePair<string, string>(MeasureParam.ValidHeartCycleNeededKey, false.ToString(CultureInfo.InvariantCulture))
            };

            // The method arguments offer VTI as the only output.
            var methodArgsDict = new List<KeyValuePair<string,string>>{
                CreateAvailableArg(MeasureParam.OutputsKey, new[] { "VTI" })
            };

            var outputArgsDict = new Dictionary<string, List<KeyValuePair<string, string>>>();           
            // The placeholder output gets CreatePlaceHoldArg(false) together with IsEnabled set to
            // False.
            outputArgsDict[MeasureParam.PlaceholderKey] = 
                new List<KeyValuePair<string, string>>() { CreatePlaceHoldArg(false),
                    new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, false.ToString(CultureInfo.InvariantCulture)) 
            };
            // VTI is marked indispensable with the invariant text True.
            outputArgsDict["VTI"] = new List<KeyValuePair<string, string>>() {
                new KeyValuePair<string,string>(MeasureParam.IndispensableKey, true.ToString(CultureInfo.InvariantCulture)) 
            };
            // Every other Doppler output is switched off one by one with IsEnabled False.
            foreach (string output in new string[] { "PS", "ED", "MD", "HR", 
                "Acceleration", "AT", "PS/ED", "ED/PS", "PI", "PI(MD)", "RI", "RI(MD)" }) {
                outputArgsDict[output] = new List<KeyValuePair<string,string>>() {
                    new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, false.ToString(CultureInfo.InvariantCulture))
                };
            }

            // Child order is diameter first, then trace; the Distance child gets the flag true and
            // only a description, while the trace child gets false plus the three argument sets
            // built above.
            var methods = new List<MeasureMetaSection> {
                CreateItemMetaSectionFull(Distance, SV.ItemDiamKey, new List<KeyValuePair<string,string>>() {
                    new KeyValuePair<string, string>(MeasureParam.DescriptionKey, SV.ItemDiamKey)
                }, true, null, null, null), 
                CreateItemMetaSectionFull(SemiManualTrace, SV.ItemTraceKey, sectionArgs, false, methodArgsDict,
                    outputArgsDict, null)
            };

            // The parent passes null section, method and output arguments, so all configuration
            // sits on its two children.
            return CreateItemMetaSectionFull(baseType, null, null, true, null, null, methods);
        }

        private static MeasureMetaSection CreateFlowAreaByVTI(BaseType baseType) {
            // Three children: an outflow-tract diameter and two SemiManualTrace sections limited
            // to VTI. The keys are fully qualified because inside MeasureTypes the name
            // FlowAreaByVTI resolves to the BaseType field, not to the primitive type that defines
            // the keys.
            var methods = new List<MeasureMetaSection>{
                CreateItemMetaSectionFull(Distance, Alsaren.Modules.MeasureModule.Primitives.FlowAreaByVTI.ItemOTDiamKey,
                    new List<KeyValuePair<string, string>>() {
                        new KeyValuePair<string, string>(MeasureParam.DescriptionKey, Alsaren.Modules.MeasureModule.Primitives.FlowAreaByVTI.ItemOTDiamKey)
                    }, true, null, null, null),
                CreateDopplerTraceMeta(SemiManualTrace, Alsaren.Modules.MeasureModule.Primitives.FlowAreaByVTI.ItemOTTraceKey, workingOutputs: new[] { "VTI" }),
                CreateDopplerTraceMeta(SemiManualTrace, Alsaren.Modules.MeasureModule.Primitives.FlowAreaByVTI.ItemVTITraceKey, workingOutputs: new[] { "VTI" })
            };

            // The parent gets the flag true and no arguments of its own; the three children carry
            // every setting.
            return CreateItemMetaSectionFull(baseType, null, null, true, null, null, methods);
        }

        /// <summary>
        /// Builds FlowVol from a diameter and a SemiManualTraceByFlowVol trace described as TAMEAN.
        /// With working outputs TAMEAN and TAMAX, CreateDopplerTraceMeta makes TAMEAN the primary,
        /// indispensable output and offers both.
        /// </summary>
        private static MeasureMetaSection CreateFlowVol(BaseType baseType) {
            var methods = new List<MeasureMetaSection>{
                CreateItemMetaSectionFull(Distance, FlowVolume.ItemDiamKey,
                    new List<KeyValuePair<string, string>>() {
                        new KeyValuePair<string, string>(MeasureParam.DescriptionKey, FlowVolume.ItemDiamKey)
                    }, true, null, null, null),
                CreateDopplerTraceMeta(SemiManualTraceByFlowVol, FlowVolume.ItemTATraceKey, "TAMEAN", 
                    workingOutputs: new[]{ "TAMEAN", "TAMAX"}),
            };

            return CreateItemMetaSectionFull(baseType, null, null, true, null, null, methods);
        }

        /// <summary>
        /// Builds PISA from a Distance radius and a SemiManualTrace limited to VTI, with output
        /// arguments set on the parent rather than on a child.
        /// </summary>
        private static MeasureMetaSection CreatePisa(BaseType baseType) {
            //所有属性
            Dictionary<string, List<KeyValuePair<string, string>>> outputArgsDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //Placehold隐藏
            outputArgsDict[Pisa.PlaceholderKey] = new List<KeyValuePair<string, string>>() { CreatePlaceHoldArg(true)};
            //强制单位
            outputArgsDict[Pisa.VmaxKey] = new List<KeyValuePair<string, string>>() { CreateUnitArgument(Unit.cms) };
            // Like Vmax above, RV, EROA and flow rate each get a fixed unit through
            // CreateUnitArgument: Unit.ml, Unit.cm2 and Unit.mls, with Unit.cms for Vmax.
            outputArgsDict[Pisa.RVKey] = new List<KeyValuePair<string, string>>() { CreateUnitArgument(Unit.ml) };
            outputArgsDict[Pisa.EROAKey] = new List<KeyValuePair<string, string>>() { CreateUnitArgument(Unit.cm2) };
            outputArgsDict[Pisa.FlowRateKey] = new List<KeyValuePair<string, string>>() { CreateUnitArgument(Unit.mls) };

            //计算method
            var methods = new List<MeasureMetaSection>{
                CreateItemMetaSectionFull(Distance, Pisa.RadiusKey, new List<KeyValuePair<string,string>>() {new KeyValuePair<string, string>(MeasureParam.DescriptionKey, Pisa.RadiusKey)}, true, null, null, null),
                CreateDopplerTraceMeta(SemiManualTrace, Pisa.VTIKey, workingOutputs: new[] { "VTI" })
            };

            // Only this parent receives outputArgsDict; its method arguments stay null.
            return CreateItemMetaSectionFull(baseType, null, null, true, null, outputArgsDict, methods);
        }

        /// <summary>
        /// Dispatches on the type: the three basic trace types get a plain trace meta, while
        /// SemiManualTrace and SemiManualTraceByFlowVol each get Auto, Semiauto and Manual child
        /// methods with Semiauto as default. Any other type reaches the throw at the end.
        /// </summary>
        private static MeasureMetaSection CreateDopplerTrace(BaseType baseType) {
            if (baseType == SemiautoTrace || baseType == AutoDopplerTrace || baseType == DopplerTrace) {
                return CreateDopplerTraceMeta(baseType);
            } else if (baseType == SemiManualTrace) {
                // The children are built with isChildMethod true, so none gets calculator
                // defaults; if the parent type is multi-method it lists them as
                // Auto;Semiauto;Manual with Semiauto as working method.
                return CreateDopplerTraceMeta(baseType, 
                    supportedMethods: new List<MeasureMetaSection>() { 
                                CreateDopplerTraceMeta(AutoDopplerTrace, "Auto", "Auto", isChildMethod: true), 
                                CreateDopplerTraceMeta(SemiautoTrace, "Semiauto", "Semiauto", isChildMethod: true),
                                CreateDopplerTraceMeta(DopplerTrace, "Manual", "Manual", isChildMethod: true) }, 
                                            defaultMethod: "Semiauto");
            } else if (baseType == SemiManualTraceByFlowVol) {
                // For the flow-volume trace the default mode is the converted HR string and the
                // offered modes are HR;TAMean; because both are non-empty, CreateDopplerTraceMeta
                // skips its TClinical defaults.
                string defaultTrace = DopplerTraceEnums.ConvertToString(ASEType.HR);
                string traceMethods = DopplerTraceEnums.ConvertToString(ASEType.HR) + ";"
                    + DopplerTraceEnums.ConvertToString(ASEType.TAMean);
                // The Manual child is offered only the HR mode, while the Auto and Semiauto
                // children get both HR and TAMean.
                return CreateDopplerTraceMeta(baseType,
                   supportedMethods: new List<MeasureMetaSection>() { 
                                CreateDopplerTraceMeta(AutoDopplerTrace, "Auto", "Auto", isChildMethod: true,
                                defaultTraceMethod: defaultTrace, traceMethods: traceMethods), 
                                CreateDopplerTraceMeta(SemiautoTrace, "Semiauto", "Semiauto", isChildMethod: true,
                                defaultTraceMethod: defaultTrace, traceMethods: traceMethods),
                                CreateDopplerTraceMeta(DopplerTrace, "Manual", "Manual", isChildMethod: true,
                                defaultTraceMethod: defaultTrace, traceMethods: defaultTrace) 
                                }, defaultMethod: "Semiauto");
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Shared builder for Doppler trace sections. It gathers section arguments (trace mode,
        /// Auto direction and heart cycles, description, available and working method), then output
        /// and method arguments, and hands all of them with supportedMethods to
        /// CreateItemMetaSectionFull. With isChildMethod false the section gets the default
        /// calculator setup and the flag true.
        /// </summary>
        private static MeasureMetaSection CreateDopplerTraceMeta(BaseType baseType, 
                string id = null, string description = null, 
                bool isChildMethod = false, List<MeasureMetaSection> supportedMethods = null, string defaultMethod = null,
                string defaultTraceMethod = null, string traceMethods = null, params string[] workingOutputs) {
            var sectionArgs = new List<KeyValuePair<string,string>>();
            //选择Auto、Semiauto、手工Trace
            if (baseType == SemiautoTrace || baseType == AutoDopplerTrace || baseType == DopplerTrace) {
                // Trace-mode defaults apply only to values the caller left empty: the default mode
                // falls back to TClinical.
                if (string.IsNullOrEmpty(defaultTraceMethod))
                    defaultTraceMethod = DopplerTraceEnums.ConvertToString(ASEType.TClinical);
                // Example: for DopplerTrace the offered list becomes TClinical;HR, each part as
                // returned by DopplerTraceEnums.ConvertToString; Semiauto and Auto append ;TAMean.
                // A non-empty traceMethods from the caller is kept as given, with nothing
                // appended.
                if (string.IsNullOrEmpty(traceMethods)) {
                    traceMethods = DopplerTraceEnums.ConvertToString(ASEType.TClinical) + ";"
                        + DopplerTraceEnums.ConvertToString(ASEType.HR);
                    if (baseType == SemiautoTrace || baseType == AutoDopplerTrace) {
                        traceMethods = traceMethods + ";" +
                            DopplerTraceEnums.ConvertToString(ASEType.TAMean);
                    }
                }
                // CreateConfigurableArg receives the default and the semicolon-separated choices
                // and yields pairs that are appended to the section arguments.
                sectionArgs.AddRange(CreateConfigurableArg(MeasureParam.DopplerTraceModeKey, defaultTraceMethod, traceMethods));
            }           
            //Auto计算有方向的测量
            if (baseType == AutoDopplerTrace) {
                // Only AutoDopplerTrace gets a direction setting, defaulting to Positive with
                // Positive;Reverse;Auto offered.
                var directions = DopplerTraceEnums.ConvertToString(ASEOrientation.Positive);
                var allDir = DopplerTraceEnums.ConvertToString(ASEOrientation.Positive) + ";" +
                    DopplerTraceEnums.ConvertToString(ASEOrientation.Reverse) + ";" +
                    DopplerTraceEnums.ConvertToString(ASEOrientation.Auto);
                sectionArgs.AddRange(CreateConfigurableArg(MeasureParam.DopplerTraceDirectionKey, directions, allDir));
                //计算结果包含心率数算法
                var defaultHeartCycle = 2.ToString(CultureInfo.InvariantCulture);
                // The heart-cycle count defaults to 2, formatted with the invariant culture, out
                // of the choices 1 to 5.
                var heartCycles = "1;2;3;4;5";
                sectionArgs.AddRange(CreateConfigurableArg(MeasureParam.HeartCycleKey, defaultHeartCycle, heartCycles));
            }
            //type描述
            if (!string.IsNullOrEmpty(description)) {
                // The description is added only when given; the child methods built in
                // CreateDopplerTrace pass Auto, Semiauto or Manual here.
                sectionArgs.Add(new KeyValuePair<string, string>(MeasureParam.DescriptionKey, description));
            }
            //自带method
            if (baseType.IsMultiMethod) {
                //自带算法带计算算法
                if (supportedMethods != null && supportedMethods.Count > 0) {
                    // Method arguments are added only for multi-method types. Child names are
                    // joined with semicolons and the trailing one trimmed: children named Auto,
                    // Semiauto and Manual give Auto;Semiauto;Manual.
                    string methodState = string.Empty;
                    foreach (var item in supportedMethods) {
                        // With no default method passed, the first child's Name becomes the
                        // default; later iterations leave it alone because it is then non-empty.
                        methodState += item.Name + ";"; //id作为键值，字段本地化后作为显示值               
                        if (string.IsNullOrEmpty(defaultMethod)) { //加入配置没有设计缺省算法，则默认取第一个
                            defaultMethod = item.Name;
                        }
                    }
                    methodState = methodState.TrimEnd(';');
                    sectionArgs.Add(new KeyValuePair<string, string>(MeasureParam.AvailableMethodsKey, methodState));
                }
                // A working method is recorded whenever one is known, even without
                // supportedMethods.
                if (!string.IsNullOrEmpty(defaultMethod)) {
                    sectionArgs.Add(new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey, defaultMethod));
                }
            }

            //计算器区
            Dictionary<string, List<KeyValuePair<string, string>>> outputArgsDict = null;
            List<KeyValuePair<string, string>> methodArgsDict = null;
            // Top-level traces get a calculator setup: a placeholder output built with
            // CreatePlaceHoldArg(true), the placeholder as primary output and the twelve default
            // outputs. Child methods leave both collections null unless workingOutputs fills them
            // below.
            if (!isChildMethod) {
                outputArgsDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
                outputArgsDict[MeasureParam.PlaceholderKey] =
                    new List<KeyValuePair<string, string>>() { CreatePlaceHoldArg(true) };
                methodArgsDict = new List<KeyValuePair<string, string>>();
                methodArgsDict.Add(new KeyValuePair<string, string>(MeasureParam.PrimaryOutputKey, MeasureParam.PlaceholderKey));
                methodArgsDict.Add(CreateAvailableArg(MeasureParam.OutputsKey, DefaultDopplerTraceWorkingOutputs));
            }
            // workingOutputs is a params array, so omitting it yields an empty array and the
            // Length check skips this block; the null check covers an explicit null.
            if (workingOutputs != null && workingOutputs.Length > 0) {
                // A list that names the placeholder itself leaves the arguments built above as
                // they are.
                if (!workingOutputs.Contains(MeasureParam.PlaceholderKey)) {
                    outputArgsDict = outputArgsDict ?? new Dictionary<string, List<KeyValuePair<string, string>>>();
                    // Otherwise the placeholder entry is replaced with CreatePlaceHoldArg(false)
                    // plus IsEnabled False; the ?? keeps an existing dictionary and creates one
                    // for a child method.
                    outputArgsDict[MeasureParam.PlaceholderKey] = new List<KeyValuePair<string, string>>() { CreatePlaceHoldArg(false),
                        new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, false.ToString(CultureInfo.InvariantCulture))};
                    // The first working output becomes primary and indispensable: for FlowVol's
                    // TAMEAN, TAMAX that is TAMEAN.
                    string primaryOutput = workingOutputs[0];
                    outputArgsDict[primaryOutput] = new List<KeyValuePair<string, string>>{ 
                        new KeyValuePair<string, string>(MeasureParam.IndispensableKey, true.ToString(CultureInfo.InvariantCulture))} ;
                    // These pairs are appended, so on a top-level trace they follow the
                    // placeholder primary output and default output list added above.
                    methodArgsDict = methodArgsDict ?? new List<KeyValuePair<string, string>>();
                    methodArgsDict.Add(new KeyValuePair<string, string>(MeasureParam.PrimaryOutputKey, primaryOutput));
                    methodArgsDict.Add(CreateAvailableArg(MeasureParam.OutputsKey, workingOutputs));
                }
            }

            //根据支持算法生成的节选区域
            MeasureMetaSection section = CreateItemMetaSectionFull(baseType, id, sectionArgs,
                !isChildMethod, methodArgsDict, outputArgsDict, supportedMethods);

            return section;
        }

        /// <summary>
        /// 面积之下的节选区域
        /// </summary>
        private static MeasureMetaSection CreateAreaStraightLine(BaseType baseType,
                    string id, string description,
                    BaseType areaBaseType, string area, string line) {
            // Builds the area child with the given area type under the primitive's AreaKey; the
            // key is fully qualified because the name AreaStraightLine here means the BaseType
            // field.
            var methodSections = CreateItemMetaSection(areaBaseType, Alsaren.Modules.MeasureModule.Primitives.AreaStraightLine.AreaKey, area, true, null, null, "Area");
            // Searches the area section's children for a calculator; if none exists, an empty one
            // keyed MeasureParam.CalculatorKey is added so the overrides below always have a
            // target.
            var calcSection = methodSections.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator);
            if (calcSection == null) {
                calcSection = new MeasureMetaSection(MeasureParam.CalculatorKey, MeasureSectionType.Calculator);
                methodSections.Add(calcSection);
            }

            if(calcSection != null) {   
                //子类型的算法中添加对父亲计算项的目标定制
                var subAreaCalArgs = new Dictionary<string, List<KeyValuePair<string, string>>>();
                // Overrides for the area's calculator: the Area output takes the caller's label
                // and becomes indispensable, and Perimeter is disabled.
                subAreaCalArgs["Area"] = new List<KeyValuePair<string, string>>() {
                    new KeyValuePair<string, string>(MeasureParam.DescriptionKey, area),
                    new KeyValuePair<string, string>(MeasureParam.IndispensableKey, true.ToString(CultureInfo.InvariantCulture))
                };
                subAreaCalArgs["Perimeter"] = new List<KeyValuePair<string, string>>() {
                    new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, false.ToString(CultureInfo.InvariantCulture))
                };
                // calcSection is passed by ref, so UpdateCalculatorSection may also reassign the
                // local variable.
                UpdateCalculatorSection(ref calcSection, null, subAreaCalArgs);
            }

            // Children are the area section and a Distance keyed by the primitive's LineKey with
            // the caller's label, H in every call here.
            var methods = new List<MeasureMetaSection> {
                methodSections,                    
                CreateItemMetaSection(Distance, Alsaren.Modules.MeasureModule.Primitives.AreaStraightLine.LineKey, line, true, null, null)
            };
            var sectionArgs = new List<KeyValuePair<string, string>>();
            if (!string.IsNullOrEmpty(description)) {
                sectionArgs.Add(new KeyValuePair<string, string>(MeasureParam.DescriptionKey, description));
            }

            // As in CreateQpQs, the flag is true only when no id is given: true for the
            // one-argument overload, false for both sections in CreateVolume.
            var section = CreateItemMetaSectionFull(baseType, id, sectionArgs,
                string.IsNullOrEmpty(id), null, null, methods);

            return section;
        }

        private static MeasureMetaSection CreateAreaStraightLine(BaseType baseType) {
            // Default variant: a trace area plus line H, with null id and description.
            return CreateAreaStraightLine(baseType, null, null,
                AreaPerimeterTrace, "Trace", "H");
        }

        private static MeasureMetaSection CreateVolume(BaseType baseType) {
            // The two area-line children share the AreaStraightLine type but get different ids,
            // AreaStraightLine.Id and AreaPerimeterTrace.Id, and different area shapes; here
            // AreaStraightLine.Id reads the BaseType field, not the primitive.
            var methodSections = new List<MeasureMetaSection> {
                CreateItemMetaSection(VolumeOneDistance, "L", "L", true, null, null),
                CreateItemMetaSection(VolumeEllipse, "Ellipse", "Ellipse", true, null, null),
                CreateItemMetaSection(VolumeTwoDistance, "LW", "L&W", true, null, null),
                CreateItemMetaSection(VolumeThreeDistance, "LWH", "L&W&H", true, null, null),
                CreateAreaStraightLine(AreaStraightLine, AreaStraightLine.Id, "Ellipse&H", AreaPerimeterEllipse, "Ellipse", "H"),
                CreateAreaStraightLine(AreaStraightLine, AreaPerimeterTrace.Id, "Trace&H", AreaPerimeterTrace, "Trace", "H"),
            };

            // The parent gets the flag false, the six children and LWH, which matches the id of
            // the three-distance child.
            return CreateItemMetaSection(baseType, null, null, false, methodSections, "LWH");
        }
        #endregion
    }
}
