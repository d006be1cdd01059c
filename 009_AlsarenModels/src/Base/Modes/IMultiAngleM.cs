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
		/// The touch panel's view of the function: MAM can be turned on, is on, shows several sample lines.
		/// </summary>
		bool CanTurnOnMAM { get; }

		bool MAMOn { get; }

		bool MultiLineSupports { get; }

		/// <summary>
		/// Loads persisted values for the case where the MAM has no content.
		/// </summary>
		void LoadFromPersistForEmptyMam();
	}
}
