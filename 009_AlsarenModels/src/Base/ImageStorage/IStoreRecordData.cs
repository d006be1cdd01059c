using Alsaren.DataManager.Data;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    /// Record data stored from one frame or clip.
    /// </summary>
    public interface IStoreRecordData
    {
        /// <summary>
        /// With false only the record data is cleared and the frames are kept, with true all frame
        /// data is freed as well.
        /// </summary>
        void ClearData(bool freeFrame); // freeFrame=false done as clear RecordData, no frame data; else free all

        /// <summary>
        /// Times of the tissue frames that are held in the record.
        /// </summary>
        TimeStamp[] GetTissueFrameTimes();
    }
}
