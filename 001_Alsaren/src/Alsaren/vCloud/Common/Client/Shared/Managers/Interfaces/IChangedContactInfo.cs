/*
 * Identifies a changed contact by its contact id.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface IChangedContactInfo
    {
        string ContactId
        {
            get;
        }
    }
}
