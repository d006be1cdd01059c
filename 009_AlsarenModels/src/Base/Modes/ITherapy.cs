using System;

namespace Alsaren.Models.Base.Modes
{
	/// <summary>
	/// This is used to determin whether a mode is in therapy.
	/// </summary>
	public interface ITherapy
	{
		/// <summary>
		/// True while therapy runs, apart from the pre-therapy stage.
		/// </summary>
		bool IsTherapyRunning { get; }

		bool IsPreTherapyI { get; }

		/// <summary>
		/// Raised when IsPreTherapyI changes.
		/// </summary>
		event EventHandler IsPreTherapyIChanged;
	}
}
