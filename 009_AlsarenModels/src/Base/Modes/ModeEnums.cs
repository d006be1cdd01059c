namespace Alsaren.Models.Base.Modes
{
	/// <summary>
	/// Stages of the VOCAL workflow.
	/// </summary>
	public enum VocalStatus
	{
		None,
		Define,
		Edit,
		Done,
		ReDo,
		ReEdit,
		// the requests the 4D pages hand the VOCAL function: enter VOCAL, leave it
		Vocaling,
		Normal
	}

	public enum VocalOperationType
	{
		Spline,
		Trace
	}

	public enum OmniViewMouseOperationEnum
	{
		MouseDown,
		MouseUp,
		CursorMove
	}

	public enum NicheViewMouseOperationEnum
	{
		CursorMove
	}

	/// <summary>
	/// Interaction states of the render ROI; None means no interaction.
	/// </summary>
	public enum RenderRoiStates
	{
		None,
		Move,
		Resize,
		Curve,
		Fixed,
		Rendering,
		Rendered
	}
	public enum UrmStatus
	{
		None,
		CaptureData,
		AnalysisResult
	}

	/// <summary>
	/// Undefined is the zero value, so it is what a default ModeTypeEnum holds.
	/// </summary>
	public enum ModeTypeEnum
	{
		Undefined,
		Tissue,
		Flow,
		Doppler,
		TissueTM,
		// the modes the touch panel names: its auto frequency switch of the elasto (EI) and continuous-wave
		// Doppler panels
		EI = TissueTM + 1, CWD = TissueTM + 2,
	}
	public enum SWEIKindEnum
	{
		Cs,
		E,
		G
	}
}
