using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    public interface IMultiGateDopplerFunction : IFunction, INamedObject<string>
    {
        /// <summary>
        /// Gets the sample line that active in review mode.
        /// </summary>
        SampleLineIndicatorEnum ActiveSampleLineIndicator { get; }

        bool MultiGateOn { get; }

        bool ShowCombiType { get; set; }

        /// <summary>
        /// The line count gives how many gates the pre-state prepares for the given run state.
        /// </summary>
        void PreMultiDoppler(DopplerRunState runState, int lineCount);

        /// <summary>
        /// Passing false unregisters the pre multi-Doppler handling.
        /// </summary>
        void RegisterPreMultiDoppler(bool active);
    }
}
