namespace Alsaren.Modules.ArchiveModule.Exporters
{
    /// <summary>
    /// Written from its callers: where a data export puts the patients' data on a medium (the
    /// images and the database backup), which an import reads back.
    /// </summary>
    public static class PatientDataExporter
    {
        public const string ExportFolder = FolderExporter.ExportFolderName;
    }
}
