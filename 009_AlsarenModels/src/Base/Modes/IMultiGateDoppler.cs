/*
 * IMode extension for multi-gate Doppler: on/off state, a horizontal display flag with
 * DisplayFormatChanged, an active record index, a combination type and a description.
 */
using System;
using Alsaren.DataManager.Infrastructure;

namespace Alsaren.Models.Base.Modes
{
	public interface IMultiGateDoppler : IMode
	{
		bool MultiGateOn { get; }
		bool IsHorizontalDisplay { get; set; }
		int ActiveModeRecordIndex { get; }
		int DopCombiType { get; }

		string ModeDescription { get; set; }

		event EventHandler DisplayFormatChanged;
	}
}
