/*
 * Gets and sets the render ROI state, which is one of the RenderRoiStates values from None to
 * Rendered.
 */
namespace Alsaren.Models.Base.Modes
{
	public interface IRenderRoiFunction
	{
		RenderRoiStates RenderRoiState { get; set; }
	}
}
