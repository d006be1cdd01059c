/*
 * Full screen state as a settable flag and a read-only enabled flag, each with its own change
 * event.
 */
using System;

namespace Alsaren.Models.Base
{
    public interface IFullScreenFunction
    {
         bool FullScreen { get; set; }

         bool IsEnabled { get; }

        #region Events

         event EventHandler IsEnabledChanged;

         event EventHandler FullScreenChanged;

        #endregion
    }
}
