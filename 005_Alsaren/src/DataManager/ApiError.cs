/*
 * Enumerates data manager API error codes, numbered from zero upward.
 */
namespace Alsaren.DataManager
{
    public enum ApiError : int
    {
        None,

        TransactionWrongThread,

        DeleteAcqRep,

        InvalidClient,

        NotSupported,

    }
}
