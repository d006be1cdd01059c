/*
 * Adorner that carries a settable flag for whether it was replayed.
 */
namespace Alsaren.Models.Base.Visuals
{
    public interface IAdornerEntry : IAdorner
    {
        bool IsReplayed { get; set; }
    }
}
