/*
 * Builds measurement menu metadata as trees of MeasureMetaSection: folders hold items, and items
 * hold child steps or a Calculator section whose OutPut sections describe results. The three
 * default-folder builders fill a folder with items, then join the names of the folder's direct
 * children with ';' into the working-items attribute and set "Distance" as the default item. The
 * remaining helpers compose compound items on top of CreateItem. A flow area by VTI item gets a
 * diameter and two trace children, and a two-location item gets two location children. Semi-manual
 * traces can mark a primary output as indispensable and switch off the "Trace" placeholder output.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Windows;
using System.Globalization;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;
using Alsaren.Utilities;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.Measure;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    partial class MeasureAppMetas
    {
        partial class ItemsConfiguration
        {
            /// <summary>
            /// Starts from the shared tissue/flow base folder and appends left-ventricle volume
            /// items; the A2C and A4C items share one measure type and are told apart only by name
            /// and annotation, as are the two single-plane Simpson items.
            /// </summary>
            private MeasureMetaSection CreateTissueDefaultFolder()
            {
                MeasureMetaSection folder = CreateTissueFlowDefaultFolderBase();
                folder.Add(CreateItem("LV Study（Simple）",
                    MeasureTypes.LvSimpleTissue,
                    breifAnnotation: "LV Study(d&s)"
                ));
                folder.Add(CreateItem("A2C A-L", MeasureTypes.LvSinglePlane));
                folder.Add(CreateItem("A4C A-L", MeasureTypes.LvSinglePlane));
                folder.Add(CreateItem("Bi-plane A2C&A4C A-L",
                    MeasureTypes.LvMultiAreaDistacne,
                    breifAnnotation: "A2C&A4C A-L"));
                folder.Add(CreateItem("Modified Simpson Disc", MeasureTypes.LvSimpson, breifAnnotation: "Mod.Simpson"));
                folder.Add(CreateItem("A2C-Enter Simpson Disc", MeasureTypes.LvSingleSimpson, breifAnnotation: "Simpson(A2C)"));
                folder.Add(CreateItem("A4C-Enter Simpson Disc", MeasureTypes.LvSingleSimpson, breifAnnotation: "Simpson(A4C)"));

                // The working-items value lists the names of every direct child in insertion
                // order, base items included, joined by ';'. For children "Distance" and "CFVP"
                // the builder holds "Distance;CFVP;" and TrimEnd turns it into "Distance;CFVP". An
                // empty folder yields an empty string.
                StringBuilder sbFolders = new StringBuilder();
                foreach (MeasureMetaSection section in folder)
                {
                    sbFolders.Append(section.Name);
                    sbFolders.Append(';');
                }
                folder.Attributes[MeasureParam.WorkingItemsKey] = sbFolders.ToString().TrimEnd(';');
                // The default item is written as a fixed name; nothing here checks that an item
                // called "Distance" is among the working items.
                folder.Attributes[MeasureParam.DefaultItemKey] = "Distance";

                return folder;
            }

            /// <summary>
            /// Same base folder as the tissue folder but with only CFVP added; the working-items
            /// and default-item attributes are filled the same way.
            /// </summary>
            private MeasureMetaSection CreateFlowDefaultFolder()
            {
                MeasureMetaSection folder = CreateTissueFlowDefaultFolderBase();
                folder.Add(CreateItem("CFVP", MeasureTypes.CFVP));

                StringBuilder sbFolders = new StringBuilder();
                foreach (MeasureMetaSection section in folder)
                {
                    sbFolders.Append(section.Name);
                    sbFolders.Append(';');
                }
                folder.Attributes[MeasureParam.WorkingItemsKey] = sbFolders.ToString().TrimEnd(';');
                folder.Attributes[MeasureParam.DefaultItemKey] = "Distance";

                return folder;
            }

            /// <summary>
            /// The third argument lists the methods as a ';'-separated string: MDiam, Time and
            /// MVelocity.
            /// </summary>
            private MeasureMetaSection CreateMAbRatio()
            {
                MeasureMetaSection section = CreateMultiMethodItem("A/B Ratio", MeasureTypes.AbRatio, "MDiam;Time;MVelocity");
                return section;
            }

            /// <summary>
            /// The prefixes only change display text. With prefix "MV", the item id becomes "MVA
            /// VTI" and its description "MVA(VTI)", and the last child's description becomes "MV
            /// VTI" with a space. Child ids are the fixed FlowAreaByVTI key constants, so they are
            /// identical for every prefix.
            /// </summary>
            private MeasureMetaSection CreateFlowAreaByVti(string prefix, string otPreFix)
            {
                MeasureMetaSection folder = CreateItem(
                    string.Format("{0}A VTI", prefix),
                    MeasureTypes.FlowAreaByVTI,
                    description:
                    string.Format("{0}A(VTI)", prefix)
                    );

                // Children are added in a fixed order: outflow-tract diameter as a distance, then
                // the outflow-tract trace, then the VTI trace, each a semi-manual trace except the
                // first.
                MeasureMetaSection section = CreateItem(
                    FlowAreaByVTI.ItemOTDiamKey,
                    MeasureTypes.Distance,
                     description:
                     string.Format("{0}OT Diam", otPreFix)
                    );
                folder.Add(section);
                // The section variable is reused for each child; each one is added to the folder
                // before the variable is reassigned.
                section = CreateItem(
                    FlowAreaByVTI.ItemOTTraceKey,
                    MeasureTypes.SemiManualTrace,
                    description:
                    string.Format("{0}OT VTI", otPreFix)
                    );
                folder.Add(section);

                section = CreateItem(
                    FlowAreaByVTI.ItemVTITraceKey,
                    MeasureTypes.SemiManualTrace,
                    description:
                    string.Format("{0} VTI", prefix)
                    );
                folder.Add(section);

                return folder;
            }

            /// <summary>
            /// Unlike the other two default folders, this one does not use the shared base folder;
            /// it creates its own folder named "General" and adds "Distance" itself, so the default
            /// item below names an item in the list.
            /// </summary>
            private MeasureMetaSection CreateTissueTMDefualtFolder()
            {
                MeasureMetaSection folder = new MeasureMetaSection("General", MeasureSectionType.Folder);

                folder.Add(CreateItem("Distance", MeasureTypes.VerticalDistance, breifAnnotation: "D"));
                folder.Add(CreateItem("Depth", MeasureTypes.MDepth));
                folder.Add(CreateItem("Time", MeasureTypes.TimeSpan));

                // The outputs string names two results for this slope item, and the brief
                // annotation gives the short label "Slope".
                folder.Add(CreateItem("Slope(Velocity)", MeasureTypes.Slope, outputs: "Slope;Timespan", breifAnnotation: "Slope"));
                folder.Add(CreateItem("HR", MeasureTypes.Hr));
                folder.Add(CreateItem("%Stenosis", MeasureTypes.StenosisTwoVerticalDistance));
                folder.Add(CreateMAbRatio());
                folder.Add(CreateItem("EF", MeasureTypes.Ef));
                folder.Add(CreateItem("LVIDd", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("LVPWd", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("LVIDs", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("LVPWs", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("LVPEP", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("LVET", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("MVcf", MeasureTypes.MVcf));
                folder.Add(CreateItem("EPSS", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("D-E Excursion", MeasureTypes.Slope));
                folder.Add(CreateItem("D-E Slope", MeasureTypes.Slope));
                folder.Add(CreateItem("E-F Slope", MeasureTypes.Slope));
                folder.Add(CreateItem("Ao Diam", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("AV Cusp", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("LA Diam", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("LA/Ao", MeasureTypes.AbRatioTwoVerticalDistance));
                folder.Add(CreateItem("RVAWd", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("RVIDd", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("RVAWs", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("RVIDs", MeasureTypes.VerticalDistance));
                // CreateTwoStraightLine takes the parent type, the type shared by both children,
                // and the two child names in order.
                folder.Add(CreateTwoStraightLine("RV Study", MeasureTypes.TwoVerticalDistance, MeasureTypes.VerticalDistance, "RVIDd", "RVIDs"));
                folder.Add(CreateItem("RVPEP", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("RVET", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("Q-to-TV close", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("Q-to-TV open", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("Q-to-PV close", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("Q-to-PV open", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("PEd", MeasureTypes.VerticalDistance));
                folder.Add(CreateTwoStraightLine("%IVS", MeasureTypes.AbRatioTwoVerticalDistance, MeasureTypes.VerticalDistance, "IVSd", "IVSs"));
                folder.Add(CreateTwoStraightLine("RVd/LVd", MeasureTypes.AbRatioTwoVerticalDistance, MeasureTypes.VerticalDistance, "RVIDd", "LVIDd"));
                folder.Add(CreateTwoStraightLine("RVs/LVs", MeasureTypes.AbRatioTwoVerticalDistance, MeasureTypes.VerticalDistance, "RVIDs", "LVIDs"));
                // Here both children are slopes and the parent is a ratio of two slopes, labelled
                // "MV E/A" in brief form.
                folder.Add(CreateTwoStraightLine("MV E/A Ratio", MeasureTypes.AbRatioTwoSlope, MeasureTypes.Slope, "MV Vel E", "MV Vel A", briefAnnotation: "MV E/A"));

                // Output-specific settings are keyed by output name. The unit map sets grams for
                // the mass outputs. The brief-description map shortens "Index" to "In" for the
                // index outputs. Several keys in both maps, such as the ASE and LVs mass variants,
                // are not among the names in the outputs string.
                folder.Add(CreateItem("LV Study", MeasureTypes.LvStudyByLineGroup,
                    outputs: "LV Study;LVEDV;LVESV;SV;CO;CI;LVd Mass;EF;%FS;%IVS;%LVPW",
                    outPutsUnit: new Dictionary<string, Unit>()
                    {
                        { "LVd Mass", Unit.g},
                        { "LVd Mass(ASE)", Unit.g},

                        { "LVs Mass", Unit.g},
                        { "LVs Mass(ASE)", Unit.g},
                    },
                    outputsBriefDesc: new Dictionary<string, string>
                    {
                        {"LVIDd Index", "LVIDd In"},
                        {"LVIDs Index", "LVIDs In"},
                        {"LVs Mass Index", "LVs Mass In"},
                        {"LVd Mass Index", "LVd Mass In"},
                        {"LVd Mass Index(ASE)", "LVd Mass In(ASE)"},
                        {"LVs Mass Index(ASE)", "LVs Mass In(ASE)"},
                    }));

                // Shares its display name and annotation with the item in the tissue folder but
                // uses the TM-specific measure type.
                folder.Add(CreateItem("LV Study（Simple）",
                    MeasureTypes.LvSimpleTissueTm,
                    breifAnnotation: "LV Study(d&s)"
                ));

                // CreateFS receives the parent type and the child type, with vertical distances as
                // the children.
                folder.Add(CreateFS(MeasureTypes.StenosisTwoVerticalDistance, MeasureTypes.VerticalDistance));

                // Same name-joining as in the other folders. Every item added above, including the
                // compound ones, contributes exactly one name.
                StringBuilder sbFolders = new StringBuilder();
                foreach (MeasureMetaSection section in folder)
                {
                    sbFolders.Append(section.Name);
                    sbFolders.Append(';');
                }
                folder.Attributes[MeasureParam.WorkingItemsKey] = sbFolders.ToString().TrimEnd(';');
                folder.Attributes[MeasureParam.DefaultItemKey] = "Distance";

                return folder;
            }

            /// <summary>
            /// Creates the parent item and then always adds two children of childBaseType, keyed by
            /// Location1Key and then Location2Key. The descriptions may stay null.
            /// </summary>
            private MeasureMetaSection CreateTwoLocation(
               string id,
               BaseType baseType,
               BaseType childBaseType,
               string l1Desc = null,
               string l2Desc = null,
               string refOutputItem = null,
               string prefix = null,
               string category = null,
               string outputs = null,
               Dictionary<string, string> calcArgs = null,
               string briefAnno = null)
            {
                // Mixes positional and named arguments; refOutputItem, prefix, category and
                // outputs bind by position to CreateItem's parameters.
                MeasureMetaSection section = CreateItem(id, baseType, refOutputItem, prefix, category, outputs, breifAnnotation: briefAnno, calcArgs: calcArgs);
                MeasureMetaSection child = CreateItem(TwoLocation.Location1Key, childBaseType, description: l1Desc);
                section.Add(child);
                child = CreateItem(TwoLocation.Location2Key, childBaseType, description: l2Desc);
                section.Add(child);

                return section;
            }

            private MeasureMetaSection CreateVelocityTrace(string id)
            {
                // "Trace" is one of the listed outputs. No primary output is given and the
                // placeholder is kept, so the trace is created with only the outputs string.
                string outputs = "Trace;TAMAX;TAMEAN;MPG;MMPG;VTI";
                return CreateSemiManualTrace(id, outputs);
            }

            private MeasureMetaSection CreatePulsatilityIndexTrace(string id, string description = null, string refOutputItem = null)
            {
                string outputs = "PI;PS;ED;TAMAX";
                // A null or empty description falls back to the id, so the section always has a
                // display description.
                if (string.IsNullOrEmpty(description)) description = id;
                // PI is made the indispensable output, and the "Trace" placeholder output is
                // disabled even though "Trace" is not in this outputs list.
                MeasureMetaSection section = CreateSemiManualTrace(id, outputs, primaryOutput: "PI", removePlaceHolder: true, description: description, refOutputItem: refOutputItem);
                return section;
            }

            private MeasureMetaSection CreateSemiManualTrace(string id, string outputs = null, string primaryOutput = null, bool removePlaceHolder = false, string description = null, string briefAnnotation = null, string refOutputItem = null)
            {
                // All arguments are positional: outputs is sixth, description seventh,
                // briefAnnotation eleventh and primaryOutput twelfth. Because most are strings,
                // reordering CreateItem's parameters would misbind them without a compile error.
                MeasureMetaSection section = CreateItem(id, MeasureTypes.SemiManualTrace, refOutputItem, null, null, outputs, description, null, null, null, briefAnnotation, primaryOutput);
                if (!string.IsNullOrEmpty(primaryOutput))
                {
                    // Uses the first Calculator child if CreateItem produced one; otherwise it
                    // appends a new one named "Calculator" so the output can be attached.
                    MeasureMetaSection calcRoot = section.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator);
                    if (calcRoot == null)
                    {
                        calcRoot = new MeasureMetaSection("Calculator", MeasureSectionType.Calculator);
                        section.Add(calcRoot);
                    }
                    // Looks for an existing output with the primary name under the Calculator and
                    // creates it only when absent, so a primary output already in the outputs
                    // string is marked rather than duplicated.
                    MeasureMetaSection output = calcRoot.FirstOrDefault(x => x.SectionType == MeasureSectionType.OutPut && x.Name == primaryOutput);
                    if (output == null)
                    {
                        output = new MeasureMetaSection(primaryOutput, MeasureSectionType.OutPut);
                        calcRoot.Add(output);
                    }
                    // Stored as the invariant text "True"; attributes hold strings.
                    output.Attributes[MeasureParam.IndispensableKey] = true.ToString(CultureInfo.InvariantCulture);
                }
                // The placeholder output is always the one named "Trace", whatever the outputs
                // string contains.
                string placeHolderOutput = "Trace";
                if (removePlaceHolder)
                {
                    // Repeats the find-or-create step. When a primary output was set above, this
                    // finds the same Calculator section again instead of adding a second one.
                    MeasureMetaSection calcRoot = section.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator);
                    if (calcRoot == null)
                    {
                        calcRoot = new MeasureMetaSection("Calculator", MeasureSectionType.Calculator);
                        section.Add(calcRoot);
                    }
                    MeasureMetaSection output = calcRoot.FirstOrDefault(x => x.SectionType == MeasureSectionType.OutPut && x.Name == placeHolderOutput);
                    if (output == null)
                    {
                        output = new MeasureMetaSection(placeHolderOutput, MeasureSectionType.OutPut);
                        calcRoot.Add(output);
                    }
                    // Both flags are written as "False". For CreatePulsatilityIndexTrace this
                    // creates a "Trace" output that is neither a placeholder nor enabled, next to
                    // the indispensable "PI" output.
                    output.Attributes[MeasureParam.PlaceholderKey] = false.ToString(CultureInfo.InvariantCulture);
                    output.Attributes[MeasureParam.IsEnabledKey] = false.ToString(CultureInfo.InvariantCulture);
                }
                return section;
            }
        }
    }
}
