/*
 * Adorner with a settable flag for whether it is associated.
 */
namespace Alsaren.Models.Base.Visuals
{
	public interface IAssociateAdorner : IAdorner
	{
		bool IsAssociated { get; set; }
	}
}
