/*
 * Lets print jobs register running DICOM print executors and reach the shared print task manager.
 */
namespace Alsaren.Modules.Dicom
{
    interface IDicomPrintingManager
    {
        void AddPrintExecutor(DicomScuExecutor executor);
        void RemovePrintExecutor(DicomScuExecutor executor);

        DicomTaskManager PrintTaskManager { get; }
    }
}
