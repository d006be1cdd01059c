
namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// The visual state collection.
    /// </summary>
    public sealed class VisualStates
    {
        /// <summary>
        /// Gets the <see cref="Alsaren.Models.Base.Mvvm.BaseState"/> of idle visual state.
        /// </summary>
        public static BaseState Idle = new BaseState("Idle", 0);

        /// <summary>
        /// Gets the <see cref="Alsaren.Models.Base.Mvvm.BaseState"/> of lively visual state.
        /// </summary>
        public static BaseState Live = new BaseState("Live", 1);
        /// <summary>
        /// Gets the <see cref="Alsaren.Models.Base.Mvvm.BaseState"/> of tissue updating visual state.
        /// </summary>
        public static BaseState TissueUpdating = new BaseState("TissueUpdating", 2);

        /// <summary>
        /// Gets the <see cref="Alsaren.Models.Base.Mvvm.BaseState"/> of tissue freeze visual state.
        /// </summary>
        public static BaseState TissueFreeze = new BaseState("TissueFreeze", 3);

        /// <summary>
        /// Gets the <see cref="Alsaren.Models.Base.Mvvm.BaseState"/> of freezed single visual state.
        /// </summary>
        public static BaseState FreezedSingle = new BaseState("FreezedSingle", 4);

        /// <summary>
        /// Gets the <see cref="Alsaren.Models.Base.Mvvm.BaseState"/> of freezed cine visual state.
        /// </summary>
        public static BaseState FreezedCine = new BaseState("FreezedCine", 5);
    }
}
