namespace Alsaren.IUS.Common.Transfer
{
    //!  Transfered message type.
    public enum TransferType
    {
        /// <summary>
        /// Empty
        /// </summary>
		Empty = 0,
        
        /// <summary>
        /// Integer
        /// </summary>
        Integer,

        /// <summary>
        /// Long
        /// </summary>
        Long,

        /// <summary>
        /// Float
        /// </summary>
        Float,

        /// <summary>
        /// Double
        /// </summary>
        Double,

        /// <summary>
        /// Bool
        /// </summary>
        Bool,

        /// <summary>
        /// String
        /// </summary>
        String,

        /// <summary>
        /// DataTime
        /// </summary>
        DateTime,

        /// <summary>
        /// Binary data
        /// </summary>
        Binary,

        /// <summary>
        /// List
        /// </summary>
        List,

        /// <summary>
        /// Dictionary
        /// </summary>
        Dictionary,
    }
}
