/*
 * Supplies the mouse cursor for markup from a debug setting: Cursors.No when the setting reads
 * "1", otherwise Cursors.None, which hides the pointer.
 */
using System;
using System.Windows.Markup;
using System.Windows.Input;
using Alsaren.Infrastructure;

namespace Alsaren.Controls.Extensions
{
    [MarkupExtensionReturnType (typeof(Cursor))]
    public class CursorProviderExtension : MarkupExtension
    {
        #region Fields (1)
        /// <summary>
        /// Shared across all threads and filled on the first ProvideValue, so the setting is read
        /// once and later changes are not seen by this process.
        /// </summary>
        private static Cursor _cursor;
        
        #endregion

        #region Constructors (1)

        public CursorProviderExtension()
        {

        }


        #endregion

        #region Methods (1)

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_cursor == null)
            {
                _cursor = ResourceManager.AppSettings ("FactoryDebug", "debugShowCursor", "0") == "1"
                     ? Cursors.No
                     : Cursors.None;
            }

            return _cursor;
        }

        #endregion
    }
}
