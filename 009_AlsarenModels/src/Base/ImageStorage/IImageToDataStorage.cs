/*
 * Stores one visual's image at a time stamp and returns record data through out.
 */
using Alsaren.DataManager.Data;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.ImageStorage
{
    public interface IImageToDataStorage
    {
        void StoreSingleImageToData(IVisual visual, TimeStamp timeStamp, out IStoreRecordData recordData);
    }
}
