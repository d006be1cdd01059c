/*
 * Viewport for a tissue area that starts with the empty coordinate and replaces its physical
 * coordinate on a mode change only when the probe moves to a different family. Probes with the
 * same FamilyName keep the current coordinate. LockPhysicalCoordinateOnModeChange suspends all of
 * this until the returned object is disposed.
 */
using System;
using System.Windows;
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
            _availablePhysicals.Add(EmptyPhysicalCoordinate.PhysicalCoordinate);
            _physical = EmptyPhysicalCoordinate.PhysicalCoordinate;
            _updatePhysicalCoordinateOnModeChange = new ProcessingBreaker();
            visualArea.ModeChanged += OnModeChanged;
        }

        private void OnModeChanged(object sender, EventArgs e)
        {
            // While locked, mode changes are ignored entirely, including the update of _probe. The
            // first change after unlocking is therefore compared with the probe seen before the
            // lock.
            if (_updatePhysicalCoordinateOnModeChange.Paused)
                return;
            
            ITissuePhysicalCoordinate newPhysical;
            if (VisualArea.Mode == null)
            {
                newPhysical = EmptyPhysicalCoordinate.PhysicalCoordinate;
                _probe = null;
            }
            else
            {
                if (SamePhysicalType(_probe, VisualArea.Mode.Probe))
                {
                    return;
                }
                _probe = VisualArea.Mode.Probe;
                newPhysical = _probe.GeneratePhysicalCoordinate(VisualArea.Mode) as ITissuePhysicalCoordinate;
                if (newPhysical == null)
                {
                    throw new NullReferenceException("Generate physical coordinate for TissueViewPort failed!");
                }
            }
            // The previous choices, including the empty coordinate, are cleared before the new one
            // is registered.
            _availablePhysicals.Clear();
            newPhysical.Reset();
            RegisterPhysicalCoordinate(newPhysical, true);
        }

        /// <summary>
        /// Two null probes count as the same and one null probe as different; otherwise the family
        /// names decide.
        /// </summary>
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
            return probe.TypeInfo.FamilyName == newProbe.TypeInfo.FamilyName;
        }

        public IDisposable LockPhysicalCoordinateOnModeChange()
        {
            return _updatePhysicalCoordinateOnModeChange.PauseProcessing();
        }
    }
}
