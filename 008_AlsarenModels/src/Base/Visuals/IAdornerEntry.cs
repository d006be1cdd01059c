/*
 * Adorner that also carries a settable IsReplayed flag.
 */
namespace Alsaren.Models.Base.Visuals
{
    public interface IAdornerEntry : IAdorner
    {
        bool IsReplayed { get; set; }
    }
}
