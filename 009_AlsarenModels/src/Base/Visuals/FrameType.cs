/*
 * Names the kinds of cine frame: start, end, customized start and end, current, max and record.
 */
namespace Alsaren.Models.Base.Visuals
{
	public enum FrameType
	{
		StartFrame,
		EndFrame,
		CustomizedStartFrame,
		CustomizedEndFrame,
		CurrentFrame,
		MaxFrame,
		RecordFrame
	}
}
