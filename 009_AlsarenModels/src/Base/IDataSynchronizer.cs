/*
 * Declares two parameterless operations, DownloadData and Update, that implementers carry out on
 * demand.
 */
namespace Alsaren.Models.Base
{
    public interface IDataSynchronizer
    {
        void DownloadData();

        void Update();
    }
}
