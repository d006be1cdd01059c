/*
 * Builds one folder-type MeasureMetaSection named "General" and fills it with measure item
 * metadata, one Add call after another. Most entries come from the generic CreateItem,
 * CreateMultiMethodItem and CreateAreaPerimeter helpers of the enclosing ItemsConfiguration class.
 * The rest come from dedicated helpers such as CreateBladder, CreateACItem, CreateNt, CreateFS and
 * the hip helpers. Apart from enum values and MeasureParam keys, the method reads only
 * GeneralFormulas.ThyroidVolumeCoefficient from outside. Its only working state is the local
 * section, which is returned. One entry, APTD, is assembled by hand, with a Calculator section and
 * a Processor section nested under it before it is added.
 */
using System.Collections.Generic;
using System.Globalization;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Models.Base.Measure;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    internal partial class MeasureAppMetas
    {
        /// <summary>
        /// 测量项配置对象类
        /// </summary>
        private partial class ItemsConfiguration
        {
            /// <summary>
            /// Creates a new generalSection object on each call and returns it, so the tree is not
            /// kept in a field here. Every helper argument is positional, so the number of nulls
            /// before a value decides which parameter receives it. Moving a value by one slot hands
            /// it to a different parameter without any compile error whenever both parameters
            /// accept it.
            /// </summary>
            private MeasureMetaSection CreateTissueFlowDefaultFolderBase()
            {
                // The name "General" and MeasureSectionType.Folder make this the container
                // section. Every item below becomes its child, and the APTD entry shows that
                // sections nest further (item, then Calculator, then Processor).
                MeasureMetaSection generalSection = new MeasureMetaSection("General", MeasureSectionType.Folder);
                // "D" is the eleventh argument, after eight nulls. Later entries use that same
                // slot for "Ao D", "MV Ann D", "Sys Vein D", the IMT strings and the thyroid and
                // testicle strings. Adding or dropping a null before it would move the string into
                // the tenth or twelfth parameter instead.
                generalSection.Add(                    
                    CreateItem("Distance", MeasureTypes.Distance,
                    null, null, null, null,null, null, null, null, "D"));      
                // Depth differs from the Distance entry above in its MeasureTypes value and in
                // ending after eight arguments, so every later parameter keeps the helper's
                // default.
                generalSection.Add(
                    CreateItem("Depth", MeasureTypes.Depth,
                    null, null, null, null,null, null));
                // The methods offered are passed as one semicolon-separated string, here three of
                // them: "Spline", "Trace" and "Polygon". The eighth argument, "Curve", is the only
                // other value set for this entry.
                generalSection.Add(     
                    CreateMultiMethodItem(
                        "Curve Length",
                        MeasureTypes.CurveLength,
                        "Spline;Trace;Polygon",
                        null,
                        null, null, null, "Curve", null, null));
                // Perimeter and the Area entry below share MeasureTypes.AreaPerimeter and differ
                // only in their name and seventh argument ("Perimeter" versus "Area"). Their third
                // argument is null, whereas the cardiac area entries further down pass
                // "Spline;Trace;Polygon" in that slot. Both pass false as the tenth argument.
                generalSection.Add(
                    CreateAreaPerimeter(
                        "Perimeter",
                        MeasureTypes.AreaPerimeter,
                        null,
                        null, null, null, "Perimeter", null, null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "Area",
                        MeasureTypes.AreaPerimeter,
                        null,
                        null, null, null, "Area", null, null, false));
                // The list "L;Ellipse;LW;LWH;AreaStraightLine;AreaPerimeterTrace" offers six
                // methods. The same text is written again as a separate literal for "Volume d" and
                // "Volume s", so editing one copy leaves the other two as they were.
                generalSection.Add(
                    CreateMultiMethodItem(
                        "Volume",
                        MeasureTypes.Volume,
                        "L;Ellipse;LW;LWH;AreaStraightLine;AreaPerimeterTrace",
                        null,
                        null, null, null,null));
                generalSection.Add(
                    CreateItem(
                        "Angle",
                        MeasureTypes.Angle,
                        null, null, null, null,null, null));
                generalSection.Add(
                    CreateItem(
                        "%Stenosis",
                        MeasureTypes.Stenosis,
                        null, null, null, null,null, null));
                // A/B Ratio offers two methods, "Area" and "Diam", through its semicolon list.
                // Unlike RVd/LVd and RVs/LVs later, it names no other item of this section.
                generalSection.Add(     
                    CreateMultiMethodItem(
                        "A/B Ratio",
                        MeasureTypes.AbRatio,
                        "Area;Diam",
                        null,
                        null, null, null, null));
                // Aorta Diameter uses plain MeasureTypes.Distance, so only its name and the
                // eleventh argument "Ao D" set it apart from the first Distance entry.
                generalSection.Add(
                    CreateItem(
                        "Aorta Diameter",
                        MeasureTypes.Distance,
                        null, null, null, null, null,null, null, null, "Ao D"));
                // The left and right renal length entries are identical apart from their names;
                // the same holds for the renal volume pair below.
                generalSection.Add(
                    CreateItem(
                        "Renal Len.(L)",
                        MeasureTypes.Distance,
                        null, null, null, null, null,null));
                generalSection.Add(
                    CreateItem(
                        "Renal Len.(R)",
                        MeasureTypes.Distance,
                        null, null, null, null, null,null));
                // The three-distance volume entries pass an organ string as the fourth argument
                // ("Renal", "Prostate", "UT", "OV", "Thyroid", "Testicle") and "Volume" as the
                // sixth. Spleen Vol. leaves the fourth null but keeps "Volume" in the sixth.
                generalSection.Add(
                    CreateItem(
                        "Renal Vol.(L)",
                        MeasureTypes.VolumeThreeDistance,
                        null, "Renal", null, "Volume", null, null));
                generalSection.Add(
                    CreateItem(
                        "Renal Vol.(R)",
                        MeasureTypes.VolumeThreeDistance,
                         null, "Renal", null, "Volume", null, null));
                generalSection.Add(
                    CreateItem(
                        "Spleen Vol.",
                        MeasureTypes.VolumeThreeDistance,
                        null, null, null, "Volume", null, null));
                // CreateBladder takes no arguments, so all of the bladder entry's settings are
                // decided inside that helper.
                generalSection.Add(
                    CreateBladder());
                generalSection.Add(
                    CreateItem(
                        "Prostate",
                        MeasureTypes.VolumeThreeDistance,
                        null, "Prostate", null, "Volume", null, null));

                // GS passes "Distance" as both its third and sixth arguments. It is the only entry
                // in this method with "Distance" in the sixth slot; the other entries that use
                // that slot pass "Volume" or the LV Study list.
                generalSection.Add(
                    CreateItem(
                        "GS",
                        MeasureTypes.GS,
                        "Distance", null, null, "Distance", null,null));
                // YS leaves the third argument null, while CRL on the next entry and most OB
                // distance entries pass "Distance" there.
                generalSection.Add(
                    CreateItem(
                        "YS",
                        MeasureTypes.Distance,
                        null, null, null, null,null, null));
                generalSection.Add(
                    CreateItem(
                        "CRL",
                        MeasureTypes.Distance,
                        "Distance", null, null, null, null,null));
                // UT is a three-distance volume entry with "UT" as its organ string in the fourth
                // argument, laid out like the renal and prostate entries.
                generalSection.Add(
                    CreateItem(
                        "UT",
                        MeasureTypes.VolumeThreeDistance,
                        null, "UT", null, "Volume", null, null));
                generalSection.Add(
                    CreateItem(
                        "En.",
                        MeasureTypes.Distance,
                        null, null, null, null, null,null));
                // The three cervix entries use MeasureTypes.CurveLength with four methods:
                // "Distance" first, then the same three curve methods that Curve Length offers.
                // Each list is its own literal.
                generalSection.Add(
                    CreateMultiMethodItem(
                        "Cervix L",
                        MeasureTypes.CurveLength,
                        "Distance;Spline;Trace;Polygon",
                        null,
                        null, null, null, null));
                generalSection.Add(
                    CreateMultiMethodItem(
                        "Cervix W",
                        MeasureTypes.CurveLength,
                        "Distance;Spline;Trace;Polygon",
                        null,
                        null, null, null, null));
                generalSection.Add(
                    CreateMultiMethodItem(
                        "Cervix H",
                        MeasureTypes.CurveLength,
                        "Distance;Spline;Trace;Polygon",
                        null,
                        null, null, null, null));
                generalSection.Add(
                    CreateItem(
                        "Nasal Bone",
                        MeasureTypes.Distance,
                        null, null, null, null, null,null));
                generalSection.Add(
                    CreateItem(
                        "Lat Ventricle",
                        MeasureTypes.Distance,
                        null, null, null, null, null,null));
                generalSection.Add(
                    CreateItem(
                        "Internal os",
                        MeasureTypes.Distance,
                        null, null, null, null, null,null));
                // Cardiac Axis has its own MeasureTypes value and sets nothing beyond its name and
                // type.
                generalSection.Add(
                    CreateItem(
                        "Cardiac Axis",
                        MeasureTypes.CardiacAxis,
                        null, null, null, null,null, null));
                generalSection.Add(
                    CreateItem(
                        "OV",
                        MeasureTypes.VolumeThreeDistance,
                        null, "OV", null, "Volume", null, null));
                
                // BPD and FL pass true as the thirteenth argument and RepetitionType.NotRepeat as
                // the fourteenth. OFD and HC pass false with the same NotRepeat. For BPD, the
                // thirteenth slot is reached after "Distance" and nine nulls.
                generalSection.Add(
                    CreateItem(
                    "BPD",
                    MeasureTypes.OBDistance,
                    "Distance", null, null, null, null, null, null, 
                    null, null, null, true, RepetitionType.NotRepeat));
                generalSection.Add(
                    CreateItem(
                    "OFD",
                    MeasureTypes.OBDistance,
                    "Distance", null, null, null, null, null, null,
                    null, null, null, false, RepetitionType.NotRepeat));
                // HC uses MeasureTypes.HC rather than OBDistance and leaves the third argument
                // null, unlike BPD, OFD and FL.
                generalSection.Add(
                   CreateItem(
                    "HC",
                    MeasureTypes.HC,
                    null, null, null, null,null, null, null,
                    null, null, null, false, RepetitionType.NotRepeat));
                // CD and TCD stop after seven arguments, with "Distance" as the third and nulls
                // for the rest, so later parameters use the helper's defaults.
                generalSection.Add(
                    CreateItem(
                    "CD",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "TCD",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, null));
                // CM is a Distance entry like CD and TCD, but it leaves the third argument null
                // instead of passing "Distance".
                generalSection.Add(
                    CreateItem(
                    "CM",
                    MeasureTypes.Distance,
                    null, null, null, null, null, null));
                // BD is the only entry of this OB distance group with a non-null seventh argument,
                // "BOD". The others end that slot with null.
                generalSection.Add(
                    CreateItem(
                    "BD",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, "BOD"));
                generalSection.Add(
                    CreateItem(
                    "OOD",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "IOD",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "HL",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "FL",
                    MeasureTypes.OBDistance,
                    "Distance", null, null, null, null, null, null, 
                    null, null, null, true, RepetitionType.NotRepeat));

                // APAD and TAD follow the seven-argument Distance pattern; the AC entry after them
                // comes wholly from CreateACItem.
                generalSection.Add(
                    CreateItem(
                    "APAD",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "TAD",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, null));
                generalSection.Add(
                    CreateACItem());
                // APTD is first held in a local so that a Calculator section can be attached to it
                // before it joins the folder.
                var item = CreateItem(
                    "APTD",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, null);
                // The Calculator section refers to its processor through the ProcessorsKey
                // attribute. Its value "EFWProcessor" is the same text as the IdKey of the
                // Processor section created next, but the two are separate literals. Renaming only
                // one would leave the calculator naming an id that no child here carries.
                MeasureMetaSection pArcciSection = new MeasureMetaSection("Calculator", MeasureSectionType.Calculator);
                pArcciSection.Attributes.Add(MeasureParam.ProcessorsKey, "EFWProcessor");
                // The Processor section uses "EFWProcessor" both as its section name and as its
                // IdKey attribute.
                MeasureMetaSection processor = new MeasureMetaSection("EFWProcessor", MeasureSectionType.Processor);
                processor.Attributes.Add(MeasureParam.IdKey, "EFWProcessor");
                // Nesting order: processor under calculator, calculator under the APTD item, then
                // the item under generalSection.
                pArcciSection.Add(processor);
                item.Add(pArcciSection);
                generalSection.Add(item);
                // TTD, THD and SL pass true as the thirteenth argument but give no fourteenth. The
                // RepetitionType parameter therefore keeps its default, unlike BPD and FL, which
                // pass NotRepeat.
                generalSection.Add(
                    CreateItem(
                    "TTD",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, null, null, null,
                    null, null, null, true));
                // AxT and FTA come from one helper and are told apart only by the string passed to
                // it.
                generalSection.Add(
                    CreateAxTorFTA("AxT"));
                generalSection.Add(
                    CreateAxTorFTA("FTA"));
                generalSection.Add(
                    CreateItem(
                    "THD",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, null, null, null,
                    null, null, null, true));

                // CTDR uses MeasureTypes.StenosisTwoDistance, the same type that TJS uses later
                // and that is handed to CreateFS.
                generalSection.Add(
                    CreateItem(
                    "CTDR",
                    MeasureTypes.StenosisTwoDistance,
                    null, null, null, null, null));

                // CreateCTAR, and CreateThc below, take no arguments; their entries are configured
                // wholly inside those helpers.
                generalSection.Add(CreateCTAR());
                generalSection.Add(
                    CreateItem(
                    "SL",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, null, null, null,
                    null, null, null, true));

                generalSection.Add(CreateThc());
                generalSection.Add(
                    CreateItem(
                    "ULNA",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "RAD",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "TIB",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "FIB",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "Ft",
                    MeasureTypes.Distance,
                    "Distance", null, null, null, null));
                // PT and AFI leave the third argument null, while the long-bone entries just
                // before them (ULNA, RAD, TIB, FIB, Ft) pass "Distance".
                generalSection.Add(
                   CreateItem(
                    "PT",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                   CreateItem(
                    "AFI",
                    MeasureTypes.Afi,
                    null, null, null, null, null));
                
                // "Volume d" and "Volume s" repeat the six-method list of the first Volume entry,
                // each as its own literal.
                generalSection.Add(
                    CreateMultiMethodItem(
                        "Volume d",
                        MeasureTypes.Volume,
                        "L;Ellipse;LW;LWH;AreaStraightLine;AreaPerimeterTrace",
                        null,
                        null, null, null,null));
                generalSection.Add(
                    CreateMultiMethodItem(
                        "Volume s",
                        MeasureTypes.Volume,
                        "L;Ellipse;LW;LWH;AreaStraightLine;AreaPerimeterTrace",
                        null,
                        null, null, null,null));

                // The names LVIDd and LVIDs are written again as plain strings in the RVd/LVd and
                // RVs/LVs entries below. Renaming these items leaves those strings naming entries
                // that no longer exist under these names in this section.
                generalSection.Add(
                    CreateItem(
                    "LVIDd",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "LVPWd",
                    MeasureTypes.Distance,
                    null, null, null, null,null, null));
                generalSection.Add(
                    CreateItem(
                    "LVIDs",
                    MeasureTypes.Distance,
                    null, null, null, null,null, null));
                generalSection.Add(
                    CreateItem(
                    "LVPWs",
                    MeasureTypes.Distance,
                    null, null, null, null,null, null));
                generalSection.Add(
                    CreateItem(
                    "LVd Major",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "LVd Minor",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "LVs Major",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "LVs Minor",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "LVOT Diam",
                    MeasureTypes.Distance,
                    null, null, null, null,null, null));
                // The sixth argument is one semicolon string of eleven names, starting with "LV
                // Study" itself. The ninth maps four mass names to Unit.g, three of which ("LVd
                // Mass(ASE)", "LVs Mass", "LVs Mass(ASE)") are not in that list.
                // default(RepetitionType?) is a typed null in the fourteenth slot. The sixteenth
                // maps six long names to short ones by replacing "Index" with "In"; for example,
                // "LVd Mass Index(ASE)" becomes "LVd Mass In(ASE)".
                generalSection.Add(
                    CreateItem(
                    "LV Study",
                    MeasureTypes.LvStudy,
                    null, null, null, 
                    "LV Study;LVEDV;LVESV;SV;CO;CI;LVd Mass;EF;%FS;%IVS;%LVPW", 
                    null, null,
                    new Dictionary<string, Unit> { { "LVd Mass", Unit.g },
                    { "LVd Mass(ASE)", Unit.g }, { "LVs Mass", Unit.g }, { "LVs Mass(ASE)", Unit.g }},
                    null, null, null, false, default(RepetitionType?), null,
                    new Dictionary<string, string>
                    {
                        { "LVIDd Index", "LVIDd In" },
                        { "LVIDs Index", "LVIDs In" },
                        { "LVs Mass Index", "LVs Mass In" },
                        { "LVd Mass Index", "LVd Mass In" },
                        { "LVd Mass Index(ASE)", "LVd Mass In(ASE)" },
                        { "LVs Mass Index(ASE)", "LVs Mass In(ASE)" }
                    }));

                // The cardiac area entries from here to LVOT Area all call CreateAreaPerimeter
                // with "Spline;Trace;Polygon" as the third argument, "Area" as the seventh and
                // false as the tenth. Only the names differ, which come in pairs ending in d and
                // s.
                generalSection.Add(
                    CreateAreaPerimeter(
                        "A2C LVAd",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon",
                        null, null, null, "Area", null, null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "A2C LVAs",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon",
                        null, null, null, "Area", null, null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "A4C LVAd",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon", 
                        null, null, null, "Area", null , null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "A4C LVAs",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon", 
                        null, null, null, "Area", null , null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "S LVAd",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon",
                        null, null, null, "Area", null, null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "S LVAs",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon", 
                        null, null, null, "Area", null , null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "Endo LVAd",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon",
                        null, null, null, "Area", null, null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "Endo LVAs",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon", 
                        null, null, null, "Area", null , null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "Epi LVAd",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon", 
                        null, null, null, "Area", null , null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "Epi LVAs",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon",
                        null, null, null, "Area", null, null, false));
                // LVOT Area sits with the LV area entries but has no d/s partner.
                generalSection.Add(
                    CreateAreaPerimeter(
                        "LVOT Area",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon",
                        null, null, null, "Area", null, null, false));
                // The four LV volume entries use MeasureTypes.AreaStraightLine and pass, as the
                // ninth argument, a dictionary mapping "Volume" to Unit.ml. Each call builds its
                // own dictionary instance, so changing the unit in one entry does not touch the
                // others.
                generalSection.Add(
                    CreateItem(
                        "A2C LVEDV",
                        MeasureTypes.AreaStraightLine,
                        null,null, null, null, null, null, new Dictionary<string, Unit> { { "Volume", Unit.ml } }));
                generalSection.Add(
                    CreateItem(
                        "A4C LVEDV",
                        MeasureTypes.AreaStraightLine,
                        null,null, null, null, null, null, new Dictionary<string, Unit> { { "Volume", Unit.ml } }));
                generalSection.Add(
                    CreateItem(
                        "A2C LVESV",
                        MeasureTypes.AreaStraightLine,
                        null,null, null, null, null, null, new Dictionary<string, Unit> { { "Volume", Unit.ml } }));
                generalSection.Add(
                    CreateItem(
                        "A4C LVESV",
                        MeasureTypes.AreaStraightLine,
                        null,null, null, null, null, null, new Dictionary<string, Unit> { { "Volume", Unit.ml } }));
                // MV Ann Diam is a Distance entry that sets the eleventh argument to "MV Ann D",
                // using the same slot as the first Distance entry.
                generalSection.Add(
                    CreateItem(
                    "MV Ann Diam",
                    MeasureTypes.Distance,
                    null, null, null, null, null, null, null, null, "MV Ann D"));
                generalSection.Add(
                CreateItem(
                    "EPSS",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "MR Radius",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                // Ao Diam and Ao ST Junct stop after eight arguments. The arch, ascending and
                // descending entries add nulls so that their short strings reach the eleventh
                // slot.
                generalSection.Add(
                    CreateItem(
                    "Ao Diam",
                    MeasureTypes.Distance,
                    null, null, null, null,null, null));
                generalSection.Add(
                    CreateItem(
                    "Ao Arch Diam",
                    MeasureTypes.Distance,
                    null, null, null, null, null, null, null, null, "Ao Arch D"));
                generalSection.Add(
                    CreateItem(
                    "Ao Asc Diam",
                    MeasureTypes.Distance,
                    null, null, null, null, null, null, null, null, "Ao Asc D"));
                generalSection.Add(
                    CreateItem(
                    "Ao Desc Diam",
                    MeasureTypes.Distance,
                    null, null, null, null, null, null, null, null, "Ao Desc D"));
                generalSection.Add(
                    CreateItem(
                    "Ao lsthmus",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "Ao ST Junct",
                    MeasureTypes.Distance,
                    null, null, null, null,null, null));
                generalSection.Add(
                    CreateItem(
                    "AV_Diam",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "AV_Cusp",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                // AVA and the two Trans AV entries are area entries with the same
                // CreateAreaPerimeter arguments as the LV areas.
                generalSection.Add(
                    CreateAreaPerimeter(
                        "AVA",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon",
                        null, null, null, "Area", null, null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "Trans AVAd",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon",
                        null, null, null, "Area", null, null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "Trans AVAs",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon",
                        null, null, null, "Area", null, null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "AR Radius",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon", 
                        null, null, null, "Area", null , null, false));
                // LA_Diam and the four LA axis entries are plain Distance entries that differ only
                // in name and in whether they pass seven or eight arguments.
                generalSection.Add(
                    CreateItem(
                    "LA_Diam",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "LAd Major",
                    MeasureTypes.Distance,
                    null, null, null, null,null, null));
                generalSection.Add(
                    CreateItem(
                    "LAd Minor",
                    MeasureTypes.Distance,
                    null, null, null, null,null, null));
                generalSection.Add(
                    CreateItem(
                    "LAs Major",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "LAs Minor",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                // LAAd and LAAs repeat the area pattern: three methods, "Area" in the seventh slot
                // and false in the tenth.
                generalSection.Add(
                    CreateAreaPerimeter(
                        "LAAd",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon",
                        null, null, null, "Area", null, null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "LAAs",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon", 
                        null, null, null, "Area", null , null, false));
                // The LA volume entries copy the LV volume layout: AreaStraightLine, with a
                // ninth-argument dictionary giving "Volume" in Unit.ml.
                generalSection.Add(
                    CreateItem(
                        "A2C LAEDV",
                        MeasureTypes.AreaStraightLine,
                        null, null, null, null, null, null, new Dictionary<string, Unit> { { "Volume", Unit.ml } }));
                generalSection.Add(
                    CreateItem(
                        "A2C LAESV",
                        MeasureTypes.AreaStraightLine,
                        null, null, null, null, null, null, new Dictionary<string, Unit> { { "Volume", Unit.ml } }));
                generalSection.Add(
                    CreateItem(
                        "A4C LAEDV",
                        MeasureTypes.AreaStraightLine,
                        null, null, null, null, null, null, new Dictionary<string, Unit> { { "Volume", Unit.ml } }));
                generalSection.Add(
                    CreateItem(
                        "A4C LAESV",
                        MeasureTypes.AreaStraightLine,
                        null, null, null, null, null, null, new Dictionary<string, Unit> { { "Volume", Unit.ml } }));
                // RVIDd and RVIDs, a few entries below, are named again as plain strings by the
                // RVd/LVd and RVs/LVs entries, so their names are tied to those entries.
                generalSection.Add(
                    CreateItem(
                    "RVAWd",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "RVIDd",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "RVAWs",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "RVIDs",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "RVd Major",
                    MeasureTypes.Distance,
                    null, null, null, null,null, null));
                generalSection.Add(
                    CreateItem(
                    "RVd Minor",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "RVs Major",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "RVs Minor",
                    MeasureTypes.Distance,
                    null, null, null, null,null, null));
                // RVOT Diam and the pulmonary artery diameters are plain Distance entries; their
                // area counterparts follow as CreateAreaPerimeter entries.
                generalSection.Add(
                    CreateItem(
                    "RVOT Diam",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "LPA Diam",
                    MeasureTypes.Distance,
                    null, null, null, null,null, null));
                generalSection.Add(
                    CreateItem(
                    "RPA Diam",
                    MeasureTypes.Distance,
                    null, null, null, null,null, null));
                generalSection.Add(
                    CreateItem(
                    "MPA Diam",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "RVAd",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon",
                        null, null, null, "Area", null, null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "RVAs",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon", 
                        null, null, null, "Area", null , null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "LPAA",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon", 
                        null, null, null, "Area", null , null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "RPAA",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon", 
                        null, null, null, "Area", null , null, false));
                // TV Ann Diam puts "TV Ann D" in the eleventh slot, after eight nulls, like the
                // other annulus diameters.
                generalSection.Add(
                    CreateItem(
                    "TV Ann Diam",
                    MeasureTypes.Distance,
                    null, null, null, null, null, null, null, null, "TV Ann D"));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "TVA",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon",
                        null, null, null, "Area", null, null, false));
                generalSection.Add(
                    CreateItem(
                    "TR Radius",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                // Pulmonic Diam and PV Ann Diam both put a short string in the eleventh slot ("PV
                // D" and "PV Ann D"), so the two entries stay distinct there as well as by name.
                generalSection.Add(
                    CreateItem(
                    "Pulmonic Diam",
                    MeasureTypes.Distance,
                    null, null, null, null, null, null, null, null, "PV D"));
                generalSection.Add(
                    CreateItem(
                    "PV Ann Diam",
                    MeasureTypes.Distance,
                    null, null, null, null, null, null, null, null, "PV Ann D"));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "PVA",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon",
                        null, null, null, "Area", null, null, false));
                generalSection.Add(
                CreateItem(
                    "PR Radius",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "RAd Major",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "RAd Minor",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "RAs Major",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "RAs Minor",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                // RAAd and RAAs close the chamber area entries with the same three-method "Area"
                // arguments.
                generalSection.Add(
                    CreateAreaPerimeter(
                        "RAAd",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon",
                        null, null, null, "Area", null, null, false));
                generalSection.Add(
                    CreateAreaPerimeter(
                        "RAAs",
                        MeasureTypes.AreaPerimeter,
                        "Spline;Trace;Polygon", 
                        null, null, null, "Area", null , null, false));
                generalSection.Add(
                    CreateItem(
                    "IVC Diam",
                    MeasureTypes.Distance,
                    null, null, null, null,null, null));
                // Systemic Vein Diam uses the eleventh slot for "Sys Vein D"; the shunt and
                // pericardial entries after it (PDA, PFO, VSD, ASD, PEd) stop after seven
                // arguments.
                generalSection.Add(
                    CreateItem(
                    "Systemic Vein Diam",
                    MeasureTypes.Distance,
                    null, null, null, null, null, null, null, null, "Sys Vein D"));
                generalSection.Add(
                    CreateItem(
                    "PDA Diam",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                        "PFO Diam",
                        MeasureTypes.Distance,
                        null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                        "VSD Diam",
                        MeasureTypes.Distance,
                        null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                        "ASD Diam",
                        MeasureTypes.Distance,
                        null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                        "PEd",
                        MeasureTypes.Distance,
                        null, null, null, null, null));
                // 利用公式计算出来的测量项
                generalSection.Add(
                    CreateItem(
                        "%IVS",
                        MeasureTypes.IvsThck,
                        null, null, null, null, null));
                // CreateTwoStraightLine receives a combined type (AbRatioTwoDistance), a part type
                // (Distance) and two names, "RVIDd" and "LVIDd". Those names are the exact names
                // of Distance entries added earlier in this method, at RVIDd and LVIDd.
                generalSection.Add(
                    CreateTwoStraightLine(
                        "RVd/LVd",
                        MeasureTypes.AbRatioTwoDistance,
                        MeasureTypes.Distance,
                        "RVIDd",
                        "LVIDd",
                        null, null, null, null, null));
                // Same layout as the entry above, but for the s pair: "RVIDs" and "LVIDs", also
                // names of earlier entries here.
                generalSection.Add(
                    CreateTwoStraightLine(
                        "RVs/LVs",
                        MeasureTypes.AbRatioTwoDistance,
                        MeasureTypes.Distance,
                        "RVIDs",
                        "LVIDs",
                        null, null, null, null, null));
                
                // CreateFS is given only two types, StenosisTwoDistance followed by Distance, in
                // the same order as the type arguments of the ratio entries above. No name is
                // passed, so the entry's name is set by the helper.
                generalSection.Add(
                    CreateFS(
                        MeasureTypes.StenosisTwoDistance,
                        MeasureTypes.Distance));

                // OV(L) and OV(R) pass "OV " as their organ string, and it is written the same way
                // in both. The earlier single OV entry passes "OV".
                generalSection.Add(
                    CreateItem(
                        "OV(L)",
                        MeasureTypes.VolumeThreeDistance,
                        null, "OV ", null, "Volume", null, null));
                generalSection.Add(
                    CreateItem(
                        "OV(R)",
                        MeasureTypes.VolumeThreeDistance,
                        null, "OV ", null, "Volume", null, null));
                
                // The follicle entries offer three methods ("L", "LW", "LWH") instead of the six
                // of Volume. Their seventh argument is "Volume;Avg", and the tenth maps "Avg" to
                // Unit.mm3; each side builds its own dictionary.
                generalSection.Add(
                    CreateMultiMethodItem(
                        "Follicle(L)",
                        MeasureTypes.Volume,
                        "L;LW;LWH",
                        null,
                        null, null, "Volume;Avg", null, null,new Dictionary<string,Unit>{ {"Avg",Unit.mm3}}));
                generalSection.Add(
                    CreateMultiMethodItem(
                        "Follicle(R)",
                        MeasureTypes.Volume,
                        "L;LW;LWH",
                        null,
                        null, null, "Volume;Avg", null, null, new Dictionary<string, Unit> { { "Avg", Unit.mm3 } }));

                // BNR and BNS share MeasureTypes.DepthToBaseLine with UTDMAX and RADMAX below,
                // while BND has its own type.
                generalSection.Add(
                    CreateItem(
                        "BNR",
                        MeasureTypes.DepthToBaseLine,
                        null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                        "BNS",
                        MeasureTypes.DepthToBaseLine,
                        null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                        "BND",
                        MeasureTypes.Bnd,
                        null, null, null, null, null));
                // DWT uses MeasureTypes.ThreeDistanceMean and RUV uses ResidualUrine. Neither sets
                // anything besides name and type.
                generalSection.Add(
                    CreateItem(
                        "DWT",
                        MeasureTypes.ThreeDistanceMean,
                        null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                        "RUV",
                        MeasureTypes.ResidualUrine,
                        null, null, null, null, null));
                // UTDMAX and RADMAX differ from BNR and BNS by a ninth-argument dictionary mapping
                // "Distance" to Unit.cm, one new dictionary per entry.
                generalSection.Add(
                    CreateItem(
                        "UTDMAX",
                        MeasureTypes.DepthToBaseLine,
                        null, null, null, null, null, null, new Dictionary<string, Unit>{{"Distance",Unit.cm}}));
                generalSection.Add(
                    CreateItem(
                        "RADMAX",
                        MeasureTypes.DepthToBaseLine,
                        null, null, null, null, null, null, new Dictionary<string, Unit> { { "Distance", Unit.cm } }));
                // CreateRectocele and CreateLevatorHiatusStress take no arguments and supply
                // complete entries.
                generalSection.Add(
                    CreateRectocele());
                generalSection.Add(CreateLevatorHiatusStress());

                // 新增BPF中的TJS,PSAD,HIP,CCA IMT,NT,NF与Vas Plaque
                generalSection.Add(
                    CreateItem(
                      "TJS",
                      MeasureTypes.StenosisTwoDistance,
                      null, null, null, null, null));
                // PSAD has its own MeasureTypes value, while TJS just before it reuses
                // StenosisTwoDistance.
                generalSection.Add(
                    CreateItem(
                        "PSAD",
                      MeasureTypes.PSAD,
                      null, null, null, null, null));

                // The left hip entries go through the generic CreateItem with the hip types. The
                // right ones go through dedicated helpers that take numbers instead: -45 for the
                // one-ray entry, and -45 and 45 for the two-angle entry.
                generalSection.Add(
                    CreateItem(
                        "HIP(α) L",
                      MeasureTypes.HipOneRay,
                      null, null, null, null, null));
                generalSection.Add(
                    CreatHipOneRay(
                        "HIP(α) R",
                      -45));
                generalSection.Add(
                    CreateItem(
                        "HIP(αβ) L",
                      MeasureTypes.HipTwoAngle,
                      null, null, null, null, null));
                // CreateHipTwoAngle gets two numbers, -45 then 45, in that order; swapping them
                // changes what the helper receives.
                generalSection.Add(
                    CreateHipTwoAngle(
                        "HIP(αβ) R",
                      -45, 45));
                // ACT L and ACT R are plain seven-argument Distance entries.
                generalSection.Add(
                    CreateItem(
                        "ACT L",
                      MeasureTypes.Distance,
                      null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                        "ACT R",
                      MeasureTypes.Distance,
                      null, null, null, null, null));
                // The four manual IMT entries pass an IMTType as the tenth argument (Ant for the
                // first two, Post for the last two) and a short string as the eleventh, such as
                // "IMT L(Ant)". The side and IMTType in that string match the entry's own name.
                generalSection.Add(
                    CreateItem(
                        "Ant.CCA IMT L",
                      MeasureTypes.IMT,
                      null, null, null, null, null,
                        null, null, IMTType.Ant, "IMT L(Ant)"));
                generalSection.Add(
                    CreateItem(
                        "Ant.CCA IMT R",
                      MeasureTypes.IMT,
                      null, null, null, null, null,
                        null, null, IMTType.Ant, "IMT R(Ant)"));
                generalSection.Add(
                    CreateItem(
                        "Post.CCA IMT L",
                      MeasureTypes.IMT,
                      null, null, null, null, null,
                        null, null, IMTType.Post, "IMT L(Post)"));
                generalSection.Add(
                    CreateItem(
                        "Post.CCA IMT R",
                      MeasureTypes.IMT,
                      null, null, null, null, null,
                        null, null, IMTType.Post, "IMT R(Post)"));
                // The two CCA IMT entries use MeasureTypes.AutoIMTBilateral and set no IMTType or
                // short string, unlike the four manual IMT entries above.
                generalSection.Add(
                    CreateItem(
                        "CCA IMT L",
                      MeasureTypes.AutoIMTBilateral,
                      null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                        "CCA IMT R",
                      MeasureTypes.AutoIMTBilateral,
                      null, null, null, null, null));
                // CreateNt takes no arguments; NF follows as a plain Distance entry.
                generalSection.Add(
                    CreateNt());
                generalSection.Add(CreateItem(
                      "NF",
                    MeasureTypes.Distance,
                    null, null, null, null, null));
                // Vas Plaque uses MeasureTypes.VasPlaques with no other settings.
                generalSection.Add(
                    CreateItem(
                        "Vas Plaque",
                      MeasureTypes.VasPlaques,
                      null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "AP",
                    MeasureTypes.Distance,
                    null, null, null, null, null));

                // 甲状腺左右体积
                  generalSection.Add(
                    CreateItem(
                        "Thyroid Vol.(L)",
                        MeasureTypes.VolumeThreeDistance,
                        null,
                        "Thyroid",
                        null,
                        "Volume",
                        null,
                        GeneralFormulas.ThyroidVolumeCoefficient.ToString(
                            CultureInfo.InvariantCulture),
                        null,
                        null,
                        "TH Vol.(L)"));
                // Both thyroid entries pass GeneralFormulas.ThyroidVolumeCoefficient, converted to
                // a string, as the eighth argument; the other three-distance volume entries leave
                // that slot null. InvariantCulture keeps a period as the decimal separator
                // whatever the machine culture is. For example, 0.5 stays "0.5" and does not
                // become "0,5".
                generalSection.Add(
                    CreateItem(
                        "Thyroid Vol.(R)",
                        MeasureTypes.VolumeThreeDistance,
                        null,
                        "Thyroid",
                        null,
                        "Volume",
                        null,
                        GeneralFormulas.ThyroidVolumeCoefficient.ToString(
                            CultureInfo.InvariantCulture),
                        null,
                        null,
                        "TH Vol.(R)"));

                // The testicle volume entries put "Tes Vol.(L)" and "Tes Vol.(R)" in the eleventh
                // slot. They leave the eighth null, so they get no coefficient string, unlike the
                // thyroid entries.
                generalSection.Add(CreateItem("Testicle  Vol.(L)",
                    MeasureTypes.VolumeThreeDistance, null, "Testicle", null, "Volume", null, null,
                    null, null, "Tes Vol.(L)"));
                generalSection.Add(
                    CreateItem(
                        "Testicle  Vol.(R)",
                        MeasureTypes.VolumeThreeDistance,
                        null,
                        "Testicle",
                        null,
                        "Volume",
                        null,
                        null,
                        null,
                        null,
                        "Tes Vol.(R)"));

                // 增加OB的比率
                generalSection.Add(
                    CreateItem(
                    "HC/AC",
                    MeasureTypes.OBRatioHCAC,
                    null, null, null, null, null));
                // The OB ratio entries each have a dedicated MeasureTypes value. Their names
                // combine earlier entries of this section (HC, FL, BPD, OFD, TCD) with the AC
                // entry from CreateACItem.
                generalSection.Add(
                    CreateItem(
                    "FL/AC",
                    MeasureTypes.OBRatioFLAC,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "FL/BPD",
                    MeasureTypes.OBRatioFLBPD,
                    null, null, null, null, null));
                // CI(BPD/OFD) uses MeasureTypes.OBRatioBPDOFD, and its name spells out the two
                // earlier distances it is named after.
                generalSection.Add(
                    CreateItem(
                    "CI(BPD/OFD)",
                    MeasureTypes.OBRatioBPDOFD,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "FL/HC",
                    MeasureTypes.OBRatioFLHC,
                    null, null, null, null, null));
                generalSection.Add(
                    CreateItem(
                    "TCD/AC",
                    MeasureTypes.OBRatioTCDAC,
                    null, null, null, null, null));

                // Returns the filled section. The caller receives the same object that every Add
                // above wrote into.
                return generalSection;
            }
        }
    }
}
