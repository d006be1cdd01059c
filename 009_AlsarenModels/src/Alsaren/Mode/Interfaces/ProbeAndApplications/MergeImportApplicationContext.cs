/*
 * Immutable record of one application during a merge import: its old, new and original ids and its
 * category name.
 */
namespace Alsaren.Mode.Interfaces.ProbeAndApplications
{
    public class MergeImportApplicationContext
    {
        public string OldId { get; }
        public string NewId { get; }
        public string CategoryName { get; }
        public string OriginalId { get; }
        public bool IsChanged { get; }

        public MergeImportApplicationContext(string oldId, string newId, string category, string originalId)
        {
            OldId = oldId;
            NewId = newId;
            CategoryName = category;
            OriginalId = originalId;
            // The string comparison is ordinal, and two null ids count as unchanged, so IsChanged
            // is false.
            IsChanged = oldId != newId;
        }
    }
}
