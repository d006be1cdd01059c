/*
 * Holds the current replay image and raises ImageChanged when it is replaced.
 */
using System;

namespace Alsaren.Models.Base
{
    public interface IReplayImageContainer
    {
        IReplayImage Image { get; }

        event EventHandler ImageChanged;
    }
}
