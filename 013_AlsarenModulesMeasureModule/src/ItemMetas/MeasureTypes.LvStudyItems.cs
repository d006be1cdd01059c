/*
 * Builds the metadata trees (MeasureMetaSection) that describe the composite measurement items of
 * MeasureTypes: LV study variants, IMT, NT, strain ratio, obstetric ratios and Simpson volume
 * paths. Each builder collects child sections, either from CreateItemMetaSection or from another
 * builder here. It also collects a dictionary of per-output arguments keyed by output name, and
 * passes both with its BaseType to CreateItemMetaSectionFull. Builders nest: CreateLvSimpson and
 * CreateLvSingleSimpson go through CreateMultiSimpsonPath to CreateLvSimpsonSpline, and
 * CreateOBRatio goes through CreateDistanceSectionWithProcessors to CreateGAProcessorSection. The
 * builders keep no state of their own and allocate every list and dictionary they pass down per
 * call, so they can be called in any order.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Measure;

    /// <summary>
    /// 测量项列表
    /// </summary>
    public static partial class MeasureTypes
    {
        #region 项队创建

        /// <summary>
        /// Builds the IMT item with two child methods, AutoIMT under the id "Auto" and ManualIMT
        /// under "Manual". The per-output arguments mark "IMT" as a placeholder output and put the
        /// average, max and min results of AutoIMTCal in millimetres. They also label the
        /// successful-points result "Valid Points". The call is positional: null id, null
        /// item-level list, enabled, then outputs, per-output arguments and children.
        /// </summary>
        static MeasureMetaSection CreateIMT(BaseType baseType)
        {
            var sections = new List<MeasureMetaSection>
                       {
                           CreateItemMetaSection(AutoIMT, "Auto"),
                           CreateItemMetaSection(ManualIMT, "Manual")
                       };
            var args = new Dictionary<string, List<KeyValuePair<string, string>>>
                       {
                           { "IMT", new List<KeyValuePair<string, string>> { CreatePlaceHoldArg(isEnabled: true) } },
                           { Alsaren.Modules.MeasureModule.Primitives.ImtNt.AutoIMT.AutoIMTCal.AverageKey, new List<KeyValuePair<string, string>> { CreateUnitArgument(Unit.mm) } },
                           { Alsaren.Modules.MeasureModule.Primitives.ImtNt.AutoIMT.AutoIMTCal.MaxKey, new List<KeyValuePair<string, string>> { CreateUnitArgument(Unit.mm) } },
                           { Alsaren.Modules.MeasureModule.Primitives.ImtNt.AutoIMT.AutoIMTCal.MinKey, new List<KeyValuePair<string, string>> { CreateUnitArgument(Unit.mm) } },
                           { Alsaren.Modules.MeasureModule.Primitives.ImtNt.AutoIMT.AutoIMTCal.SuccessfulPointsKey, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(MeasureParam.DescriptionKey, "Valid Points") } },
                       };
            // The item-level outputs entry is built by CreateAvailableArg from the names listed
            // here, in this order.
            var outputs = new List<KeyValuePair<string, string>>
                          {
                              CreateAvailableArg(
                                  MeasureParam.OutputsKey,
                                  "IMT",
                                  "Max",
                                  "Average",
                                  "SD",
                                  "Successful Points"),
                          };

            return CreateItemMetaSectionFull(baseType, null, null, true, outputs, args, sections);
        }

        /// <summary>
        /// Builds the NT item with an automatic child (AutoNT, id "Auto") and a manual child that
        /// is a plain Distance (id "Manual"). Both children get a cross calliper, and the parent
        /// selects "Auto" as its working method.
        /// </summary>
        static MeasureMetaSection CreateNT(BaseType baseType)
        {
            // This list carries only the calliper setting and is handed to both child sections
            // below.
            var commonArgs = new List<KeyValuePair<string, string>>
                       {
                           new KeyValuePair<string, string>(MeasureParam.CalliperKey, "Cross")
                       };
            var args = new Dictionary<string, List<KeyValuePair<string, string>>>
                       {
                           { "Distance", new List<KeyValuePair<string, string>> { CreateUnitArgument(Unit.mm) } },
                       };
            var sections = new List<MeasureMetaSection>
                       {
                           CreateItemMetaSectionFull(AutoNT, "Auto", commonArgs),
                           CreateItemMetaSectionFull(Distance, "Manual", commonArgs)
                       };
            // Assigning a new list instead of adding to the old one leaves the calliper list
            // already given to the two children untouched. The parent therefore gets only the
            // working-method entry, and the children get only the calliper entry.
            commonArgs = new List<KeyValuePair<string, string>>
                       {
                           new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey, "Auto")
                       };
            return CreateItemMetaSectionFull(baseType, null, commonArgs, isEnabled: true, args: args, childSections: sections);
        }

        /// <summary>
        /// Builds the strain ratio item from two Strain children that fill the StrainRatio Area1Key
        /// and Area2Key slots, labelled "A" and "B". The ratio itself appears only as an enabled
        /// placeholder output.
        /// </summary>
        static MeasureMetaSection CreateStrainRatio(BaseType baseType)
        {
            var args = new Dictionary<string, List<KeyValuePair<string, string>>>
                       {
                           { "StrainRatio", new List<KeyValuePair<string, string>> { CreatePlaceHoldArg(isEnabled: true) } }
                       };
            var sections = new List<MeasureMetaSection>
                           {
                               CreateItemMetaSection(Strain, Alsaren.Modules.MeasureModule.Primitives.StrainRatio.Area1Key, "A", isEnabled: true),
                               CreateItemMetaSection(Strain, Alsaren.Modules.MeasureModule.Primitives.StrainRatio.Area2Key, "B", isEnabled: true)
                           };
            return CreateItemMetaSectionFull(baseType, args: args, isEnabled: true, childSections: sections);
        }

        /// <summary>
        /// Builds the simple-tissue LV study from two line measurements labelled LVIDd and LVIDs in
        /// the TwoStraightLine Line1Key and Line2Key slots.
        /// </summary>
        static MeasureMetaSection CreateLvSimpleTissue(BaseType baseType)
        {
            var distanceType = Distance;
            // Only the LvSimpleTissueTm variant measures with VerticalDistance. Every other base
            // type passed here keeps the plain Distance tool for both lines.
            if (baseType == LvSimpleTissueTm)
            {
                distanceType = VerticalDistance;
            }

            var sections = new List<MeasureMetaSection>
                           {
                               CreateItemMetaSection(distanceType, Alsaren.Modules.MeasureModule.Primitives.TwoStraightLine.Line1Key, "LVIDd", isEnabled: true),
                               CreateItemMetaSection(distanceType, Alsaren.Modules.MeasureModule.Primitives.TwoStraightLine.Line2Key, "LVIDs", isEnabled: true),
                           };
            var args = new Dictionary<string, List<KeyValuePair<string, string>>>
                       {
                           { "LV Study", new List<KeyValuePair<string, string>> { CreatePlaceHoldArg(isEnabled: true) } }
                       };
            return CreateItemMetaSectionFull(baseType, isEnabled: true, args: args, childSections: sections);
        }

        /// <summary>
        /// Builds one AreaPerimeter child for the LV single-plane studies under the given id. It
        /// offers the Spline, Trace and Polygon drawing methods and starts in Trace. The item-level
        /// list holds the method settings and, if given, a description.
        /// </summary>
        static MeasureMetaSection CreateLvSinglePlaneArea(string id, string description = null)
        {
            var args = new List<KeyValuePair<string, string>>
                           {
                               CreateAvailableArg(
                                   MeasureParam.AvailableMethodsKey,
                                   "Spline",
                                   "Trace",
                                   "Polygon"),
                               new KeyValuePair<string, string>(
                                   MeasureParam.WorkingMethodKey, "Trace")
                           };
            // A null or empty description adds no description entry at all, so the callers passing
            // null get a section without one.
            if (!string.IsNullOrEmpty(description))
            {
                args.Add(new KeyValuePair<string, string>(MeasureParam.DescriptionKey, description));
            }

            // Despite its name, this is the per-output argument dictionary, not a child list.
            // "Area" is flagged indispensable with the string "True", and "Perimeter" is disabled
            // with "False". Both strings are produced by bool.ToString with the invariant culture.
            var sections = new Dictionary<string, List<KeyValuePair<string, string>>>
                            {
                                {
                                    "Area",
                                    new List<KeyValuePair<string, string>>
                                        {
                                            new KeyValuePair<string, string>(MeasureParam.IndispensableKey, true.ToString(CultureInfo.InvariantCulture))
                                        }
                                },
                                {
                                    "Perimeter",
                                    new List<KeyValuePair<string, string>>
                                        {
                                            new KeyValuePair<string, string>(
                                                MeasureParam.IsEnabledKey, false.ToString(CultureInfo.InvariantCulture))
                                        }
                                }
                            };

            // The third positional argument is the item-level list built above; the named args
            // receives the per-output dictionary.
            return CreateItemMetaSectionFull(AreaPerimeter, id, args, args: sections);
        }

        /// <summary>
        /// Builds the multi-area/distance LV study with six children in this order: A2C diastolic
        /// area (described "A2C LVAd"), diastolic length, A2C systolic area ("A2C LVAs"), systolic
        /// length, then the A4C diastolic and systolic areas. The A4C areas take their ids from
        /// LvStudyMultiAreaDistacne and carry no description.
        /// </summary>
        static MeasureMetaSection CreateLvMultiAreaDistacne(BaseType baseType)
        {
            // The two length children are plain Distance sections that reuse the
            // LvStudySinglePlane length keys; only the A4C areas use keys from the multi-area
            // class.
            var sections = new List<MeasureMetaSection>
                           {
                               CreateLvSinglePlaneArea(Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySinglePlane.LvAdKey, "A2C LVAd"),
                               CreateItemMetaSection(Distance, Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySinglePlane.LvLdKey),
                               CreateLvSinglePlaneArea(Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySinglePlane.LvAsKey, "A2C LVAs"),
                               CreateItemMetaSection(Distance, Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySinglePlane.LvLsKey),
                               CreateLvSinglePlaneArea(Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudyMultiAreaDistacne.A4cLvAdKey),
                               CreateLvSinglePlaneArea(Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudyMultiAreaDistacne.A4cLvAsKey)
                           };
            var args = new Dictionary<string, List<KeyValuePair<string, string>>>
                       {
                           {
                               "LV Study",
                               new List<KeyValuePair<string, string>>
                                   {
                                       CreatePlaceHoldArg(isEnabled: true)
                                   }
                           }
                       };
            return CreateItemMetaSectionFull(
                        baseType,
                        isEnabled: true,
                        args: args,
                        childSections: sections);
        }

        /// <summary>
        /// Builds the single-plane LV study from the first four children of the multi-area variant.
        /// The area children are passed a null description, so CreateLvSinglePlaneArea adds no
        /// description entry to them.
        /// </summary>
        static MeasureMetaSection CreateLvSinglePlane(BaseType baseType)
        {
            var sections = new List<MeasureMetaSection>
                           {
                               CreateLvSinglePlaneArea(Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySinglePlane.LvAdKey, null),
                               CreateItemMetaSection(Distance, Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySinglePlane.LvLdKey),
                               CreateLvSinglePlaneArea(Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySinglePlane.LvAsKey, null),
                               CreateItemMetaSection(Distance, Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySinglePlane.LvLsKey)
                           };
            var args = new Dictionary<string, List<KeyValuePair<string, string>>>
                       {
                           {
                               "LV Study",
                               new List<KeyValuePair<string, string>>
                                   {
                                       CreatePlaceHoldArg(isEnabled: true)
                                   }
                           }
                       };
            return CreateItemMetaSectionFull(
                        baseType,
                        isEnabled: true,
                        args: args,
                        childSections: sections);
        }

        /// <summary>
        /// Builds the single-plane Simpson LV study from two MultiSimpsonPath children for
        /// end-diastolic and end-systolic volume. Each child's id doubles as its description, and
        /// the area and length outputs of its drawing methods are labelled LVAd/LVLd and LVAs/LVLs.
        /// </summary>
        static MeasureMetaSection CreateLvSingleSimpson(BaseType baseType)
        {
            var sections = new List<MeasureMetaSection>
                           {
                               CreateMultiSimpsonPath(
                                   Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySingleSimpson.LvedvKey,
                                   Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySingleSimpson.LvedvKey,
                                   "LVAd",
                                   "LVLd"),
                               CreateMultiSimpsonPath(
                                   Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySingleSimpson.LvesvKey,
                                   Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySingleSimpson.LvesvKey,
                                   "LVAs",
                                   "LVLs")
                           };
            var args = new Dictionary<string, List<KeyValuePair<string, string>>>
                       {
                           {
                               "LV Study",
                               new List<KeyValuePair<string, string>>
                                   {
                                       CreatePlaceHoldArg(isEnabled: true)
                                   }
                           }
                       };
            return CreateItemMetaSectionFull(
                        baseType,
                        isEnabled: true,
                        args: args,
                        childSections: sections);
        }

        /// <summary>
        /// Builds the biplane Simpson LV study from four MultiSimpsonPath children: A2C and A4C
        /// views, each at end-diastole and end-systole. Every child has a readable description such
        /// as "A4C LVESV" and view-specific labels for its area and length outputs.
        /// </summary>
        static MeasureMetaSection CreateLvSimpson(BaseType baseType)
        {
            var sections = new List<MeasureMetaSection>
                           {
                               CreateMultiSimpsonPath(
                                   Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySimpson.A2CLvedvKey,
                                   "A2C LVEDV",
                                   "A2C LVAd",
                                   "A2C LVLd"),
                               CreateMultiSimpsonPath(
                                   Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySimpson.A2CLvesvKey,
                                   "A2C LVESV",
                                   "A2C LVAs",
                                   "A2C LVLs"),
                               CreateMultiSimpsonPath(
                                   Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySimpson.A4CLvedvKey,
                                   "A4C LVEDV",
                                   "A4C LVAd",
                                   "A4C LVLd"),
                               CreateMultiSimpsonPath(
                                   Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySimpson.A4CLvesvKey,
                                   "A4C LVESV",
                                   "A4C LVAs",
                                   "A4C LVLs")
                           };
            var args = new Dictionary<string, List<KeyValuePair<string, string>>>
                       {
                           {
                               "LV Study",
                               new List<KeyValuePair<string, string>>
                                   {
                                       CreatePlaceHoldArg(isEnabled: true)
                                   }
                           }
                       };
            return CreateItemMetaSectionFull(
                        baseType,
                        isEnabled: true,
                        args: args,
                        childSections: sections);
        }

        /// <summary>
        /// Builds either a single Simpson path item or the MultiSimpsonPath container, depending on
        /// the base type. A single path keeps an enabled "LvEdv" placeholder and a length "L" in
        /// centimetres.
        /// </summary>
        static MeasureMetaSection CreateSimpsonPath(BaseType baseType)
        {
            var args = new Dictionary<string, List<KeyValuePair<string, string>>>
                       {
                           { "LvEdv", new List<KeyValuePair<string, string>> { CreatePlaceHoldArg(isEnabled: true) } },
                           { "L", new List<KeyValuePair<string, string>> { CreateUnitArgument(Unit.cm) } }
                       };
            List<MeasureMetaSection> childSections = null;
            // For MultiSimpsonPath the per-output arguments are dropped, and the item instead
            // holds three children, one per drawing method: SimpsonPath as "Spline", SimpsonTrace
            // as "Trace" and SimpsonAutoTrace as "Auto". For any other base type, childSections
            // stays null.
            if (baseType == MultiSimpsonPath)
            {
                args = null;
                childSections = new List<MeasureMetaSection>
                                {
                                    CreateItemMetaSection(SimpsonPath, "Spline"),
                                    CreateItemMetaSection(SimpsonTrace,  "Trace"),
                                    CreateItemMetaSection(SimpsonAutoTrace, "Auto")
                                };
            }

            return CreateItemMetaSectionFull(baseType, isEnabled: true, args: args, childSections: childSections);
        }

        /// <summary>
        /// Builds one MultiSimpsonPath section under the given id for a Simpson LV study. It has an
        /// enabled "LvEdv" placeholder output, an item-level description, and three drawing-method
        /// children labelled with the given area and length descriptions. All parameters default to
        /// null.
        /// </summary>
        static MeasureMetaSection CreateMultiSimpsonPath(string id = null, string idDesc = null, string areaDesc = null, string lDesc = null)
        {
            var argss = new Dictionary<string, List<KeyValuePair<string, string>>>
                       {
                           {
                               "LvEdv",
                               new List<KeyValuePair<string, string>>
                                   {
                                       CreatePlaceHoldArg(isEnabled: true)
                                   }
                           }
                       };
            // The description entry is added even when idDesc is null, in which case it carries a
            // null value; CreateLvSinglePlaneArea instead skips a missing description.
            var args = new List<KeyValuePair<string, string>>
                           {
                               new KeyValuePair<string, string>(MeasureParam.DescriptionKey, idDesc)
                           };

            // The three children use the ids "Spline", "Trace" and "Auto", the same ids that
            // CreateSimpsonPath gives the MultiSimpsonPath children, so both builders name the
            // methods alike.
            var sections = new List<MeasureMetaSection>
                           {
                               CreateLvSimpsonSpline(SimpsonPath, "Spline", areaDesc, lDesc),
                               CreateLvSimpsonSpline(SimpsonTrace, "Trace", areaDesc, lDesc),
                               CreateLvSimpsonSpline(SimpsonAutoTrace, "Auto", areaDesc, lDesc)
                           };
            return CreateItemMetaSectionFull(
                MultiSimpsonPath,
                id,
                args,
                isEnabled: true,
                args: argss,
                childSections: sections);
        }

        /// <summary>
        /// Builds one drawing-method child of a Simpson path. It only relabels the "Area" and "L"
        /// outputs with the view-specific descriptions; the item-level list and children are left
        /// to CreateItemMetaSectionFull's defaults.
        /// </summary>
        static MeasureMetaSection CreateLvSimpsonSpline(BaseType baseType, string id, string areaDesc, string lDesc)
        {
            var args = new Dictionary<string, List<KeyValuePair<string, string>>>
                       {
                           { "Area", new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(MeasureParam.DescriptionKey, areaDesc) } },
                           { "L", new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(MeasureParam.DescriptionKey, lDesc) } },
                       };
            return CreateItemMetaSectionFull(baseType, id, args: args);
        }

        /// <summary>
        /// Builds the classic LV study from six Distance children, one per line key of the LvStudy
        /// primitive (IVS, LVID and LVPW, each at diastole and systole). All six are enabled.
        /// </summary>
        static MeasureMetaSection CreateLvStudy(BaseType baseType)
        {
            var sections = new List<MeasureMetaSection>
                               {
                                   CreateItemMetaSection(Distance, Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudy.LineIVSdKey, isEnabled: true),
                                   CreateItemMetaSection(Distance, Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudy.LineIVSsKey, isEnabled: true),
                                   CreateItemMetaSection(Distance, Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudy.LineLVIDsKey, isEnabled: true),
                                   CreateItemMetaSection(Distance, Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudy.LineLviDdKey, isEnabled: true),
                                   CreateItemMetaSection(Distance, Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudy.LineLvpWdKey, isEnabled: true),
                                   CreateItemMetaSection(Distance, Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudy.LineLvpWsKey, isEnabled: true),
                               };
            var args = new Dictionary<string, List<KeyValuePair<string, string>>>
                       {
                           {
                               "LV Study",
                               new List<KeyValuePair<string, string>>
                                   {
                                       CreatePlaceHoldArg(isEnabled: true)
                                   }
                           }
                       };
            return CreateItemMetaSectionFull(
                        baseType,
                        isEnabled: true,
                        args: args,
                        childSections: sections);
        }

        /// <summary>
        /// Builds the LvStudyLineSeqments item, a single line group measuring IVS, LVID and LVPW.
        /// Each of the three is in centimetres and flagged indispensable with the invariant string
        /// "True". "LineSegments" is the enabled placeholder output, and the outputs entry lists
        /// the group first, then the three parts.
        /// </summary>
        static MeasureMetaSection CreateLvStudyLineSeqments(BaseType baseType)
        {
            var args = new Dictionary<string, List<KeyValuePair<string, string>>>
                       {
                           {
                               "LineSegments",
                               new List<KeyValuePair<string, string>>
                                   {
                                       CreatePlaceHoldArg(isEnabled: true)
                                   }
                           },
                           {
                               "IVS",
                               new List<KeyValuePair<string, string>>
                                   {
                                       CreateUnitArgument(Unit.cm),
                                       new KeyValuePair<string, string>(MeasureParam.IndispensableKey, true.ToString(CultureInfo.InvariantCulture))
                                   }
                           },
                           {
                               "LVID",
                               new List<KeyValuePair<string, string>>
                                   {
                                       CreateUnitArgument(Unit.cm),
                                       new KeyValuePair<string, string>(MeasureParam.IndispensableKey, true.ToString(CultureInfo.InvariantCulture))
                                   }
                           },
                           {
                               "LVPW",
                               new List<KeyValuePair<string, string>>
                                   {
                                       CreateUnitArgument(Unit.cm),
                                       new KeyValuePair<string, string>(MeasureParam.IndispensableKey, true.ToString(CultureInfo.InvariantCulture))
                                   }
                           }

                       };
            var outputs = new List<KeyValuePair<string, string>>
                          {
                              CreateAvailableArg(
                                  MeasureParam.OutputsKey,
                                  "LineSegments",
                                  "IVS",
                                  "LVID",
                                  "LVPW"
                                  )
                          };

            // Positional call: null id, null item-level list, enabled, then outputs and the
            // per-output arguments; no child sections are given.
            return CreateItemMetaSectionFull(baseType, null, null, true, outputs, args);
        }

        /// <summary>
        /// Builds the LV study measured as two line groups. The diastolic child uses the
        /// DiastolicLineKey and labels its outputs IVSd, LVIDd and LVPWd. The systolic child uses
        /// the SystolicLineKey with IVSs, LVIDs and LVPWs. Both children are of the
        /// LvStudyLineSeqments type that CreateLvStudyLineSeqments describes.
        /// </summary>
        static MeasureMetaSection CreateLvStudyByLineGroup(BaseType baseType)
        {
            var args = new Dictionary<string, List<KeyValuePair<string, string>>>
                       {
                           { "IVS", new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(MeasureParam.DescriptionKey, "IVSd") } },
                           { "LVID", new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(MeasureParam.DescriptionKey, "LVIDd") } },
                           { "LVPW", new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(MeasureParam.DescriptionKey, "LVPWd") } },
                       };

            // The group description joins the three labels with Environment.NewLine. For example,
            // the format string yields "IVSd", a line break, "LVIDd", a line break, "LVPWd", so
            // each part appears on its own line.
            var argforGroup = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(MeasureParam.DescriptionKey, string.Format("IVSd{0}LVIDd{0}LVPWd", Environment.NewLine)) };
            var diastolicLine = CreateItemMetaSectionFull(LvStudyLineSeqments, Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudyByLineGroup.DiastolicLineKey, argforGroup, args: args);

            // A new dictionary is assigned rather than the old one edited, so the diastolic
            // section already built keeps its "d" labels. Editing the old dictionary could also
            // change what that section was given.
            args =
                new Dictionary<string, List<KeyValuePair<string, string>>>
                    {
                               {
                                   "IVS",
                                   new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(MeasureParam.DescriptionKey, "IVSs") }
                               },
                               {
                                   "LVID",
                                   new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(MeasureParam.DescriptionKey, "LVIDs") }
                               },
                               {
                                   "LVPW",
                                   new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(MeasureParam.DescriptionKey, "LVPWs") }
                               },
                           };
            argforGroup = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(MeasureParam.DescriptionKey, string.Format("IVSs{0}LVIDs{0}LVPWs", Environment.NewLine)) };
            var systolicLine = CreateItemMetaSectionFull(LvStudyLineSeqments, Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudyByLineGroup.SystolicLineKey, argforGroup, args: args);

            // Diastolic comes before systolic in the child list.
            var childSections = new List<MeasureMetaSection> { diastolicLine, systolicLine };

            // The args variable is reused a third time, now for the parent's own "LV Study"
            // placeholder output.
            args = new Dictionary<string, List<KeyValuePair<string, string>>>
                   {
                       {
                           "LV Study",
                           new List<KeyValuePair<string, string>>
                               {
                                   CreatePlaceHoldArg(isEnabled: true)
                               }
                       }
                   };
            return CreateItemMetaSectionFull(
                        baseType,
                        isEnabled: true,
                        args: args,
                        childSections: childSections);
        }

        /// <summary>
        /// Builds an obstetric ratio item whose two children depend on the base type; the "Ratio"
        /// output is in percent. HC/AC uses two area sections under the TwoArea keys. FL/AC, TCD/AC
        /// and FL/HC use a line plus an area under the AreaStraightLine keys. FL/BPD and BPD/OFD
        /// use two lines under the TwoStraightLine keys.
        /// </summary>
        static MeasureMetaSection CreateOBRatio(BaseType baseType)
        {
            // The list starts empty; a base type matching none of the six branches yields a ratio
            // item with an empty child list.
            var sections = new List<MeasureMetaSection>();

            if (baseType == OBRatioHCAC)
            {
                sections.Add(CreateEFWHCSection(Alsaren.Modules.MeasureModule.Primitives.TwoArea.Area1Key, "HC"));
                sections.Add(CreateEFWACSection(Alsaren.Modules.MeasureModule.Primitives.TwoArea.Area2Key, "AC"));
            }
            else if (baseType == OBRatioFLAC)
            {
                // Every line child asks for the same two processors, "GAEDD" and
                // "ValueReferenceProcessor", and differs only in its slot key and description.
                sections.Add(CreateDistanceSectionWithProcessors(Alsaren.Modules.MeasureModule.Primitives.AreaStraightLine.LineKey, "FL", "GAEDD", "ValueReferenceProcessor"));
                sections.Add(CreateEFWACSection(Alsaren.Modules.MeasureModule.Primitives.AreaStraightLine.AreaKey, "AC"));
            }
            else if (baseType == OBRatioTCDAC)
            {
                sections.Add(CreateDistanceSectionWithProcessors(Alsaren.Modules.MeasureModule.Primitives.AreaStraightLine.LineKey, "TCD", "GAEDD", "ValueReferenceProcessor"));
                sections.Add(CreateEFWACSection(Alsaren.Modules.MeasureModule.Primitives.AreaStraightLine.AreaKey, "AC"));
            }
            else if (baseType == OBRatioFLHC)
            {
                sections.Add(CreateDistanceSectionWithProcessors(Alsaren.Modules.MeasureModule.Primitives.AreaStraightLine.LineKey, "FL", "GAEDD", "ValueReferenceProcessor"));
                sections.Add(CreateEFWHCSection(Alsaren.Modules.MeasureModule.Primitives.AreaStraightLine.AreaKey, "HC"));
            }
            else if (baseType == OBRatioFLBPD)
            {
                sections.Add(CreateDistanceSectionWithProcessors(Alsaren.Modules.MeasureModule.Primitives.TwoStraightLine.Line1Key, "FL", "GAEDD", "ValueReferenceProcessor"));
                sections.Add(CreateDistanceSectionWithProcessors(Alsaren.Modules.MeasureModule.Primitives.TwoStraightLine.Line2Key, "BPD", "GAEDD", "ValueReferenceProcessor"));
            }
            else if (baseType == OBRatioBPDOFD)
            {
                sections.Add(CreateDistanceSectionWithProcessors(Alsaren.Modules.MeasureModule.Primitives.TwoStraightLine.Line1Key, "BPD", "GAEDD", "ValueReferenceProcessor"));
                sections.Add(CreateDistanceSectionWithProcessors(Alsaren.Modules.MeasureModule.Primitives.TwoStraightLine.Line2Key, "OFD", "GAEDD", "ValueReferenceProcessor"));
            }

            var args = new Dictionary<string, List<KeyValuePair<string, string>>>
                       {
                           { "Ratio", new List<KeyValuePair<string, string>> { CreateUnitArgument(Unit.percent) } }
                       };
            // The ratio item is built the same way for every branch; only the child list differs.
            var item = CreateItemMetaSectionFull(baseType, isEnabled: true, args: args, childSections: sections);

            return item;
        }

        /// <summary>
        /// 创建具有处理器的距离测量项横向
        /// </summary>
        /// <param name="id">标识</param>
        /// <param name="description">描述</param>
        /// <param name="processors">处理器</param>
        /// <returns>已经创建好的测量段</returns>
        static MeasureMetaSection CreateDistanceSectionWithProcessors(string id, string description, params string[] processors)
        {
            // Builds an enabled Distance section under the given id and description, then attaches
            // processors to its calculator. For example, ("LineKey", "FL", "GAEDD",
            // "ValueReferenceProcessor") yields a calculator whose processors entry lists those
            // two names. It also holds two processor sections: a "GAEDD" one that reads the
            // "Distance" output and a reference processor keyed by "FL".
            var distanceSection = CreateItemMetaSection(Distance, id, description, isEnabled: true);
            // The section is searched as a collection of child sections for the first of type
            // Calculator; FirstOrDefault returns null when there is none.
            var calculatorSection = distanceSection.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator);
            if (calculatorSection == null)
            {
                // When the Distance section has no calculator, one is created under the calculator
                // key and appended, so the steps below always have a section to update.
                calculatorSection = new MeasureMetaSection(MeasureParam.CalculatorKey, MeasureSectionType.Calculator);
                distanceSection.Add(calculatorSection);
            }

            // CreateAvailableArg receives the params array as given; with no processor names
            // passed, it gets an empty array.
            var parameters = new List<KeyValuePair<string, string>> { CreateAvailableArg(MeasureParam.ProcessorsKey, processors) };
            // The section is passed by ref, so the helper may leave a different section in the
            // variable, and UpdateChildSections below acts on whatever it leaves there. The
            // parameters are set before the processor children are added.
            UpdateCalculatorSection(ref calculatorSection, parameters);

            var procs = new List<MeasureMetaSection>
                        {
                            CreateGAProcessorSection("Distance"),
                            CreateReferenceMeasureItemProcessorSection(description ?? id, "Distance")
                        };
            UpdateChildSections(calculatorSection, procs);

            return distanceSection;
        }

        /// <summary>
        /// Builds a processor section with the id "GAEDD" whose single parameter names, under
        /// RefOutputItemKey, the output it reads. The distance sections above pass "Distance".
        /// </summary>
        static MeasureMetaSection CreateGAProcessorSection(string refoutputId)
        {
            return new MeasureMetaSection("GAEDD", MeasureSectionType.Processor, new KeyValuePair<string, string>(MeasureParam.RefOutputItemKey, refoutputId));
        }

        #endregion
    }
}
