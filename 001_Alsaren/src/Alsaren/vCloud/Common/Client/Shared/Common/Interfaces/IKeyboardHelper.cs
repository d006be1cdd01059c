using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Platform hooks for showing and hiding the on-screen keyboard.
    /// </summary>
    public interface IKeyboardHelper
    {
        /// <summary>
        /// Hide keyboard.
        /// </summary>
        void HideKeyboard();

        /// <summary>
        /// Show keyboard.
        /// </summary>
        void ShowKeyboard();

        /// <summary>
        /// Set input mode of form.
        /// </summary>
        void SetInputMode(SoftInputMode mode);
    }
}
