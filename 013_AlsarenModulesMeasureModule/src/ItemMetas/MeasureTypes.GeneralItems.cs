/*
 * Builds the metadata sections for the general measurement types of the partial MeasureTypes
 * class. Each factory takes a BaseType, compares it by reference against the type fields of the
 * class to choose labels and keys, and passes them to CreateItemMetaSection or
 * CreateItemMetaSectionFull. Along with the labels it passes attribute lists, dictionaries of
 * per-result arguments and child sections. Composite types list other measure types as children,
 * so the nesting spans several factories: Bnd holds DepthToBaseLine sections, which in turn hold a
 * Ray baseline and a Depth. Every call builds new lists and dictionaries, so no state is shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Models.Base.Measure;
using StraightLine = Alsaren.Modules.MeasureModule.Primitives.StraightLine;
using ImtNt = Alsaren.Modules.MeasureModule.Primitives.ImtNt;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    public static partial class MeasureTypes
    {
        /// <summary>
        /// Builds the section only for the Velocity type; any other BaseType throws
        /// InvalidOperationException instead of producing a section.
        /// </summary>
        private static MeasureMetaSection CreateVelocity(BaseType baseType)
        {
            if (baseType == Velocity)
            {
                return CreateItemMetaSection(Velocity, null, null, false, null, null, new string[] { "Velocity" });
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// The result does not depend on baseType: it is always a DepthToBaseLine section with a
        /// Ray subsection labelled Baseline and a Depth subsection labelled BN.
        /// </summary>
        private static MeasureMetaSection CreateDepthToBaseLine(BaseType baseType)
        {
            List<MeasureMetaSection> subSections = new List<MeasureMetaSection>();
            // The extra string array names the Angle result for the baseline ray, in the same way
            // CreateVelocity names its Velocity result.
            subSections.Add(CreateItemMetaSection(Ray, "Baseline", "Baseline", true, null, null,
                new string[] { "Angle" }));
            subSections.Add(CreateItemMetaSection(Depth, "Depth", "BN", true));
            return CreateItemMetaSectionFull(DepthToBaseLine, null, null, true, null, null,
                subSections);
        }
        /// <summary>
        /// Builds a two-point measurement from two subsections of the same primitive type (Depth or
        /// Velocity). They are keyed by TwoLocation.Location1Key and Location2Key and differ only
        /// in their labels. For example, ResistivityIndexTwoLocationByMd yields two Velocity points
        /// labelled PS and MD.
        /// </summary>
        private static MeasureMetaSection CreateTwoLocation(BaseType baseType)
        {
            // An unmatched baseType keeps these initial values, so the subsections get a null type
            // and empty labels.
            BaseType location = null;
            string location1Key = string.Empty;
            string location2Key = string.Empty;
            if (baseType == AbRatioTwoDepth)
            {
                location = Depth;
                location1Key = "A";
                location2Key = "B";
            }
            else if (baseType == AbRatioTwoVelocity)
            {
                location = Velocity;
                location1Key = "PS";
                location2Key = "ED";
            }
            else if (baseType == MaxPgTwoLocation)
            {
                location = Velocity;
                location1Key = "Vmax1";
                location2Key = "Vmax2";
            }
            else if (baseType == ResistivityIndexTwoLocationByEd)
            {
                location = Velocity;
                location1Key = "PS";
                location2Key = "ED";
            }
            else if (baseType == ResistivityIndexTwoLocationByMd)
            {
                location = Velocity;
                location1Key = "PS";
                location2Key = "MD";
            }
            List<MeasureMetaSection> subSections = new List<MeasureMetaSection>();
            // Both subsections are built from the single location type chosen above, so a ratio
            // always compares two readings of the same kind.
            subSections.Add(CreateItemMetaSection(location, TwoLocation.Location1Key, location1Key, true));
            subSections.Add(CreateItemMetaSection(location, TwoLocation.Location2Key, location2Key, true));
            return CreateItemMetaSectionFull(baseType, null, null, true, null, null, subSections);
        }
        /// <summary>
        /// Maps each two-line measurement type to a line primitive (Distance, VerticalDistance,
        /// TimeSpan or Slope) and a pair of labels. It adds per-result arguments for a few types
        /// and assembles the two line subsections under TwoStraightLine.Line1Key and Line2Key.
        /// </summary>
        private static MeasureMetaSection CreateTwoStraightLine(BaseType baseType)
        {
            BaseType lineType = null;
            string line1Key = string.Empty;
            string line2Key = string.Empty;
            // Left null so that the null-coalescing assignment below can tell whether a branch has
            // already built its own subsections.
            List<MeasureMetaSection> subSections = null;
            if (baseType == TwoDistanceBase)
            {
                lineType = Distance;
                line1Key = "Depth";
                line2Key = "Width";
            }
            else if (baseType == StenosisTwoDistance ||
                baseType == AbRatioTwoDistance)
            {
                lineType = Distance;
                line1Key = "D1";
                line2Key = "D2";
            }
            else if (baseType == StenosisTwoVerticalDistance ||
                baseType == TwoVerticalDistance || baseType == AbRatioTwoVerticalDistance)
            {
                lineType = VerticalDistance;
                line1Key = "D1";
                line2Key = "D2";
            }
            else if (baseType == AbRatioTwoTimeSpan)
            {
                lineType = TimeSpan;
                line1Key = "T1";
                line2Key = "T2";
            }
            else if (baseType == AbRatioTwoSlope)
            {
                lineType = Slope;
                line1Key = "V1";
                line2Key = "V2";
            }
            else if (baseType == AreaPerimeterTwoDistance ||
                baseType == VolumeTwoDistance)
            {
                lineType = Distance;
                line1Key = "L";
                line2Key = "W";
            }
            else if (baseType == HcBpdOfd)
            {
                lineType = Distance;
                line1Key = "BPD";
                line2Key = "OFD";
                subSections = new List<MeasureMetaSection>()
                {
                    CreateDistanceSectionWithProcessors(TwoStraightLine.Line1Key, "BPD",
                        new string[] { "ValueReferenceProcessor" }),
                    CreateDistanceSectionWithProcessors(TwoStraightLine.Line2Key, "OFD",
                        new string[] { "ValueReferenceProcessor" })
                };
            }
            else if (baseType == ResidualUrine)
            {
                lineType = Distance;
                line1Key = "X";
                line2Key = "Y";
            }
            else if (baseType == EfCube || baseType == EfTeich || baseType == MVcf)
            {
                lineType = VerticalDistance;
                line1Key = "LVIDd";
                line2Key = "LVIDs";
            }
            else if (baseType == IvsThck)
            {
                lineType = Distance;
                line1Key = "IVSd";
                line2Key = "IVSs";
            }
            else if (baseType == TeiIndex)
            {
                lineType = TimeSpan;
                line1Key = "C-O dur";
                line2Key = "ET";
            }
            else if (baseType == FS)
            {
                lineType = Distance;
                line1Key = "LVd";
                line2Key = "LVs";
            }
            // An empty dictionary is still passed for types that need no arguments.
            var arguments = new Dictionary<string, List<KeyValuePair<string, string>>>();
            // For these two types, the placeholder argument gets two placeholder entries.
            if (baseType == TwoDistanceBase || baseType == TwoVerticalDistance)
            {
                arguments[MeasureParam.PlaceholderKey] = new List<KeyValuePair<string, string>>()
                { CreatePlaceHoldArg(true), CreatePlaceHoldArg(true) };
            }
            // Reuses the %Stenosis result key but describes it as %FS, so the FS type shows its
            // own caption on a shared result name.
            if (baseType == FS)
            {
                arguments["%Stenosis"] = new List<KeyValuePair<string, string>>()
                { new KeyValuePair<string, string>(MeasureParam.DescriptionKey,"%FS") };
            }
            // Keeps the list built by the HcBpdOfd branch. For every other type it builds two
            // subsections from the chosen lineType and labels.
            subSections = subSections ?? new List<MeasureMetaSection>()
            {
                CreateItemMetaSection(lineType, TwoStraightLine.Line1Key, line1Key, true),
                CreateItemMetaSection(lineType, TwoStraightLine.Line2Key, line2Key, true)
            };
            return CreateItemMetaSectionFull(baseType, null, null, true, null, arguments,
                subSections);
        }
        /// <summary>
        /// Groups the Cube and Teich ejection-fraction variants as children of one section. Their
        /// line layout is defined in CreateTwoStraightLine.
        /// </summary>
        private static MeasureMetaSection CreateEf(BaseType baseType)
        {
            List<MeasureMetaSection> subSections = new List<MeasureMetaSection>();
            subSections.Add(CreateItemMetaSection(EfCube, null, "Cube", true));
            subSections.Add(CreateItemMetaSection(EfTeich, null, "Teich", true));
            return CreateItemMetaSection(baseType, null, null, false, subSections);
        }

        /// <summary>
        /// Builds a three-line measurement whose subsections use the LWHStraightLine L, W and H
        /// keys. ThreeDistanceMean and ThreeDistanceMax relabel those three slots as D1, D2 and D3.
        /// Any other baseType keeps the null type and empty labels.
        /// </summary>
        private static MeasureMetaSection CreateLWHStraightLine(BaseType baseType)
        {
            BaseType lineType = null;
            string lineLKey = string.Empty;
            string lineHKey = string.Empty;
            string lineWKey = string.Empty;
            if (baseType == VolumeThreeDistance)
            {
                lineType = Distance;
                lineLKey = "L";
                lineWKey = "W";
                lineHKey = "H";
            }
            else if (baseType == ThreeDistanceMean || baseType == ThreeDistanceMax)
            {
                lineType = Distance;
                lineLKey = "D1";
                lineWKey = "D2";
                lineHKey = "D3";
            }
            var lwhMetaSectionList = new List<MeasureMetaSection>();
            // These subsections pass false where the two-line factories pass true. Each one also
            // gets a brief annotation equal to its label, for example "L" for VolumeThreeDistance
            // or "D1" for ThreeDistanceMean.
            MeasureMetaSection measureSection = CreateItemMetaSection(lineType, LWHStraightLine.LineLKey, lineLKey, false);
            measureSection.Attributes[MeasureParam.BriefAnnotationKey] = lineLKey;
            lwhMetaSectionList.Add(measureSection);
            // The sections are added in the order L, W, H, which is not the order in which the
            // keys were assigned above.
            measureSection = CreateItemMetaSection(lineType, LWHStraightLine.LineWKey, lineWKey, false);
            measureSection.Attributes[MeasureParam.BriefAnnotationKey] = lineWKey;
            lwhMetaSectionList.Add(measureSection);
            measureSection = CreateItemMetaSection(lineType, LWHStraightLine.LineHKey, lineHKey, false);
            measureSection.Attributes[MeasureParam.BriefAnnotationKey] = lineHKey;
            lwhMetaSectionList.Add(measureSection);
            return CreateItemMetaSectionFull(baseType, null, null, true, null, null, lwhMetaSectionList);
        }
        /// <summary>
        /// Builds four Distance subsections, one for each AFI quadrant key, labelled AFI-Q1 to
        /// AFI-Q4.
        /// </summary>
        private static MeasureMetaSection CreateAfi(BaseType baseType)
        {
            var subSections = new List<MeasureMetaSection>()
            {
                CreateItemMetaSection(Distance, Primitives.Afi.LineQ1Key,"AFI-Q1", true),
                CreateItemMetaSection(Distance, Primitives.Afi.LineQ2Key,"AFI-Q2", true),
                CreateItemMetaSection(Distance, Primitives.Afi.LineQ3Key,"AFI-Q3", true),
                CreateItemMetaSection(Distance, Primitives.Afi.LineQ4Key,"AFI-Q4", true)
            };
            // Runs after construction because it reads each created section's Name and copies it
            // into the brief-annotation attribute.
            foreach (var subSection in subSections)
            {
                subSection.Attributes[MeasureParam.BriefAnnotationKey] = subSection.Name;
            }
            return CreateItemMetaSectionFull(baseType, null, null, true, null, null,
                subSections);
        }
        /// <summary>
        /// Nests two DepthToBaseLine sections, BNR and BNS, each with the Ray-plus-Depth layout
        /// from CreateDepthToBaseLine.
        /// </summary>
        private static MeasureMetaSection CreateBnd(BaseType baseType)
        {
            List<MeasureMetaSection> subSections = new List<MeasureMetaSection>();
            subSections.Add(CreateItemMetaSection(DepthToBaseLine, "BNR", "BNR", true));
            subSections.Add(CreateItemMetaSection(DepthToBaseLine, "BNS", "BNS", true));
            return CreateItemMetaSectionFull(baseType, null, null, true, null, null,
                subSections);
        }

        /// <summary>
        /// Wraps a single VolumeThreeDistance subsection, whose L/W/H lines come from
        /// CreateLWHStraightLine, under the id Prostate Volume.
        /// </summary>
        private static MeasureMetaSection CreatePsad(BaseType baseType)
        {
            List<MeasureMetaSection> subSections = new List<MeasureMetaSection>();
            subSections.Add(CreateItemMetaSection(VolumeThreeDistance, "Prostate Volume",
                "Prostate Vol.", true));
            return CreateItemMetaSectionFull(baseType, null, null, true, null, null, subSections);
        }
        /// <summary>
        /// Builds hip-angle measurements from rays created by CreateBaseLine; any other baseType
        /// throws InvalidOperationException. The α line starts at 45 degrees and, in the two-ray
        /// variant, the β line starts at −45.
        /// </summary>
        private static MeasureMetaSection CreateHIP(BaseType baseType)
        {
            if (baseType == HipOneRay)
            {
                // The one-ray variant uses a baseline plus the α line, and the HIP(α) result gets
                // a single placeholder argument.
                var subSections = new List<MeasureMetaSection>()
                {
                    CreateBaseLine(Ray,
                        Primitives.HipOneRay.BaselineKey,
                        "BaseLine"),
                    CreateBaseLine(Ray,
                        Primitives.HipOneRay.AlphaKey,
                        "Line α",45)
                };
                var arguments = new Dictionary<string, List<KeyValuePair<string, string>>>();
                arguments["HIP(α)"] = new List<KeyValuePair<string, string>>
                {
                    CreatePlaceHoldArg(true)
                };
                return CreateItemMetaSectionFull(baseType, null, null, true, null, arguments, subSections);
            }
            else if (baseType == HipTwoRay)
            {
                // Reuses the HipOneRay baseline and α keys for the first two rays, so both
                // variants share those ids. The β ray is the only line added here.
                var subSections = new List<MeasureMetaSection>()
                {
                    CreateBaseLine(Ray,
                        Primitives.HipOneRay.BaselineKey,
                        "BaseLine"),
                    CreateBaseLine(Ray,
                        Primitives.HipOneRay.AlphaKey,
                        "Line α",45),
                    CreateBaseLine(Ray,
                        Primitives.HipTwoRay.BetaKey,
                        "Line β",-45)
                };
                var arguments = new Dictionary<string, List<KeyValuePair<string, string>>>();
                arguments["HIP(αβ)"] = new List<KeyValuePair<string, string>>
                {
                    CreatePlaceHoldArg(true)
                };
                return CreateItemMetaSectionFull(baseType, null, null, true, null, arguments, subSections);
            }
            else if (baseType == HipTwoAngle)
            {
                var arguments = new Dictionary<string, List<KeyValuePair<string, string>>>();
                arguments["HIP(αβ)"] = new List<KeyValuePair<string, string>>
                {
                     CreatePlaceHoldArg(true)
                };
                var subSections = new List<MeasureMetaSection>()
                {
                    CreateItemMetaSection(HipTwoRay, "Group", null, true),
                    CreateItemMetaSection(HipTwoRay, "Ungroup", null, true),
                };
                var attributes = new List<KeyValuePair<string, string>>()
                {
                     new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey,"Ungroup")
                };
                return CreateItemMetaSectionFull(baseType, null, attributes, true, null, arguments, subSections);
            }
            throw new InvalidOperationException();
        }
        /// <summary>
        /// Builds one ray section with the given id. The description is stored twice: once as an
        /// attribute and once on the Angle result. The initial angle is written with the invariant
        /// culture, so 45 gives "45", −45 gives "-45", and a fractional angle such as 12.5 gives
        /// "12.5" whatever the current culture.
        /// </summary>
        private static MeasureMetaSection CreateBaseLine(BaseType baseType, string id, string description,
            double initialAngle =0)
        {
            var attributes = new List<KeyValuePair<string, string>>()
            {
                 new KeyValuePair<string, string>(MeasureParam.DescriptionKey,description),
                 new KeyValuePair<string, string>(Primitives.Ray.InitializeAngleKey,initialAngle.ToString(CultureInfo.InvariantCulture))
            };

            var arguments = new Dictionary<string, List<KeyValuePair<string, string>>>();
            arguments["Angle"] = new List<KeyValuePair<string, string>>
            {
                 new KeyValuePair<string, string>(MeasureParam.DescriptionKey,description)
            };
            // Passes no subsections, so each ray is a leaf of the hip tree.
            return CreateItemMetaSectionFull(baseType, id, attributes, false, null, arguments);
        }
        /// <summary>
        /// Only VasPlaqueLine and AutoNT are accepted; any other baseType throws
        /// InvalidOperationException. Both get a Distance result expressed in mm.
        /// </summary>
        private static MeasureMetaSection CreateSpecialDistance(BaseType baseType)
        {
            if (baseType == VasPlaqueLine || baseType == AutoNT)
            {
                var arguments = new Dictionary<string, List<KeyValuePair<string, string>>>();
                arguments["Distance"] = new List<KeyValuePair<string, string>>()
                {
                    CreateUnitArgument(Unit.mm)
                };
                return CreateItemMetaSectionFull(baseType, null, null, true, null, arguments);
            }
            throw new InvalidOperationException();
        }
        /// <summary>
        /// Builds a vessel-plaque measurement from a splitter subsection and a line subsection. The
        /// line subsection is the VasPlaqueLine type that CreateSpecialDistance configures with an
        /// mm distance. Max and mean get mm units, and the plaque result gets a placeholder
        /// argument.
        /// </summary>
        private static MeasureMetaSection CreateVasPlaques(BaseType baseType)
        {
            var arguments = new Dictionary<string, List<KeyValuePair<string, string>>>();
            arguments[Primitives.VasPlaques.VasPlaquesCal.MaxKey] = new List<KeyValuePair<string, string>>()
                { CreateUnitArgument(Unit.mm) };
            arguments[Primitives.VasPlaques.VasPlaquesCal.MeanKey] = new List<KeyValuePair<string, string>>()
                { CreateUnitArgument(Unit.mm) };
            arguments[Primitives.VasPlaques.VasPlaquesCal.VasPlaqueKey] = new List<KeyValuePair<string, string>>()
                { CreatePlaceHoldArg(true) };
            List<MeasureMetaSection> subSections = new List<MeasureMetaSection>();
            subSections.Add(CreateItemMetaSection(VasPlaqueSplitter, Primitives.VasPlaques.SplitterKey, null, true));
            subSections.Add(CreateItemMetaSection(VasPlaqueLine, Primitives.VasPlaques.LineKey, null, true));
            return CreateItemMetaSectionFull(baseType, null, null, true, null, arguments, subSections);
        }
        /// <summary>
        /// Builds heart rate from a single TimeSpan subsection labelled Time.
        /// </summary>
        private static MeasureMetaSection CreateHR(BaseType baseType)
        {
            List<MeasureMetaSection> subSections = new List<MeasureMetaSection>();
            subSections.Add(CreateItemMetaSection(TimeSpan, "Time", "Time", true));
            return CreateItemMetaSectionFull(baseType, null, null, true, null, null, subSections);
        }
        /// <summary>
        /// Builds two AreaPerimeter subsections under TwoArea.Area1Key and Area2Key. In each, the
        /// Area result is marked indispensable and the Perimeter result is disabled.
        /// </summary>
        private static MeasureMetaSection CreateTwoArea(BaseType baseType)
        {
            // A single dictionary object is passed to both subsections, so they share the same
            // argument entries.
            var subSectionsArguments = new Dictionary<string, List<KeyValuePair<string, string>>>();
            subSectionsArguments["Area"] = new List<KeyValuePair<string, string>>()
            {
                    new KeyValuePair<string, string>(MeasureParam.IndispensableKey,true.ToString(CultureInfo.InvariantCulture))
            };
            subSectionsArguments["Perimeter"] = new List<KeyValuePair<string, string>>()
            {
                    new KeyValuePair<string, string>(MeasureParam.IsEnabledKey,false.ToString(CultureInfo.InvariantCulture))
            };
            var subSections = new List<MeasureMetaSection>()
            {
                CreateItemMetaSectionFull(
                        AreaPerimeter,
                        TwoArea.Area1Key,
                        null,
                        false,
                        null,
                        subSectionsArguments,
                        null),
                CreateItemMetaSectionFull(
                        AreaPerimeter,
                        TwoArea.Area2Key,
                        null,
                        false,
                        null,
                        subSectionsArguments,
                        null)
            };
            return CreateItemMetaSectionFull(baseType, null, null, true, null, null, subSections);
        }
        /// <summary>
        /// Groups the area-based and diameter-based stenosis types as the Area and Diam variants of
        /// one section. The diameter variant's D1/D2 lines are set in CreateTwoStraightLine.
        /// </summary>
        private static MeasureMetaSection CreateStenosis(BaseType baseType)
        {
            List<MeasureMetaSection> subSections = new List<MeasureMetaSection>();
            subSections.Add(CreateItemMetaSection(StenosisTwoArea, "Area", null, true));
            subSections.Add(CreateItemMetaSection(StenosisTwoDistance, "Diam", null, true));
            return CreateItemMetaSection(baseType, null, null, false, subSections);
        }
        /// <summary>
        /// Collects six A/B ratio variants: area, distance, vertical distance, time span, velocity
        /// and slope. Each child type gets its own labels in CreateTwoStraightLine or
        /// CreateTwoLocation, and only the slope variant is given an extra MVelocity label here.
        /// </summary>
        private static MeasureMetaSection CreateAbRatio(BaseType baseType)
        {
            List<MeasureMetaSection> subSections = new List<MeasureMetaSection>();
            subSections.Add(CreateItemMetaSection(AbRatioTwoArea, "Area", null, true));
            subSections.Add(CreateItemMetaSection(AbRatioTwoDistance, "Diam", null, true));
            subSections.Add(CreateItemMetaSection(AbRatioTwoVerticalDistance, "MDiam", null, true));
            subSections.Add(CreateItemMetaSection(AbRatioTwoTimeSpan, "Time", null, true));
            subSections.Add(CreateItemMetaSection(AbRatioTwoVelocity, "Velocity", null, true));
            subSections.Add(CreateItemMetaSection(AbRatioTwoSlope, "MVelocity", "MVelocity", true));
            return CreateItemMetaSection(baseType, null, null, false, subSections);
        }
        /// <summary>
        /// Offers the resistivity index as two variants, ED and MD, which are the two-location
        /// types that CreateTwoLocation labels PS/ED and PS/MD.
        /// </summary>
        private static MeasureMetaSection CreateResistivityIndex(BaseType baseType)
        {
            List<MeasureMetaSection> subSections = new List<MeasureMetaSection>();
            subSections.Add(CreateItemMetaSection(ResistivityIndexTwoLocationByEd, "ED", null, true));
            subSections.Add(CreateItemMetaSection(ResistivityIndexTwoLocationByMd, "MD", null, true));
            return CreateItemMetaSection(baseType, null, null, false, subSections);
        }
        /// <summary>
        /// Builds gestational-sac measurement from a mean and a max three-distance variant. Its
        /// Distance results are described as GS, and its WorkingMethodKey is set to GSMax, matching
        /// the id of the second subsection.
        /// </summary>
        private static MeasureMetaSection CreateGs(BaseType baseType)
        {
            var arguments = new Dictionary<string, List<KeyValuePair<string, string>>>();
            arguments["Distance"] = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(MeasureParam.DescriptionKey,"GS")
            };
            var subSections = new List<MeasureMetaSection>()
            {
                CreateItemMetaSection(ThreeDistanceMean, "GSMean", "GS Mean", false),
                CreateItemMetaSection(ThreeDistanceMax, "GSMax", "GS Max", false),
            };
            var attributes = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey,"GSMax")
            };
            return CreateItemMetaSectionFull(baseType, null, attributes, true, null, arguments, subSections);
        }
        /// <summary>
        /// Builds a leaf section with no subsections; only the CFVP result is configured, with a
        /// placeholder argument.
        /// </summary>
        private static MeasureMetaSection CreateFlowVelocityProfile(BaseType baseType)
        {
            var arguments = new Dictionary<string, List<KeyValuePair<string, string>>>();
            arguments["CFVP"] = new List<KeyValuePair<string, string>>()
            {
                CreatePlaceHoldArg(true)
            };
            return CreateItemMetaSectionFull(baseType, null, null, true, null, arguments, null);
        }
        /// <summary>
        /// Combines a single-point FlowVelocity variant and a FlowVelocityProfile variant under one
        /// group section.
        /// </summary>
        private static MeasureMetaSection CreateCFVP(BaseType baseType)
        {
            List<MeasureMetaSection> subSections = new List<MeasureMetaSection>();
            subSections.Add(CreateItemMetaSection(FlowVelocity, "Point", null, true));
            subSections.Add(CreateItemMetaSection(FlowVelocityProfile, "Profile", null, true));
            return CreateItemMetaSection(baseType, null, null, false, subSections);
        }
        /// <summary>
        /// Pairs two ManualTrace subsections, one for the intima and one for the vessel wall, keyed
        /// by the TwoManualTrace keys.
        /// </summary>
        private static MeasureMetaSection CreateIMTManualTrace(BaseType baseType)
        {
            var subSections = new List<MeasureMetaSection>()
            {
                CreateItemMetaSection(ManualTrace, Primitives.TwoManualTrace.IntimaKey,"Intima",true),
                CreateItemMetaSection(ManualTrace, Primitives.TwoManualTrace.VesselWallKey,"Vessel Wall",true),
            };
            return CreateItemMetaSectionFull(baseType, null, null, true, null, null, subSections);
        }
        /// <summary>
        /// The manual IMT section has no subsections. Its IMT result gets a placeholder, and only
        /// the average is given an mm unit.
        /// </summary>
        private static MeasureMetaSection CreateManualIMT(BaseType baseType)
        {
            var arguments = new Dictionary<string, List<KeyValuePair<string, string>>>();
            arguments[StraightLine.ManualIMTCal.IMTKey] = new List<KeyValuePair<string, string>>()
            {
                CreatePlaceHoldArg(true)
            };
            arguments[StraightLine.ManualIMTCal.AverageKey] = new List<KeyValuePair<string, string>>()
            {
                CreateUnitArgument(Unit.mm)
            };
            return CreateItemMetaSectionFull(baseType, null, null, true, null, arguments, null);
        }
        /// <summary>
        /// Extends the manual IMT arguments with max and min in mm, plus a successful-points count.
        /// That count is given a Valid Points description instead of a unit because it is a number
        /// of points, not a length.
        /// </summary>
        private static MeasureMetaSection CreateAutoIMT(BaseType baseType)
        {
            var arguments = new Dictionary<string, List<KeyValuePair<string, string>>>();
            arguments[ImtNt.AutoIMT.AutoIMTCal.IMTKey] = new List<KeyValuePair<string, string>>()
            {
                CreatePlaceHoldArg(true)
            };
            arguments[ImtNt.AutoIMT.AutoIMTCal.AverageKey] = new List<KeyValuePair<string, string>>()
            {
                CreateUnitArgument(Unit.mm)
            };
            arguments[ImtNt.AutoIMT.AutoIMTCal.MaxKey] = new List<KeyValuePair<string, string>>()
            {
                CreateUnitArgument(Unit.mm)
            };
            arguments[ImtNt.AutoIMT.AutoIMTCal.MinKey] = new List<KeyValuePair<string, string>>()
            {
                CreateUnitArgument(Unit.mm)
            };
            arguments[ImtNt.AutoIMT.AutoIMTCal.SuccessfulPointsKey] = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(MeasureParam.DescriptionKey,"Valid Points")
            };
            return CreateItemMetaSectionFull(baseType, null, null, true, null, arguments, null);
        }
        /// <summary>
        /// Builds one argument per orientation and statistic by joining the orientation and
        /// statistic key with a dot. For example, Post and the average key give "Post.&lt;average
        /// key&gt;". Two orientations times four statistics give eight keys, in addition to the
        /// shared IMT placeholder.
        /// </summary>
        private static MeasureMetaSection CreateAutoIMTBilateral(BaseType baseType)
        {
            var arguments = new Dictionary<string, List<KeyValuePair<string, string>>>();
            arguments[ImtNt.AutoIMT.AutoIMTCal.IMTKey] = new List<KeyValuePair<string, string>>()
            {
                CreatePlaceHoldArg(true)
            };

            var orientations = new List<string>() { "Post", "Ant" };
            var measureParams = new List<string>() {ImtNt.AutoIMT.AutoIMTCal.AverageKey, ImtNt.AutoIMT.AutoIMTCal.MaxKey,
                ImtNt.AutoIMT.AutoIMTCal.MinKey,ImtNt.AutoIMT.AutoIMTCal.SuccessfulPointsKey };
            foreach (var orientation in orientations)
            {
                foreach (var item in measureParams)
                {
                    // Uses the invariant culture so that the key format does not depend on the
                    // current culture.
                    string key = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}",
                        orientation, item);
                    // The points count gets a description such as Post.Valid Points instead of a
                    // unit. The continue skips the mm unit entry below.
                    if (item.Equals(ImtNt.AutoIMT.AutoIMTCal.SuccessfulPointsKey))
                    {
                        string description = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "{0}.{1}", orientation, "Valid Points");
                        arguments[key] = new List<KeyValuePair<string, string>>()
                        {
                            new KeyValuePair<string, string>(MeasureParam.DescriptionKey,description)
                        };
                        continue;
                    }
                    arguments[key] = new List<KeyValuePair<string, string>>()
                    {
                        CreateUnitArgument(Unit.mm)
                    };
                }
            }
            // Marks the section as the Both IMT type, using the enum's name as the attribute
            // value; this is the only IMT factory here that sets it.
            var attributes = new List<KeyValuePair<string, string>>()
            {
                 new KeyValuePair<string, string>(MeasureParam.IMTTypeKey,Alsaren.Models.AdditionalFeatures.AutoMeasure.IMTType.Both.ToString())
            };

            return CreateItemMetaSectionFull(baseType, null, attributes, true, null, arguments, null);
        }
    }
}
