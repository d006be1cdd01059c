using System;
using System.ComponentModel;

namespace Alsaren.Mode.Interfaces
{
    /// <summary>
    /// Supplies an image location; the getter only.
    /// </summary>
    public interface IUriContainer
    {
        Uri ImageSource { get; }
    }

    /// <summary>
    /// Description texts equal member names; the numbers are explicit, so reordering members keeps
    /// stored values.
    /// </summary>
    public enum SpeciesType
    {
        [Description("NotSelected")]
        NotSelected = 0,
        [Description("Bovine")]
        Bovine = 1,
        [Description("Canine")]
        Canine = 2,
        [Description("Equine")]
        Equine = 3,
        [Description("Feline")]
        Feline = 4,
        [Description("Ovine")]
        Ovine = 5,
        [Description("Swine")]
        Swine = 6,
        [Description("Poultry")]
        Poultry = 7,
        [Description("Fish")]
        Fish = 8,
        // Written for the build: the OB tables (013) name the species no animal is chosen for so.
        [Description("NotSelected")]
        Human = NotSelected,
    }
}
