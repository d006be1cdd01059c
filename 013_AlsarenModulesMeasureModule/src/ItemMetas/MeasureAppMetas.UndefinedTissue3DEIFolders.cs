/*
 * Builds the default "General" folder sections for three modes: unknown type, 3D tissue volume,
 * and EI. Each method creates a Folder-type MeasureMetaSection, adds child items through the
 * CreateItem, CreateAreaPerimeter and CreateMultiMethodItem helpers, and then sets two attributes.
 * One attribute is a ';'-separated list of working item names, and the other names a default item.
 * The unknown-type and EI folders build the working list from every child in the order the
 * children were added. The 3D folder instead writes a fixed subset by hand.
 */
using System;
using System.Linq;
using System.Text;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;
using Alsaren.Models.Base.Measure;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    internal partial class MeasureAppMetas
    {
        private partial class ItemsConfiguration
        {
            #region 默认文件夹的配置

            /// <summary>
            /// 未知类型的默认文件夹
            /// </summary>
            private MeasureMetaSection CreateUnDefinedDefualtFolder()
            {
                // The unknown-type folder holds a single Distance child, so its working list and
                // its default item both name that one child.
                MeasureMetaSection section = new MeasureMetaSection(
                                                "General",
                                                MeasureSectionType.Folder);
                section.Add(CreateItem("Distance", MeasureTypes.Distance));

                // Each name gets a ';' after it and the trailing one is trimmed, as the reader
                // splits on ';'; with only Distance added it is "Distance".
                StringBuilder workingItems = new StringBuilder();
                foreach (MeasureMetaSection item in section)
                {
                    workingItems.Append(item.Name);
                    workingItems.Append(';');
                }
                section.Attributes[MeasureParam.WorkingItemsKey]
                    = workingItems.ToString().TrimEnd(new char[] { ';' });
                // The default item is given as a literal rather than read from the section, so it
                // must match a child name if Distance is ever renamed.
                section.Attributes[MeasureParam.DefaultItemKey] = "Distance";

                return section;
            }

            /// <summary>
            /// 3D体积模式的默认文件夹
            /// </summary>
            private MeasureMetaSection CreateTissue3DDefualtFolder()
            {
                // The 3D folder adds four children but exposes only two of them as working items.
                MeasureMetaSection section = new MeasureMetaSection(
                                                "General",
                                                MeasureSectionType.Folder);
                section.Add(CreateItem("Distance", MeasureTypes.Distance));
                section.Add(CreateAreaPerimeter("Perimeter",
                    MeasureTypes.AreaPerimeter,
                    null, null, null, null, "Perimeter", null, null, false));
                section.Add(CreateAreaPerimeter("Area",
                    MeasureTypes.AreaPerimeter,
                    null, null, null, null, "Area", null, null, false));
                // The third argument is a ';'-separated list of six volume methods, and the later
                // argument "AreaStraightLine" is one of the names in that list.
                section.Add(CreateMultiMethodItem("Volume",
                    MeasureTypes.Volume,
                    "L;Ellipse;LW;LWH;AreaStraightLine;AreaPerimeterTrace",
                    null, null, null, null, null, "AreaStraightLine", null));
                // The working list is hard-coded rather than built from the children, so Perimeter
                // and Area are added to the section but left out of it. A child added here later
                // will not appear in the list until this string is edited.
                section.Attributes[MeasureParam.WorkingItemsKey] = "Distance;Volume";
                section.Attributes[MeasureParam.DefaultItemKey] = "Volume";

                return section;
            }

            /// <summary>
            /// EI模式的默认文件夹
            /// </summary>
            private MeasureMetaSection CreateEIDefualtFolder()
            {
                // The EI folder adds nine children, and every one of them is put into the working
                // list.
                MeasureMetaSection section = new MeasureMetaSection(
                                                "General",
                                                MeasureSectionType.Folder);
                section.Add(CreateItem("StrainRatio", MeasureTypes.StrainRatio));
                section.Add(CreateItem("Distance", MeasureTypes.Distance, null, null, null, null, null, null, null, null, "D"));
                section.Add(CreateItem("Depth", MeasureTypes.Depth));
                section.Add(CreateMultiMethodItem("Curve Length", MeasureTypes.CurveLength, "Spline;Trace;Polygon", null, null, null, null, "Curve"));
                section.Add(CreateAreaPerimeter("Perimeter",
                    MeasureTypes.AreaPerimeter,
                    null, null, null, null, "Perimeter", null, null, false));
                section.Add(CreateAreaPerimeter("Area",
                    MeasureTypes.AreaPerimeter,
                    null, null, null, null, "Area", null, null, false));
                // This call uses the same six-method list as the 3D folder, but passes none of the
                // trailing arguments that the 3D version sets.
                section.Add(CreateMultiMethodItem("Volume",
                    MeasureTypes.Volume,
                    "L;Ellipse;LW;LWH;AreaStraightLine;AreaPerimeterTrace"));
                section.Add(CreateItem("Angle", MeasureTypes.Angle));
                section.Add(CreateMultiMethodItem("A/B Ratio", MeasureTypes.AbRatio, "Area;Diam"));

                // Nine children give nine names joined by ';'. Names containing spaces or '/',
                // such as "Curve Length" and "A/B Ratio", stay intact because only ';' separates
                // entries.
                StringBuilder workingItems = new StringBuilder();
                foreach (MeasureMetaSection item in section)
                {
                    workingItems.Append(item.Name);
                    workingItems.Append(';');
                }
                section.Attributes[MeasureParam.WorkingItemsKey]
                    = workingItems.ToString().TrimEnd(new char[] { ';' });
                // StrainRatio is both the first child added and the default item.
                section.Attributes[MeasureParam.DefaultItemKey] = "StrainRatio";

                return section;
            }
            #endregion
        }
    }
}
