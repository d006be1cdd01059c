/*
 * A Default-based storage that has no provider name and no printer delegate.
 */
namespace Alsaren.Modules.ArchiveModule.View.Reports
{
    public class EmptyReportStorage : DefaultReportStorage
    {
        internal EmptyReportStorage() : base("Empty")
        {
            PrinterProviderName = string.Empty;
            StoreToPrinter = null;
        }
    }
}
