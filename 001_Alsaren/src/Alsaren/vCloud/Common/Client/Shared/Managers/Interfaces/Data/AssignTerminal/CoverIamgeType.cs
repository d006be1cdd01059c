/*
 * Picks which size of a cover image to use: original or small.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal
{   
    public enum CoverIamgeType
    { 
        Original,
        Small
    }
}
