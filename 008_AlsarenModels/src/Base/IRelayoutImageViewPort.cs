/*
 * A view port that can describe itself as a formatted string.
 */
namespace Alsaren.Models.Base
{
    public interface IRelayoutImageViewPort
    {
        string ToFormatedString();
    }
}
