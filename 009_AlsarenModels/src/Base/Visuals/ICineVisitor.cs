/*
 * Cine visitor with an index and a timestamp, single and finished flags, and a Jump call.
 */
namespace Alsaren.Models.Base.Visuals
{
	public interface ICineVisitor : ICineVisitorBase
	{
		int Index { get; }
		double Timestamp { get; }
		bool Single { get; }
		bool IsFinished { get; }
		void Jump();
	}
}
