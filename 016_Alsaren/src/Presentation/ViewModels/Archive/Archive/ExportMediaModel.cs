/*
 * Holds an immutable pairing of an export medium with its usage and optional text, and a set of
 * string constants with export action names plus a settings section name and key.
 */
using System;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Presentation.ViewModels.Archive.Archive
{
    class ExportMediaModel
    {
        public ExportMedia Type { get; private set; }
        public ExportMediaUsage Usage { get; private set; }
        public String Description { get; private set; }
        /// <summary>
        /// The properties are set only here, so an instance never changes after construction;
        /// Description defaults to an empty string when omitted.
        /// </summary>
        public ExportMediaModel(ExportMedia type, ExportMediaUsage usage, String description = "")
        {
            this.Type = type;
            this.Usage = usage;
            this.Description = description;
        }
    }

    /// <summary>
    /// Every constant except MediaSection has its own name as its value; MediaSection holds
    /// "MediasSetting".
    /// </summary>
    class ExportMeidasConfiguration
    {
        public  const String BackupToUsb = "BackupToUsb";
        public  const String BackupToFileServer = "BackupToFileServer";
        public  const String BackupToDvd = "BackupToDvd";
        public  const String UploadToDicomServer = "UploadToDicomServer";
        public  const String UploadToRdServer = "UploadToRdServer";

        public  const String OnlySaveImagesToUsb = "OnlySaveImagesToUsb";
        public  const String OnlySaveImagesToFileServer = "OnlySaveImagesToFileServer";
        public  const String OnlySaveImagesToDvd = "OnlySaveImagesToDvd";
        public  const String OnlySaveImagesToFtpServer = "OnlySaveImagesToFtpServer"; 

        public const String MediaSection = "MediasSetting";
        public const String Medias = "Medias";
    }
}
