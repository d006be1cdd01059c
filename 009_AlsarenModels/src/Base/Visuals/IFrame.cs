/*
 * One cine frame with its FrameType, index and timestamp, plus Update and a Clone call that
 * returns an IFrame.
 */
namespace Alsaren.Models.Base.Visuals
{
	public interface IFrame
	{
		FrameType FrameType { get; }

		int Index { get; }
		double Timestamp { get; }
		void Update();

		IFrame Clone();
	}
}
