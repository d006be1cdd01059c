/*
 * Builds the default measurement metadata as a tree of MeasureMetaSection nodes.
 * CreateRootApplication assembles an application root with seven measure-mode children, and the
 * remaining factories produce item nodes with their child sections. CreateItem is the shared
 * builder. It turns optional arguments into item attributes and, when outputs, a referenced output
 * item or any per-output data are given, attaches one Calculator child that holds outputs, units,
 * descriptions and processors. AddProcess fills in a calculator's processor children, and the
 * composite factories (two-line, pelvic floor, CTAR, hip rays) call CreateItem for the parent and
 * each child before nesting them. All attributes are strings, so enums are stored by name and
 * numbers are written with the invariant culture.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Alsaren.Infrastructure.Enums;
    using Alsaren.Models.AdditionalFeatures.AutoMeasure;
    using Alsaren.Modules.MeasureModule.Formulas;
    using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Models.Base.Measure;

    /// <summary>
    /// Measure application related default data, including
    /// built-in folders, items.
    /// </summary>
    internal partial class MeasureAppMetas
    {
        private partial class ItemsConfiguration
        {
            #region Measure Modes And Folders
            /// <summary>
            /// Builds a new tree on every call. Each mode has the same shape: one default folder
            /// child from its own folder factory, and both the working-folders and default-folder
            /// attributes set to "General". The modes are added in a fixed order: Tissue, Flow,
            /// TissueTM, Doppler, Undefined, Tissue3D, EI.
            /// </summary>
            public MeasureMetaSection CreateRootApplication()
            {
                MeasureMetaSection root = new MeasureMetaSection("Root", MeasureSectionType.Application);
                // Only the root carries the version attribute; the mode sections built below get
                // none.
                root.Attributes["Version"] = "1.0.0.1";

                MeasureMetaSection tissueModeMeta =
                    new MeasureMetaSection("Tissue", MeasureSectionType.MeasureMode);
                tissueModeMeta.Add(CreateTissueDefaultFolder());
                tissueModeMeta.Attributes[MeasureParam.WorkingFoldersKey] = "General";
                tissueModeMeta.Attributes[MeasureParam.DefaultFolderKey] = "General";
                root.Add(tissueModeMeta);

                MeasureMetaSection flowModeMeta =
                    new MeasureMetaSection("Flow", MeasureSectionType.MeasureMode);
                flowModeMeta.Add(CreateFlowDefaultFolder());
                flowModeMeta.Attributes[MeasureParam.WorkingFoldersKey] = "General";
                flowModeMeta.Attributes[MeasureParam.DefaultFolderKey] = "General";
                root.Add(flowModeMeta);

                MeasureMetaSection tissueTMModeMeta =
                    new MeasureMetaSection("TissueTM", MeasureSectionType.MeasureMode);
                tissueTMModeMeta.Add(CreateTissueTMDefualtFolder());
                tissueTMModeMeta.Attributes[MeasureParam.WorkingFoldersKey] = "General";
                tissueTMModeMeta.Attributes[MeasureParam.DefaultFolderKey] = "General";
                root.Add(tissueTMModeMeta);

                MeasureMetaSection dopplerModeMeta =
                    new MeasureMetaSection("Doppler", MeasureSectionType.MeasureMode);
                dopplerModeMeta.Add(CreateDopplerDefualtFolder());
                dopplerModeMeta.Attributes[MeasureParam.WorkingFoldersKey] = "General";
                dopplerModeMeta.Attributes[MeasureParam.DefaultFolderKey] = "General";
                root.Add(dopplerModeMeta);

                MeasureMetaSection undefinedModeMeta =
                    new MeasureMetaSection("Undefined", MeasureSectionType.MeasureMode);
                undefinedModeMeta.Add(CreateUnDefinedDefualtFolder());
                undefinedModeMeta.Attributes[MeasureParam.WorkingFoldersKey] = "General";
                undefinedModeMeta.Attributes[MeasureParam.DefaultFolderKey] = "General";
                root.Add(undefinedModeMeta);

                MeasureMetaSection tissue3DModeMeta =
                    new MeasureMetaSection("Tissue3D", MeasureSectionType.MeasureMode);
                tissue3DModeMeta.Add(CreateTissue3DDefualtFolder());
                tissue3DModeMeta.Attributes[MeasureParam.WorkingFoldersKey] = "General";
                tissue3DModeMeta.Attributes[MeasureParam.DefaultFolderKey] = "General";
                root.Add(tissue3DModeMeta);

                MeasureMetaSection eiModeMeta =
                    new MeasureMetaSection("EI", MeasureSectionType.MeasureMode);
                eiModeMeta.Add(CreateEIDefualtFolder());
                eiModeMeta.Attributes[MeasureParam.WorkingFoldersKey] = "General";
                eiModeMeta.Attributes[MeasureParam.DefaultFolderKey] = "General";
                root.Add(eiModeMeta);

                return root;
            }
            #endregion
            
            #region Common Items
            /// <summary>
            /// Builds an item section whose attributes always include the base type. Prefix,
            /// category, description, brief annotation, coefficient, IMT type and repetition are
            /// added only when supplied, and null and empty strings both count as absent. At most
            /// one Calculator child is created, and later steps reuse it. If none of outputs,
            /// refOutputItem, calcArgs, outPutsUnit, outputsBriefDesc, outputsDesc or primaryOutput
            /// is supplied, the item has no children; CreateNt shows this with only a base type.
            /// </summary>
            private MeasureMetaSection CreateItem(
                string id, 
                BaseType baseType, 
                string refOutputItem = null,
                string prefix = null,
                string category = null,
                string outputs = null, 
                string description = null,
                string coefficient = null,
                Dictionary<string, Unit> outPutsUnit = null,
                IMTType? imtType = null,
                string breifAnnotation = null,
                string primaryOutput = null,
                bool efwProcess = false,
                RepetitionType? repetitionType = null,
                Dictionary<string, string> calcArgs = null,
                Dictionary<string, string> outputsBriefDesc = null,
                Dictionary<string, string> outputsDesc = null
                )
            {
                // The base type is stored by its enum name, so it is the one attribute every item
                // built here carries.
                Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    { MeasureParam.BaseTypeKey, baseType.ToString() },
                };

                if (!string.IsNullOrEmpty(prefix))
                {
                    parameters.Add(MeasureParam.PrefixKey, prefix);
                }
                if (!string.IsNullOrEmpty(category))
                {
                    parameters.Add(MeasureParam.CategoryKey, category);
                }
                if (!string.IsNullOrEmpty(description))
                {
                    parameters.Add(MeasureParam.DescriptionKey, description);
                }
                if (!string.IsNullOrEmpty(breifAnnotation))
                {
                    parameters.Add(MeasureParam.BriefAnnotationKey, breifAnnotation);
                }
                if (!string.IsNullOrEmpty(coefficient))
                {
                    parameters.Add(MeasureParam.CoefficientKey, coefficient);
                }
                // The null case is excluded here, so ToString on the nullable writes the enum
                // member name.
                if (imtType != null)
                {
                    parameters.Add(MeasureParam.IMTTypeKey, imtType.ToString());
                }
                // Repetition is turned into text by MeasureParamConverters rather than by
                // ToString, so the stored text is whatever that converter produces.
                if (repetitionType != null)
                {
                    parameters.Add(MeasureParam.RepetitionKey, 
                        MeasureParamConverters.ConvertToString(repetitionType.Value));
                }

                MeasureMetaSection itemMeta = new MeasureMetaSection(id, MeasureSectionType.Item, parameters);

                // There are two branches. With outputs, the calculator starts with the Outputs
                // attribute and may also get processors. Without outputs, a calculator is made
                // only when there is an output item to reference, and then it carries processors
                // alone.
                if (!string.IsNullOrEmpty(outputs))
                {
                    Dictionary<string, string> argCalculator =
                       new Dictionary<string, string>()
                       {
                           {MeasureParam.OutputsKey, outputs }
                       };

                    MeasureMetaSection sectionOfCalculator = new MeasureMetaSection("Calculator",
                            MeasureSectionType.Calculator, argCalculator);

                    if (!string.IsNullOrEmpty(refOutputItem))
                    {
                        this.AddProcess(ref sectionOfCalculator, refOutputItem, efwProcess);
                    }

                    itemMeta.Add(sectionOfCalculator);
                }
                else
                {
                    if (!string.IsNullOrEmpty(refOutputItem))
                    {
                        MeasureMetaSection sectionOfCalculator = new MeasureMetaSection("Calculator",
                            MeasureSectionType.Calculator);
                        this.AddProcess(ref sectionOfCalculator, refOutputItem, efwProcess);
                        itemMeta.Add(sectionOfCalculator);
                    }
                }


                // Any per-output or calculator argument requires a calculator to exist.
                // FirstOrDefault finds the one built above first, so all settings land on the same
                // calculator. For example, CreateACItem passes both outputs and primaryOutput, so
                // its primary output joins the Outputs and Processors attributes on the single
                // calculator from the first branch.
                MeasureMetaSection currentCalculator = null;
                if ((calcArgs!=null && calcArgs.Count>0)
                    || (outPutsUnit!=null && outPutsUnit.Count>0)
                    || (outputsBriefDesc!=null && outputsBriefDesc.Count>0)
                    || (outputsDesc != null && outputsDesc.Count > 0)
                    || !string.IsNullOrEmpty(primaryOutput)
                    )
                {
                    // From here on, currentCalculator is non-null whenever any of the blocks below
                    // runs, because those blocks test the same conditions that let this block run.
                    currentCalculator = 
                        itemMeta.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator);
                    if (currentCalculator == null)
                    {
                        currentCalculator = new MeasureMetaSection("Calculator",
                       MeasureSectionType.Calculator);
                        itemMeta.Add(currentCalculator);
                    }
                }

                if (calcArgs != null && calcArgs.Count > 0)
                {
                    // The Outputs key is skipped, so calcArgs cannot replace the list that came
                    // from the outputs argument. Every other key is written through the indexer,
                    // so it overwrites any earlier value on the calculator.
                    foreach (var argItem in calcArgs.Where(argItem=>argItem.Key != MeasureParam.OutputsKey))
                    {
                        currentCalculator.Attributes[argItem.Key] = calcArgs[argItem.Key];
                    }
                }

                // Each of the three dictionaries adds its own OutPut child for every key. A key
                // that appears in both outPutsUnit and outputsDesc therefore yields two OutPut
                // sections with that name: one holding the unit and one holding the description.
                // Units are stored by enum name.
                if (outPutsUnit != null && outPutsUnit.Count > 0)
                {
                    foreach (var outputKeyUnit in outPutsUnit)
                    {
                        MeasureMetaSection outputSetion = new MeasureMetaSection(outputKeyUnit.Key
                            , MeasureSectionType.OutPut);
                        outputSetion.Attributes.Add(MeasureParam.UnitKey, outputKeyUnit.Value.ToString());
                        currentCalculator.Add(outputSetion);
                    }
                }

                if (outputsBriefDesc != null && outputsBriefDesc.Count > 0)
                {
                    foreach (var outputBriefDesc in outputsBriefDesc)
                    {
                        MeasureMetaSection outputSetion = new MeasureMetaSection(outputBriefDesc.Key
                            , MeasureSectionType.OutPut);
                        outputSetion.Attributes.Add(MeasureParam.BriefAnnotationKey, outputBriefDesc.Value.ToString());
                        currentCalculator.Add(outputSetion);
                    }
                }

                if (outputsDesc != null && outputsDesc.Count > 0)
                {
                    foreach (var outputDesc in outputsDesc)
                    {
                        MeasureMetaSection outputSetion = new MeasureMetaSection(outputDesc.Key
                            , MeasureSectionType.OutPut);
                        outputSetion.Attributes.Add(MeasureParam.DescriptionKey, outputDesc.Value);
                        currentCalculator.Add(outputSetion);
                    }
                }

                // The primary output is written through the indexer, so it overwrites a
                // primary-output value that calcArgs may have set just above.
                if (!string.IsNullOrEmpty(primaryOutput))
                {
                    currentCalculator.Attributes[MeasureParam.PrimaryOutputKey] = primaryOutput;
                }
                return itemMeta;
            }

            /// <summary>
            /// Adds processor configuration to a calculator and does nothing when the calculator is
            /// null. The Processors attribute lists processor ids separated by ';': either "GAEDD"
            /// alone, or "GAEDD;EFWProcessor" when efwProcessor is true. A GAEDD processor child is
            /// always added with its id and the referenced output item. The EFWProcessor child
            /// carries only its id.
            /// </summary>
            private void AddProcess(ref MeasureMetaSection calculatorSection, string refOutputItem
                               , bool efwProcessor )
            {
                if (calculatorSection != null)
                {
                    calculatorSection.Attributes.Add(MeasureParam.ProcessorsKey, 
                        efwProcessor ? string.Format("{0}{1}{2}", "GAEDD"
                        , ';',
                        "EFWProcessor") : "GAEDD");

                    // GAEDD is the only processor that records refOutputItem, for example "Area"
                    // or "Perimeter" from the callers below.
                    MeasureMetaSection gaeddSection = new MeasureMetaSection("GAEDD",
                        MeasureSectionType.Processor);
                    gaeddSection.Attributes.Add(MeasureParam.IdKey, "GAEDD");
                    gaeddSection.Attributes.Add(MeasureParam.RefOutputItemKey, refOutputItem);
                    calculatorSection.Add(gaeddSection);

                    if (efwProcessor)
                    {
                        // The variable is reused for the second processor. The GAEDD section is
                        // already attached to the calculator, so reassigning the variable does not
                        // remove it.
                        gaeddSection = new MeasureMetaSection("EFWProcessor" 
                            , MeasureSectionType.Processor);
                        gaeddSection.Attributes.Add(MeasureParam.IdKey, "EFWProcessor");
                        calculatorSection.Add(gaeddSection);
                    }
                }
            }


            #region
            /// <summary>
            /// Create a item meta only with two straight lines as children.
            /// </summary>
            private MeasureMetaSection CreateTwoStraightLine(string id
                , BaseType baseType
                , BaseType childBaseType
                , string l1Desc = null
                , string l2Desc = null
                , string refOutputItem = null
                , string prefix = null
                , string category = null
                , string outputs = null
                , Dictionary<string, Unit> outPutsUnit = null
                , string coefficient = null
                , string briefAnnotation = null
                )
            {
                // Arguments are passed by position up to the brief annotation, with description
                // and IMT type given as null. The parent therefore has no description of its own;
                // only its lines do.
                MeasureMetaSection twoStraightLineMeta = this.CreateItem(id
                    , baseType, refOutputItem, prefix, category, outputs, null, coefficient, outPutsUnit
                    , null, briefAnnotation);

                MeasureMetaSection oneDistanceMeta = this.CreateItem(TwoStraightLine.Line1Key
                    , childBaseType, description: l1Desc);
                twoStraightLineMeta.Add(oneDistanceMeta);

                oneDistanceMeta = this.CreateItem(TwoStraightLine.Line2Key
                    , childBaseType, description: l2Desc);
                twoStraightLineMeta.Add(oneDistanceMeta);

                return twoStraightLineMeta;
            }
            #endregion

            #region
            /// <summary>
            /// Create a item meta that offers several measure methods.
            /// </summary>
            /// <param name="availableMethods">available measure methods.</param>
            private MeasureMetaSection CreateMultiMethodItem(string id
                , BaseType baseType, string availableMethods = null, string refOutputItem = null
                , string prefix = null
                , string category = null
                , string outputs = null
                , string breifAnnotation = null
                , string workingMethod = null
                , Dictionary<string, Unit> outPutsUnit = null
                )
            {
                // Only outputs, brief annotation and units are passed through to CreateItem.
                // Description, coefficient and the EFW flag are not, so these items never get an
                // EFWProcessor child.
                MeasureMetaSection itemMeta = this.CreateItem(id, baseType, refOutputItem, prefix, category
                    , outputs, breifAnnotation: breifAnnotation, outPutsUnit: outPutsUnit);
                if (!string.IsNullOrEmpty(availableMethods))
                {
                    // Available methods are added with Add, while the working method is set
                    // through the indexer and overwrites any existing value for that key.
                    itemMeta.Attributes.Add(MeasureParam.AvailableMethodsKey, availableMethods);
                }

                if (!string.IsNullOrEmpty(workingMethod))
                {
                    itemMeta.Attributes[MeasureParam.WorkingMethodKey] = workingMethod;
                }

                return itemMeta;
            }

            /// <summary>
            /// Create a measure meta section of ac.
            /// </summary>
            private MeasureMetaSection CreateACItem()
            {
                // refOutputItem and outputs are both "Perimeter", and prefix and category are
                // null. The result is an AC item with a NotRepeat repetition attribute. Its one
                // calculator holds Outputs "Perimeter", PrimaryOutput "Perimeter" and Processors
                // "GAEDD;EFWProcessor", plus a GAEDD child referencing Perimeter and an
                // EFWProcessor child.
                return this.CreateItem("AC", MeasureTypes.AC, "Perimeter", null, null
                    , "Perimeter", primaryOutput: "Perimeter", efwProcess: true, repetitionType: RepetitionType.NotRepeat);
            }

            /// <summary>
            ///  Create a item meta with area and perimeter outputs.
            /// </summary>
            /// <param name="availableMethods">available measure methods.</param>
            private MeasureMetaSection CreateAreaPerimeter(string id
                , BaseType baseType, string availableMethods = null, string refOutputItem = null
                , string prefix = null
                , string category = null
                , string outputs = null
                , string description = null
                , string breifAnnotation = null
                , bool efwProcessor = false
                )
            {

                // Repeats CreateItem's attribute and calculator steps for prefix, category,
                // description and brief annotation, but takes no coefficient, units, IMT type or
                // repetition. It picks the primary output itself, setting it only when outputs is
                // exactly "Area" or exactly "Perimeter". Any other string, including one naming
                // both outputs, leaves the calculator without a primary output.
                Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    { MeasureParam.BaseTypeKey, baseType.ToString() },
                };

                if (!string.IsNullOrEmpty(prefix))
                {
                    parameters.Add(MeasureParam.PrefixKey, prefix);
                }
                if (!string.IsNullOrEmpty(category))
                {
                    parameters.Add(MeasureParam.CategoryKey, category);
                }
                if (!string.IsNullOrEmpty(description))
                {
                    parameters.Add(MeasureParam.DescriptionKey, description);
                }
                if (!string.IsNullOrEmpty(breifAnnotation))
                {
                    parameters.Add(MeasureParam.BriefAnnotationKey, breifAnnotation);
                }

                MeasureMetaSection itemMeta = new MeasureMetaSection(id, MeasureSectionType.Item, parameters);

                if (!string.IsNullOrEmpty(outputs))
                {
                    Dictionary<string, string> argCalculator =
                       new Dictionary<string, string>()
                       {
                           {MeasureParam.OutputsKey, outputs }
                       };

                    MeasureMetaSection sectionOfCalculator = new MeasureMetaSection("Calculator",
                        MeasureSectionType.Calculator, argCalculator);

                    if (outputs== "Area")
                    {
                        sectionOfCalculator.Attributes[MeasureParam.PrimaryOutputKey] = "Area";
                    }
                    else if(outputs == "Perimeter")
                    {
                        sectionOfCalculator.Attributes[MeasureParam.PrimaryOutputKey] = "Perimeter";
                    }

                    // Processors are attached to the same calculator that holds Outputs, so GAEDD
                    // and, if requested, EFWProcessor sit beside the primary output.
                    if (!string.IsNullOrEmpty(refOutputItem))
                    {
                        this.AddProcess(ref sectionOfCalculator, refOutputItem, efwProcessor);
                    }

                    itemMeta.Add(sectionOfCalculator);
                }
                else
                {
                    // Without outputs, the calculator exists only to carry the processors for
                    // refOutputItem.
                    if (!string.IsNullOrEmpty(refOutputItem))
                    {
                        MeasureMetaSection sectionOfCalculator = new MeasureMetaSection("Calculator",
                            MeasureSectionType.Calculator);
                        this.AddProcess(ref sectionOfCalculator, refOutputItem, efwProcessor);
                        itemMeta.Add(sectionOfCalculator);
                    }
                }

                // Available methods are added last, as an attribute of the item rather than of its
                // calculator.
                if (!string.IsNullOrEmpty(availableMethods))
                {
                    itemMeta.Attributes.Add(MeasureParam.AvailableMethodsKey, availableMethods);
                }

                return itemMeta;
            }
            #endregion

            #region Pelvic floor
            /// <summary>
            /// Builds a two-line item with Distance-type lines described as Depth and Width. The
            /// parent gets no calculator, because no outputs, units or referenced item are passed.
            /// Each line then receives its own calculator with a Distance output in cm.
            /// </summary>
            private MeasureMetaSection CreateRectocele()
            {
                MeasureMetaSection rectoceleMeta = 
                              this.CreateTwoStraightLine("Rectocele", MeasureTypes.TwoDistanceBase, MeasureTypes.Distance
                              , "Depth", "Width");

                // Only Item children are changed. Here those are the two lines; a Calculator child
                // on the parent would be skipped.
                foreach (MeasureMetaSection metaItem in rectoceleMeta)
                {
                    if (metaItem.SectionType == MeasureSectionType.Item)
                    {
                        MeasureMetaSection itemOfOutput = metaItem as MeasureMetaSection;
                        itemOfOutput.Add(this.CreateCalculatorWithOutputUnit("Distance", Unit.cm));
                    }
                }

                return rectoceleMeta;
            }

            /// <summary>
            /// The parent receives a calculator with an Area output in cm2 and a Perimeter output
            /// in cm, plus the brief annotation "LH Stress". The lines D1 and D2 each receive their
            /// own Distance calculator in cm.
            /// </summary>
            private MeasureMetaSection CreateLevatorHiatusStress()
            {
                MeasureMetaSection lhsMeta =
                              this.CreateTwoStraightLine("Levator Hiatus Stress", 
                              MeasureTypes.AreaPerimeterTwoDistance, MeasureTypes.Distance,
                              "D1", "D2", outPutsUnit:
                              new Dictionary<string, Unit>
                              { {"Area", Unit.cm2}, {"Perimeter", Unit.cm} }
                              , briefAnnotation:"LH Stress");

                // The Item filter matters here: it keeps the parent's own Area/Perimeter
                // calculator from getting a Distance calculator of its own, so only D1 and D2 are
                // changed.
                foreach (MeasureMetaSection metaItem in lhsMeta)
                {
                    if (metaItem.SectionType == MeasureSectionType.Item)
                    {
                        MeasureMetaSection itemOfOutput = metaItem as MeasureMetaSection;
                        itemOfOutput.Add(this.CreateCalculatorWithOutputUnit("Distance", Unit.cm));
                    }
                }

                return lhsMeta;
            }

            #region FS
            /// <summary>
            /// Produces the same "%FS" layout, with lines described as LVd and LVs, for whatever
            /// parent and line base types the caller passes. No calculator or units are added.
            /// </summary>
            private MeasureMetaSection CreateFS(BaseType baseType, BaseType childBaseType)
            {
                MeasureMetaSection fsMeta
                    = this.CreateTwoStraightLine("%FS", baseType, childBaseType, "LVd", "LVs");
                return fsMeta;
            }
            #endregion
            #endregion

            private MeasureMetaSection CreateBladder()
            {
                // The coefficient from GeneralFormulas is written with the invariant culture, so
                // it always uses '.' as the decimal separator whatever the current locale. The
                // Volume unit creates a calculator with a single output in cm3.
                MeasureMetaSection bladderMeta =
                    this.CreateItem("Bladder", MeasureTypes.Bladder, prefix: "Bladder",
                    description: "Bladder Vol."
                    , coefficient: GeneralFormulas.BladderVolumeCoefficient.ToString(CultureInfo.InvariantCulture)
                    , outPutsUnit: new Dictionary<string, Unit>() { { "Volume", Unit.cm3} });
                // The working method is set on the item after CreateItem returns, because
                // CreateItem has no parameter for it.
                bladderMeta.Attributes[MeasureParam.WorkingMethodKey] = "Manual";
                return bladderMeta;
            }

            private MeasureMetaSection CreateNt()
            {
                // Only the base type is passed, so the NT item has no calculator. Its attributes
                // are the base type and the working method set below.
                MeasureMetaSection ntMeta =
                     this.CreateItem("NT", MeasureTypes.NT);
                ntMeta.Attributes[MeasureParam.WorkingMethodKey] = "Manual";
                return ntMeta;
            }


            #region Folder Items 
            private MeasureMetaSection CreateAxTorFTA(string id)
            {
                // The caller supplies the id, so one configuration serves several items. With
                // outputs "Area", the primary output is Area. With refOutputItem "Area" and
                // efwProcessor true, the Processors attribute is "GAEDD;EFWProcessor", with GAEDD
                // referencing Area.
                MeasureMetaSection axMeta =
                    this.CreateAreaPerimeter(id, MeasureTypes.AreaPerimeter, refOutputItem: "Area", outputs: "Area"
                    , efwProcessor: true);
                axMeta.Attributes[MeasureParam.WorkingMethodKey] 
                    = "Ellipse";
                return axMeta;
            }

            private MeasureMetaSection CreateCTAR()
            {
                MeasureMetaSection ctarMeta =  
                    this.CreateItem("CTAR", MeasureTypes.StenosisTwoArea);

                // A2 is built directly rather than through CreateItem, so it carries only the two
                // attributes set here and no calculator. The base type is stored by enum name, the
                // same form CreateItem uses.
                MeasureMetaSection itemMeta = new MeasureMetaSection("A2", MeasureSectionType.Item);
                itemMeta.Attributes[MeasureParam.BaseTypeKey] = MeasureTypes.AreaPerimeter.ToString();
                itemMeta.Attributes[MeasureParam.WorkingMethodKey] = "Ellipse";
                // The CTAR parent itself has no calculator and receives A2 as its only child.
                ctarMeta.Add(itemMeta);

                return ctarMeta;
            }

            private MeasureMetaSection CreateThc()
            {
                // With outputs "Perimeter", the primary output becomes Perimeter. efwProcessor
                // keeps its default of false, so Processors is just "GAEDD", with one GAEDD child
                // referencing Perimeter.
                MeasureMetaSection thcMeta
                    = this.CreateAreaPerimeter("ThC", MeasureTypes.AreaPerimeter,
                    refOutputItem: "Perimeter", outputs: "Perimeter");
                thcMeta.Attributes[MeasureParam.WorkingMethodKey] 
                    = "Ellipse";
                return thcMeta;
            }
            #endregion

            /// <summary>
            /// Returns a standalone calculator with a single output and its unit, without an
            /// Outputs attribute or processors. Every call builds new sections, so each line in
            /// CreateRectocele and CreateLevatorHiatusStress gets its own calculator.
            /// </summary>
            private MeasureMetaSection CreateCalculatorWithOutputUnit(string outputKey, Unit unit)
            {
                MeasureMetaSection calcMeta = new MeasureMetaSection("Calculator", MeasureSectionType.Calculator);
                MeasureMetaSection outputMeta = new MeasureMetaSection(outputKey, MeasureSectionType.OutPut);
                outputMeta.Attributes.Add(MeasureParam.UnitKey, unit.ToString());
                calcMeta.Add(outputMeta);
                return calcMeta;
            }

            /// <summary>
            /// Builds a HipOneRay item with a single Ray child under the alpha key.
            /// </summary>
            private MeasureMetaSection CreatHipOneRay(string id, double angleAlpha)
            {
                MeasureMetaSection hoMeta = this.CreateItem(id, MeasureTypes.HipOneRay);
                MeasureMetaSection alphaMeta = this.CreateItem(HipOneRay.AlphaKey, MeasureTypes.Ray);
                // The initial angle is written with the invariant culture, so 12.5 is stored as
                // "12.5" even under a culture that uses a comma as the decimal separator.
                alphaMeta.Attributes.Add(Ray.InitializeAngleKey, angleAlpha.ToString(CultureInfo.InvariantCulture));
                hoMeta.Add(alphaMeta);
                return hoMeta;
            }

            private MeasureMetaSection CreateHipTwoRay(string id, double angleAlpha, double angleBeta)
            {
                // Builds a HipTwoRay item whose children are an alpha ray and a beta ray, each
                // with its own initial angle written in the invariant culture.
                MeasureMetaSection htrMeta = this.CreateItem(id, MeasureTypes.HipTwoRay);

                var alphaMeta = this.CreateItem(HipOneRay.AlphaKey, MeasureTypes.Ray);
                alphaMeta.Attributes.Add(Ray.InitializeAngleKey, angleAlpha.ToString(CultureInfo.InvariantCulture));
                var betaMeta = this.CreateItem(HipTwoRay.BetaKey, MeasureTypes.Ray);
                betaMeta.Attributes.Add(Ray.InitializeAngleKey, angleBeta.ToString(CultureInfo.InvariantCulture));

                // Alpha is added before beta, so the rays appear in that order among the children.
                htrMeta.Add(alphaMeta);
                htrMeta.Add(betaMeta);
                return htrMeta;
            }

            private MeasureMetaSection CreateHipTwoAngle(string id, double angleAlpha, double angleBeta)
            {
                // Builds a HipTwoAngle item with two HipTwoRay children, named Group and Ungroup,
                // that start from the same angles.
                MeasureMetaSection hrtMeta = this.CreateItem(id, MeasureTypes.HipTwoAngle);

                // Each CreateHipTwoRay call builds new ray sections, so the Group and Ungroup
                // subtrees share no nodes, and changing one leaves the other as built.
                var groupRayMeta = this.CreateHipTwoRay("Group", angleAlpha, angleBeta);                
                var ungroupRayMeta = this.CreateHipTwoRay("Ungroup", angleAlpha, angleBeta);

                hrtMeta.Add(groupRayMeta);
                hrtMeta.Add(ungroupRayMeta);

                return hrtMeta;
            }
            #endregion
        }
    }
}
