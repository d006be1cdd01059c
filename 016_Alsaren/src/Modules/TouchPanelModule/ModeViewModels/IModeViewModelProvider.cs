using Alsaren.Models.Base.Modes;

namespace Alsaren.Modules.TouchPanelModule.ModeViewModels
{
    /// <summary>
    /// Gives the touch panel's view model of the modes it matches; registered with the touch panel's modes container.
    /// </summary>
    public interface IModeViewModelProvider
    {
        ModeViewModelBase GetModeViewModel(ModesContainer parent);

        bool Match(IMode mode);
    }

    /// <summary>
    /// A provider for a replayed image of its own kind (an image, a clip, a DICOM file, a volume): the modes container asks
    /// it when the active visual is such a replay, instead of the mode providers.
    /// </summary>
    public interface ISpecialModeViewModelProvider : IModeViewModelProvider
    {
    }

    /// <summary>
    /// A provider of an extra panel (zoom, trace, panorama, tutorials): it is not matched to the working modes.
    /// </summary>
    public interface IAdditionalPanel
    {
    }
}
