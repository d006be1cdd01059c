/*
 * Internal callback through which an implementer is notified of a visual transaction.
 */
namespace Alsaren.Models.Base.Visuals
{
    internal interface IVisualTransactionReceiver
    {
        void OnVisualTransaction();
    }
}
