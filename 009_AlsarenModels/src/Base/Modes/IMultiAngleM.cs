using Alsaren.Models.Base.Functions;

namespace Alsaren.Models.Base.Modes
{
	/// <summary>
	/// Multi-angle M mode, exposing its MAM function.
	/// </summary>
	public interface IMultiAngleM : IMode
	{
		IMamFunction Function { get; }

		/// <summary>
		/// Loads persisted values for the case where the MAM has no content.
		/// </summary>
		void LoadFromPersistForEmptyMam();
	}
}
