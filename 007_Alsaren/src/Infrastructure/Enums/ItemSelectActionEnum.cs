namespace Alsaren.Infrastructure.Enums
{
    public enum ItemSelectActionEnum
    {
        /// <summary>
        /// These values describe bulk selection actions.
        /// </summary>
        None,
        SelectAll,
        UnSelectAll,
        // The names the archive lists use: Clear resets before each select or unselect.
        Clear = None, Select = SelectAll, Unselect = UnSelectAll,
        // and the name the import panel (015) uses for unselecting all
        SelectNone = UnSelectAll,
        // and the work-order list's select-all
        All = SelectAll,
        // and the DICOM worklist's reset
        IsInit = None
    }
}
