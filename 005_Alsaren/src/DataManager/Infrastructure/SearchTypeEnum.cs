using Alsaren.DataManager.Data;

namespace Alsaren.DataManager.Infrastructure
{
    public enum SearchTypeEnum
    {
        /// <summary>
        /// no search 
        /// </summary>
        None = 0,

        //search previous frames
        Previous = 1,

        /// <summary>
        /// Direction used when a frame is looked up by time and no exact match exists.
        /// </summary>
        Next = 2
    }
}
