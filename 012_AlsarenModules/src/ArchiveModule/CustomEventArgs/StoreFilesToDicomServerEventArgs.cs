using System;

namespace Alsaren.Modules.ArchiveModule.CustomEventArgs
{
    /// <summary>
    /// Asks for a file to be stored on the DICOM server; the handler sets Result to whether it was.
    /// </summary>
    public class StoreFilesToDicomServerEventArgs : EventArgs
    {
        public StoreFilesToDicomServerEventArgs(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }

        public bool Result { get; set; }
    }
}
