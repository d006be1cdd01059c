/*
 * Patient data source on a volume that can report a patient's size.
 */
namespace Alsaren.Models.Base.ImageStorage
{
    public interface IDrivePatientDataSource:IPatientDataSource
    {
        string Volume { get; }

        long GetPatientSize(IPatientProfile profile);
    }
}
