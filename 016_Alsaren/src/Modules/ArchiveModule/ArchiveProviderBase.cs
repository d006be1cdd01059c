namespace Alsaren.Modules.ArchiveModule
{
    /// <summary>
    /// A source of patients for the archive window (local archive, worklist, work orders): the
    /// host finds its panel by Name and orders the panels by Id.
    /// </summary>
    public abstract class ArchiveProviderBase
    {
        public string Name { get; protected set; }

        public int Id { get; protected set; }
    }
}
