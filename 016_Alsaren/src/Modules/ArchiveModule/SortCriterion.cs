namespace Alsaren.Modules.ArchiveModule
{
    /// <summary>
    /// The patient property (by name) the archive's patient list is ordered by, and its direction.
    /// </summary>
    public class SortCriterion
    {
        public SortCriterion(string sortField, bool isAscending)
        {
            SortField = sortField;
            IsAscending = isAscending;
        }

        public string SortField { get; private set; }

        public bool IsAscending { get; private set; }
    }
}
