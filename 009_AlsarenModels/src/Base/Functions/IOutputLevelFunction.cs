using System;

namespace Alsaren.Models.Base.Functions
{
    public interface IOutputLevelFunction
    {
        #region Properties

        /// <summary>
        ///     Whether TI value is valid.
        /// </summary>
        bool SupportShow { get; }

        /// <summary>
        /// Describes which TI is shown, and is meant to be used only when SupportShow is true.
        /// </summary>
        string TiDescription { get; }

        /// <summary>
        ///     Is value of general mi.
        /// </summary>
        double Mi { get; }

        /// <summary>
        ///     Is value of general ti.
        /// </summary>
        double Ti { get; }

        /// <summary>
        ///     Is value of Cbi mi.
        /// </summary>
        double CbiMi { get; }

        /// <summary>
        ///     Is value of Cbi ti.
        /// </summary>
        double CbiTi { get; }

        /// <summary>
        ///     Is value of therapy mi.
        /// </summary>
        double TherapyMi { get; }

        /// <summary>
        ///     Is value of therapy ti.
        /// </summary>
        double TherapyTi { get; }

        #endregion

        /// <summary>
        /// Raised when any of the MI or TI values changes, so listeners should re-read all of them.
        /// </summary>
        event EventHandler OutputLevelChanged;
    }
}
