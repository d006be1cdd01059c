/*
 * Panorama view function that can also restart the panorama acquisition.
 */
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Functions
{
    public interface ILivePViewFunction : IPanoramaViewFunction
    {
        void RestartPanoramaAcquisition();
    }
}
