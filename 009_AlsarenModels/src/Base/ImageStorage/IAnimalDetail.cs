using System;
using Alsaren.Mode.Interfaces;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    /// Castration is stored separately from gender.
    /// </summary>
    public enum CastrateType
    {
        No,
        Yes
    }

    /// <summary>
    /// Oestrum only applies to female animals.
    /// </summary>
    public enum OestrumType
    {
        No,
        Yes
    }

    public interface IAnimalDetail : IPatientDetail
    {
        /// <summary>
        ///     Gets and sets species.
        /// </summary>
        SpeciesType Species { get; set; }

        /// <summary>
        ///     Gets and sets owner.
        /// </summary>
        string Owner { get; set; }

        /// <summary>
        ///     Gets and sets breed.
        /// </summary>
        string Breed { get; set; }

        /// <summary>
        ///     Gets and sets castrate type.
        ///     Some one is different with sex male or female.
        /// </summary>
        CastrateType Castrate { get; set; }

        /// <summary>
        ///     Gets and sets oestrum type.
        ///     Females breed only.
        ///     No: not in oestrum
        ///     Yes: is oestrum
        /// </summary>
        OestrumType Oestrum { get; set; }

        /// <summary>
        /// Each event follows a change of the property with the same name.
        /// </summary>
        event EventHandler SpeciesTypeChanged;
        event EventHandler CastrateTypeChanged;
        event EventHandler OestrumTypeChanged;
    }
}
