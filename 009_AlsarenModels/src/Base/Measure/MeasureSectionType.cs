namespace Alsaren.Models.Base.Measure
{
    /// <summary>
    ///     The type of section.
    /// </summary>
    public enum MeasureSectionType
    {
        /// <summary>
        ///     None is the default value.
        /// </summary>
        None,

        /// <summary>
        ///     Root section of MeasureSectionTree.
        /// </summary>
        Root,

        /// <summary>
        ///     Application section of MeasureSectionTree.
        /// </summary>
        Application,

        /// <summary>
        ///     Section for measure mode.
        /// </summary>
        MeasureMode,

        /// <summary>
        ///     Group section of MeasureSectionTree.
        /// </summary>
        Group,

        /// <summary>
        ///     Folder of group section.
        /// </summary>
        Folder,

        /// <summary>
        ///     Item of folder.
        /// </summary>
        Item,

        /// <summary>
        ///     Calculator of item.
        /// </summary>
        Calculator,

        /// <summary>
        ///     Output of calculator.
        /// </summary>
        OutPut,

        /// <summary>
        ///     Formular section of MeasureSectionTree.
        /// </summary>
        Formular,

        /// <summary>
        /// Processor section of MeasureSectionTree.
        /// </summary>
        Processor,

        /// <summary>
        /// Type parameter section of MeasureSectionTree.
        /// </summary>
        TypeParams
    }
}
