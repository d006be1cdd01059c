using System;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Modules.SoftKeyboardModule.View
{
    /// <summary>
    /// Represnets a ViewModel for <see cref="KeyboardLayout"/>.
    /// </summary>
    public class KeyboardLayoutViewModel : ViewModel
    {
        /// <summary>
        /// The KeyboardLayout object this instance wraps.
        /// </summary>
        private readonly KeyboardLayout _keyboardLayout;

        /// <summary>
        /// Gets the keyboard layout object this instance wraps.
        /// </summary>
        internal KeyboardLayout KeyboardLayout
        {
            get { return _keyboardLayout; }
        }

        /// <summary>
        /// Get a value indicating whether this keyboard layout support ime or not.
        /// </summary>
        public bool IsSupportIME {
            get { return _keyboardLayout.IsSupportIME; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyboardLayoutViewModel"/> class.
        /// </summary>
        /// <param name="keyboardLayout">The keyboard layout object the new instance is to wrap. It cannot be null</param>
        /// <exception cref="ArgumentNullException"><paramref name="keyboardLayout"/> is null.</exception>
        internal KeyboardLayoutViewModel(KeyboardLayout keyboardLayout)
        {
            // Rejects null here because Description and IsSupportIME read the layout without
            // checks.
            if (keyboardLayout == null) { throw new ArgumentNullException("keyboardLayout"); }
            _keyboardLayout = keyboardLayout;
            base.Description = _keyboardLayout.Description;
        }

        /// <summary>
        /// Returns the description of this instance.
        /// </summary>
        /// <returns>A String containing the description of this instance.</returns>
        public override string ToString()
        {
            // Returns the text captured at construction; later changes to the layout's description
            // are not picked up.
            return base.Description;
        }
    }
}
