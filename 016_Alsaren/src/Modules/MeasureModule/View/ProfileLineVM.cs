/*
 * Presents one line of a flow velocity profile by exposing its velocities and a title that tracks
 * the host feature's position in the results. The constructor subscribes to the feature's index
 * changes and calls the handler once to set the first title. Dispose removes that subscription, so
 * it must be called for the feature to stop updating this object.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile;

namespace Alsaren.Modules.MeasureModule.View
{
    public class ProfileLineVM : NotificationObject, IDisposable
    {
        public FlowVelocityProfile.ProfileLine Line { get; private set; }

        private string _title;

        public string Title
        {
            get { return _title; }
            private set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        public double[] Velocities { get; private set; }

        public ProfileLineVM(FlowVelocityProfile.ProfileLine line)
        {
            Line = line;
            line.HostFeature.IndexInResultsChanged += HostFeatureOnIndexInResultsChanged;
            HostFeatureOnIndexInResultsChanged(line.HostFeature, null);
            Velocities = line.Velocities;
        }

        /// <summary>
        /// The sender is cast directly, so anything other than an IMeasuredFeature throws
        /// InvalidCastException. The title is the index in invariant culture, for example index 3
        /// gives "3".
        /// </summary>
        private void HostFeatureOnIndexInResultsChanged(object sender, EventArgs e)
        {
            var feature = (MeasureModule.Results.IMeasuredFeature)sender;
            Title = feature.IndexInResults.ToString(CultureInfo.InvariantCulture);
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            Line.HostFeature.IndexInResultsChanged -= HostFeatureOnIndexInResultsChanged;
        }

        #endregion
    }
}
