/*
 * Centimetre-based view port that replaces its physical coordinate on a mode change only when the
 * probe family differs from the last one seen. While a lock from
 * LockPhysicalCoordinateOnModeChange is held, mode changes are ignored, and disposing the lock
 * does not replay them because the breaker has no action.
 */
using System;
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.ViewPorts
{
	public class TissueViewPort : ViewPort<TissueArea, ITissuePhysicalCoordinate>
	{
		private IProbe _probe;

		private readonly ProcessingBreaker _updatePhysicalCoordinateOnModeChange;

		public TissueViewPort(TissueArea visualArea) : base(visualArea, Unit.cm, Unit.cm)
		{
			// Starts on the empty coordinate, set through the field so no change event is raised.
			_availablePhysicals.Add(EmptyPhysicalCoordinate.PhysicalCoordinate);
			_physical = EmptyPhysicalCoordinate.PhysicalCoordinate;
			_updatePhysicalCoordinateOnModeChange = new ProcessingBreaker();
			visualArea.ModeChanged += OnModeChanged;
		}

		private void OnModeChanged(object sender, EventArgs e)
		{
			if (_updatePhysicalCoordinateOnModeChange.Paused)
			{
				return;
			}
			ITissuePhysicalCoordinate tissuePhysicalCoordinate;
			if (VisualArea.Mode == null)
			{
				tissuePhysicalCoordinate = EmptyPhysicalCoordinate.PhysicalCoordinate;
				_probe = null;
			}
			else
			{
				// Same family keeps the current coordinate even though the mode changed.
				if (SamePhysicalType(_probe, VisualArea.Mode.Probe))
				{
					return;
				}
				_probe = VisualArea.Mode.Probe;
				tissuePhysicalCoordinate = (_probe.GeneratePhysicalCoordinate(VisualArea.Mode) as ITissuePhysicalCoordinate);
				if (tissuePhysicalCoordinate == null)
				{
					throw new NullReferenceException("Generate physical coordinate for TissueViewPort failed!");
				}
			}
			// Drops all earlier coordinates, the empty one included, before the new one becomes
			// current.
			_availablePhysicals.Clear();
			tissuePhysicalCoordinate.Reset();
			RegisterPhysicalCoordinate(tissuePhysicalCoordinate, true);
		}

		private bool SamePhysicalType(IProbe probe, IProbe newProbe)
		{
			if (probe == null && newProbe == null)
			{
				return true;
			}
			if ((probe == null) != (newProbe == null))
			{
				return false;
			}
			return (probe == null && newProbe == null) || probe.TypeInfo.FamilyName == newProbe.TypeInfo.FamilyName;
		}

		public IDisposable LockPhysicalCoordinateOnModeChange()
		{
			return _updatePhysicalCoordinateOnModeChange.PauseProcessing();
		}
	}
}
