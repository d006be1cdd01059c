/*
 * Maps each MeasureSectionType to the element name used when a section is saved as XML. The names
 * match the ones the loaders check, such as Group, Calculator, OutPut, Processor and Formular. Any
 * value without a case, including an undefined number, gives "None", the same as
 * MeasureSectionType.None.
 */
namespace Alsaren.Models.Base.Measure
{
    public static class MeasureSectionTypeEx
    {
        /// <summary>
        /// 路径节点类型转字符串
        /// </summary>
        public static string ConverterToString(this MeasureSectionType type)
        {
            switch (type)
            {
                case MeasureSectionType.None:
                    return "None";

                case MeasureSectionType.Root:
                    return "Root";

                case MeasureSectionType.Application:
                    return "Application";

                case MeasureSectionType.MeasureMode:
                    return "MeasureMode";

                case MeasureSectionType.Group:
                    return "Group";

                case MeasureSectionType.Folder:
                    return "Folder";

                case MeasureSectionType.Item:
                    return "Item";

                case MeasureSectionType.Calculator:
                    return "Calculator";

                case MeasureSectionType.OutPut:
                    return "OutPut";

                case MeasureSectionType.Formular:
                    return "Formular";

                case MeasureSectionType.Processor:
                    return "Processor";

                case MeasureSectionType.TypeParams:
                    return "TypeParams";

                // An unmapped value is written as a None element instead of throwing.
                default:
                    return "None";
            }
        }
    }
}
