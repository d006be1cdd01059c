/*
 * Builds the metadata section trees that describe how several measurement items are set up: their
 * alternative working methods, calculator arguments, processors and outputs. Each builder
 * assembles key/value attribute lists, output dictionaries and child sections, then hands them to
 * the shared CreateItemMetaSection and CreateItemMetaSectionFull helpers of the partial class.
 * Processor names are matched by string. Names listed in a ProcessorsKey argument, such as
 * "ValueReferenceProcessor" or "EFWProcessor", are the same strings used as the names of the
 * processor sections created here. For HC and AC, the calculator's processor children are attached
 * after the section is built.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Primitives.AutoOB;
using Alsaren.Models.Base.Measure;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    public static partial class MeasureTypes
    {
        #region Measurement Section Creation Methods

        /// <summary>
        /// Creates a Processor section named "ValueReferenceProcessor" whose attributes point at
        /// another measure item and one of its outputs. For example, ("HC", "Perimeter") yields
        /// ReferenceMeasureItemKey = "HC" and ReferenceTargetOutputIdKey = "Perimeter". The section
        /// name must stay identical to the "ValueReferenceProcessor" entries in the ProcessorsKey
        /// lists below, or those lists stop matching this processor.
        /// </summary>
        private static MeasureMetaSection CreateReferenceMeasureItemProcessorSection(string refItemId,
                                                                                     string targetOutputId)
        {
            // Only two attributes are set, and the arguments go in without checks, so a null id or
            // output is stored as given.
            var extraAttributes =
                new[]
                {
                    new KeyValuePair<string, string>(MeasureParam.ReferenceMeasureItemKey, refItemId),
                    new KeyValuePair<string, string>(MeasureParam.ReferenceTargetOutputIdKey,
                                                     targetOutputId)
                };
            return new MeasureMetaSection("ValueReferenceProcessor", MeasureSectionType.Processor,
                                          extraAttributes);
        }

        /// <summary>
        /// Builds an AC-typed section under the caller's id. It has a "LW" two-distance child whose
        /// L1 and L2 sections can each take their value from the GAEDD processor or from a
        /// referenced item. The description may be null, and it is stored under DescriptionKey
        /// either way.
        /// </summary>
        private static MeasureMetaSection CreateEFWACSection(string id, string description = null)
        {
            var attributes = new List<KeyValuePair<string, string>>
                                 {
                                     new KeyValuePair<string, string>(MeasureParam.DescriptionKey, description)
                                 };

            // The calculator is told which processors it may use. "ValueReferenceProcessor" here
            // must match the section name produced by CreateReferenceMeasureItemProcessorSection.
            var caculatorArguments = new List<KeyValuePair<string, string>>();
            caculatorArguments.Add(CreateAvailableArg(MeasureParam.ProcessorsKey,
                                                      new[] {"GAEDD", "ValueReferenceProcessor"}));

            // The false flag and the two nulls mean no outputs or child sections are set here. The
            // LW child is attached afterwards through UpdateChildSections.
            var ellipseSection = CreateItemMetaSectionFull(AC, id, attributes, false, caculatorArguments, null, null);

            // L1 is described as "APAD" and L2 as "TAD". Each distance lists both processors, so
            // either one can supply that distance.
            var distanceSections = new List<MeasureMetaSection>
                                       {
                                           CreateDistanceSectionWithProcessors("L1", "APAD",
                                                                               new[] {"GAEDD",
                                                                                   "ValueReferenceProcessor"}),
                                           CreateDistanceSectionWithProcessors("L2", "TAD",
                                                                               new[] {"GAEDD",
                                                                                   "ValueReferenceProcessor"})
                                       };

            // The attributes variable is reused for the LW function section. Its description
            // combines both distance labels into "APAD&TAD".
            attributes =
                new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>(MeasureParam.DescriptionKey,
                                                         string.Format("{0}&{1}", "APAD", "TAD"))
                    };
            var functionSection = CreateItemMetaSectionFull(AreaPerimeterTwoDistance, "LW",
                                                            attributes, false, null, null, distanceSections);

            // Attaches the LW function as the only child passed to UpdateChildSections. This must
            // run after both sections exist, because the function section is built from the
            // distance list above.
            UpdateChildSections(ellipseSection, new List<MeasureMetaSection> {functionSection});

            return ellipseSection;
        }

        /// <summary>
        /// Same as CreateEFWACSection but for HC, with the same processor choice. No child function
        /// section is added, so the HC item carries only its calculator arguments.
        /// </summary>
        private static MeasureMetaSection CreateEFWHCSection(string id, string description = null)
        {
            var attributes = new List<KeyValuePair<string, string>>
                                 {
                                     new KeyValuePair<string, string>(MeasureParam.DescriptionKey, description)
                                 };

            var caculatorArguments = new List<KeyValuePair<string, string>>();
            caculatorArguments.Add(CreateAvailableArg(MeasureParam.ProcessorsKey,
                                                      new[] { "GAEDD", "ValueReferenceProcessor" }));

            // Passes no outputs and no child sections. Whatever the HC type brings by default
            // comes from CreateItemMetaSectionFull.
            var ellipseSection = CreateItemMetaSectionFull(HC, id, attributes, false, caculatorArguments, null, null);
            return ellipseSection;
        }

        /// <summary>
        /// Offers two alternatives for this base type: an automatic OB distance ("Auto") and a
        /// plain manual distance ("Manual"). "Manual" is passed as the string argument of the
        /// parent call, matching the id of the second child.
        /// </summary>
        private static MeasureMetaSection CreateOBDistance(BaseType baseType)
        {
            var items = new List<MeasureMetaSection>
                            {
                                CreateItemMetaSection(AutoOBDistance, "Auto", null, true, null, null, new string[0]),
                                CreateItemMetaSection(Distance, "Manual", null, true, null, null, new string[0])
                            };

            return CreateItemMetaSection(baseType, null, null, false, items, "Manual", new string[0]);
        }

        /// <summary>
        /// Builds a bladder volume item with an automatic child and a manual child based on three
        /// distances. The default working method is "Manual", and the single "Volume" output is
        /// expressed in cm3.
        /// </summary>
        private static MeasureMetaSection CreatBladder(BaseType baseType)
        {
            // Formatting the coefficient with the invariant culture keeps the decimal separator a
            // '.' whatever the machine locale is. This lets the stored string be parsed back
            // consistently.
            var kvp = new KeyValuePair<string, string>(MeasureParam.CoefficientKey,
                                                       GeneralFormulas.BladderVolumeCoefficient.
                                                           ToString(CultureInfo.InvariantCulture));

            // Both alternatives get the same coefficient attribute, so automatic and manual
            // volumes use one scale factor.
            var sectionAuto = CreateItemMetaSection(AutoBladder, "Auto", null, true, null, null, new string[0]);
            sectionAuto.Attributes.Add(kvp.Key, kvp.Value);

            var sectionManual = CreateItemMetaSection(VolumeThreeDistance, "Manual", null, true, null, null,
                                                      new string[0]);
            sectionManual.Attributes.Add(kvp.Key, kvp.Value);

            var childSections = new List<MeasureMetaSection> { sectionAuto, sectionManual };

            // Only "Volume" is declared as an output, and its only argument is the unit.
            var outputs = new Dictionary<string, List<KeyValuePair<string, string>>>
                              {
                                  {
                                      "Volume",
                                      new List<KeyValuePair<string, string>>
                                          {
                                              CreateUnitArgument(Unit.cm3)
                                          }
                                      }
                              };
            // WorkingMethodKey "Manual" matches the id of sectionManual, which selects the
            // three-distance method as the starting one.
            var workingArgs = new List<KeyValuePair<string, string>>
                                  {
                                      new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey,
                                                                       "Manual")
                                  };

            return CreateItemMetaSectionFull(baseType, null, workingArgs, true, null, outputs, childSections);
        }

        /// <summary>
        /// Builds the automatic bladder item from two rectangle sections. Their ids are the
        /// AutoBladder image keys and their descriptions are "Transverse" and "Sagittal", so the
        /// automatic primitive can find each image's region by key.
        /// </summary>
        private static MeasureMetaSection CreatAutoBladder(BaseType baseType)
        {
            var childSections = new List<MeasureMetaSection>
                                    {
                                        CreateItemMetaSection(Rect, Primitives.AutoOB.AutoBladder.Image1Key,
                                                              "Transverse", true, null, null, new string[0]),
                                        CreateItemMetaSection(Rect, Primitives.AutoOB.AutoBladder.Image2Key,
                                                              "Sagittal", true, null, null, new string[0])
                                    };
            return CreateItemMetaSectionFull(baseType, null, null, true, null, null, childSections);
        }

        /// <summary>
        /// Builds the HC item with six alternative ways to obtain the head perimeter: BPD&amp;OFD,
        /// ellipse, polygon, spline, trace and auto. The calculator publishes only "Perimeter", and
        /// its processors can fill that value from GAEDD, from a referenced HC item or from
        /// EFWProcessor.
        /// </summary>
        private static MeasureMetaSection CreateHC(BaseType baseType)
        {
            var childSections = new List<MeasureMetaSection>
                                    {
                                        CreateItemMetaSection(HcBpdOfd, "BpdOfd", "BPD&OFD", true, null, null,
                                                              new string[0]),
                                        CreateItemMetaSection(AreaPerimeterEllipse, "Ellipse",
                                                              null, true, null, null, new string[0]),
                                        CreateItemMetaSection(AreaPerimeterPolyline, "Polygon",
                                                              null, true, null, null, new string[0]),
                                        CreateItemMetaSection(AreaPerimeterSpline, "Spline",
                                                              null, true, null, null, new string[0]),
                                        CreateItemMetaSection(AreaPerimeterTrace, "Trace", null,
                                                              true, null, null, new string[0]),
                                        CreateItemMetaSection(AutoPerimeter, "Auto", null, true, null, null,
                                                              new string[0])
                                    };

            // "Ellipse" matches the id of the second child, which selects the ellipse method as
            // the default.
            var workingArgs = new List<KeyValuePair<string, string>>
                                  {
                                      new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey,
                                                                       "Ellipse")
                                  };
            // OutputsKey restricts the calculator to "Perimeter". ProcessorsKey lists the
            // processor names that must match the section names added below.
            var calculatorArgs = new List<KeyValuePair<string, string>>();
            calculatorArgs.Add(new KeyValuePair<string, string>(MeasureParam.OutputsKey, "Perimeter"));
            calculatorArgs.Add(CreateAvailableArg(MeasureParam.ProcessorsKey,
                                                  new[] { "GAEDD", "EFWProcessor" }));

            // "Area" is switched off and "Perimeter" is switched on and marked indispensable.
            // Booleans are written as "True"/"False" strings using the invariant culture.
            var outputs =
                new Dictionary<string, List<KeyValuePair<string, string>>>
                    {
                        {
                            "Area",
                            new List<KeyValuePair<string, string>>
                                {
                                    new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, false.ToString(CultureInfo.InvariantCulture))
                                    }
                            },
                        {
                            "Perimeter",
                            new List<KeyValuePair<string, string>>
                                {
                                    new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, true.ToString(CultureInfo.InvariantCulture)),
                                    new KeyValuePair<string, string>(MeasureParam.IndispensableKey, true.ToString(CultureInfo.InvariantCulture))
                                    }
                            }
                    };

            var section = CreateItemMetaSectionFull(baseType, null, workingArgs, true, calculatorArgs, outputs,
                                                    childSections);
            // Looks through the section's children for a Calculator-typed section. If
            // CreateItemMetaSectionFull did not create one, a new section keyed with CalculatorKey
            // is appended, so the processors below always have a parent.
            var calculator = section.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator);
            if (calculator == null)
            {
                calculator = new MeasureMetaSection(MeasureParam.CalculatorKey, MeasureSectionType.Calculator);
                section.Add(calculator);
            }
            // The three processors are GA for "Perimeter", a value reference to the "HC" item's
            // "Perimeter" output, and a bare "EFWProcessor" section whose name matches the entry
            // in ProcessorsKey.
            var processors = new List<MeasureMetaSection>
                                 {
                                     CreateGAProcessorSection("Perimeter"),
                                     CreateReferenceMeasureItemProcessorSection("HC", "Perimeter"),
                                     new MeasureMetaSection("EFWProcessor", MeasureSectionType.Processor)
                                 };
            UpdateChildSections(calculator, processors);

            return section;
        }

        /// <summary>
        /// Builds the AC item much like CreateHC, with abdominal perimeter alternatives and the
        /// same output and calculator setup. The difference is that the first choice is a "LW"
        /// two-distance function. Here L1 and L2 can come only from ValueReferenceProcessor, unlike
        /// CreateEFWACSection, which also allows GAEDD.
        /// </summary>
        private static MeasureMetaSection CreateAC(BaseType baseType)
        {
            var lSections = new List<MeasureMetaSection>
                                {
                                    CreateDistanceSectionWithProcessors("L1", "APAD",
                                                                        new[] {"ValueReferenceProcessor"}),
                                    CreateDistanceSectionWithProcessors("L2", "TAD",
                                                                        new[] {"ValueReferenceProcessor"})
                                };

            // The description becomes "APAD&TAD", matching the labels of L1 and L2.
            var attributes =
                new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>(MeasureParam.DescriptionKey,
                                                         string.Format("{0}&{1}", "APAD", "TAD"))
                    };
            var functionSection = CreateItemMetaSectionFull(AreaPerimeterTwoDistance, "LW",
                                                            attributes, false, null, null, lSections);
            // The LW function is placed first, followed by the same five area/perimeter methods
            // that HC uses.
            var childSections = new List<MeasureMetaSection>
                                    {
                                        functionSection,
                                        CreateItemMetaSection(AreaPerimeterEllipse, "Ellipse",
                                                              null, true, null, null, new string[0]),
                                        CreateItemMetaSection(AreaPerimeterPolyline, "Polygon",
                                                              null, true, null, null, new string[0]),
                                        CreateItemMetaSection(AreaPerimeterSpline, "Spline",
                                                              null, true, null, null, new string[0]),
                                        CreateItemMetaSection(AreaPerimeterTrace, "Trace", null,
                                                              true, null, null, new string[0]),
                                        CreateItemMetaSection(AutoPerimeter, "Auto", null, true, null, null,
                                                              new string[0])
                                    };

            // The default method is "Ellipse", not the LW function that comes first in the list.
            var workingArgs = new List<KeyValuePair<string, string>>
                                  {
                                      new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey,
                                                                       "Ellipse")
                                  };
            var calculatorArgs = new List<KeyValuePair<string, string>>();
            calculatorArgs.Add(new KeyValuePair<string, string>(MeasureParam.OutputsKey, "Perimeter"));
            calculatorArgs.Add(CreateAvailableArg(MeasureParam.ProcessorsKey,
                                                  new[] { "GAEDD", "EFWProcessor" }));

            // As in CreateHC, Area is disabled and Perimeter is the required output.
            var outputs =
                new Dictionary<string, List<KeyValuePair<string, string>>>
                    {
                        {
                            "Area",
                            new List<KeyValuePair<string, string>>
                                {
                                    new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, false.ToString(CultureInfo.InvariantCulture))
                                    }
                            },
                        {
                            "Perimeter",
                            new List<KeyValuePair<string, string>>
                                {
                                    new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, true.ToString(CultureInfo.InvariantCulture)),
                                    new KeyValuePair<string, string>(MeasureParam.IndispensableKey, true.ToString(CultureInfo.InvariantCulture))
                                    }
                            }
                    };

            var section = CreateItemMetaSectionFull(baseType, null, workingArgs, true, calculatorArgs, outputs,
                                                    childSections);
            // Finds the calculator, or creates and appends one, before the processors are
            // attached. Without this step UpdateChildSections would have no calculator to fill.
            var calculator = section.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator);
            if (calculator == null)
            {
                calculator = new MeasureMetaSection(MeasureParam.CalculatorKey, MeasureSectionType.Calculator);
                section.Add(calculator);
            }
            // The reference processor targets the "AC" item's "Perimeter", so a value already
            // measured for AC can be reused instead of being drawn again.
            var processors = new List<MeasureMetaSection>
                                 {
                                     CreateGAProcessorSection("Perimeter"),
                                     CreateReferenceMeasureItemProcessorSection("AC", "Perimeter"),
                                     new MeasureMetaSection("EFWProcessor", MeasureSectionType.Processor)
                                 };
            UpdateChildSections(calculator, processors);
            return section;
        }

        /// <summary>
        /// Builds a curve length item that can be measured as a straight distance, a spline, a
        /// polygon or a trace. "Polygon" is the default, and the single "Distance" output is
        /// described as "Length".
        /// </summary>
        private static MeasureMetaSection CreateCurveLength(BaseType baseType)
        {
            var item = new List<MeasureMetaSection>
                           {
                               CreateItemMetaSection(Distance, "Distance", null, true, null, null, new string[0]),
                               CreateItemMetaSection(CurveLengthSpline, "Spline", null, true, null, null,
                                                     new string[0]),
                               CreateItemMetaSection(CurveLengthPolyline, "Polygon", null, true, null, null,
                                                     new string[0]),
                               CreateItemMetaSection(CurveLengthTrace, "Trace", null, true, null, null,
                                                     new string[0])
                           };

            // "Polygon" matches the third child's id. Changing a child id without changing this
            // value leaves no matching default.
            var workingArgs = new List<KeyValuePair<string, string>>
                                  {
                                      new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey,
                                                                       "Polygon")
                                  };
            // The output keeps the id "Distance" but is described as "Length". Any lookup by
            // output id has to use "Distance".
            var outputs = new Dictionary<string, List<KeyValuePair<string, string>>>
                              {
                                  {
                                      "Distance",
                                      new List<KeyValuePair<string, string>>
                                          {
                                              new KeyValuePair<string, string>(MeasureParam.DescriptionKey,
                                                                               "Length")
                                              }
                                      }
                              };
            return CreateItemMetaSectionFull(baseType, null, workingArgs, true, null, outputs, item);
        }

        #endregion
    }
}
