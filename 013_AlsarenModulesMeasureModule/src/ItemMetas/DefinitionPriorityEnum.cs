// Written for the build: declared nowhere in the sources; the values are the ones the callers name.
namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    /// <summary>
    /// Where a measurement definition comes from, lowest first: the code's own defaults (Root),
    /// the global unit setting, the category and application files, the factory files, the user's.
    /// </summary>
    public enum DefinitionPriorityEnum
    {
        Notset,
        Root,
        Global,
        GlobalCategory,
        GlobalApp,
        FactoryDefault,
        UserDefined,
    }

    public static class DefinitionPriorityEnumExtension
    {
        /// <summary>
        /// True when priority outranks other.
        /// </summary>
        public static bool IsHigherPriority(this DefinitionPriorityEnum priority, DefinitionPriorityEnum other)
        {
            return priority > other;
        }
    }
}
