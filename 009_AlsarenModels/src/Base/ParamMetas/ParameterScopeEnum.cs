namespace Alsaren.Models.Base.ParamMetas
{
	/// <summary>
	/// None is the zero value, so an unset scope reads as None.
	/// </summary>
	public enum ParameterScopeEnum
	{
		None,
		/// <summary>
		/// Acquisition parameters, including common Acq parameters, mode Acq parameters and rendering parameters which are groupped into Acq category.
		/// </summary>
		Acq,
		/// <summary>
		/// Parameters which are groupped into Record category.
		/// </summary>
		Record,
		/// <summary>
		/// The process parameters such as HP. This parameter will be processed by ProcessManager in EP.
		/// </summary>
		ProcessManager,
		/// <summary>
		/// Parameters which will be processed by DM module.
		/// </summary>
		DM,
		/// <summary>
		/// Scope with no description of its own among these values.
		/// </summary>
		Local
	}
}
