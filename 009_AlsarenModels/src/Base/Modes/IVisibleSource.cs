/*
 * A visibility source that registers an IModeVisibleTransition handler and can force or request
 * its own visibility.
 */
namespace Alsaren.Models.Base.Modes
{
	public interface IVisibleSource
	{
		void Subscribe(IModeVisibleTransition handler);

		void ForceVisible(bool visible);

		void RequestToInvisible();
	}
}
