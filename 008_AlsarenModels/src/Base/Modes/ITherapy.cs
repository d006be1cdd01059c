/*
 * Mode capability exposing only a read-only IsTherapyRunning flag.
 */
using System;

namespace Alsaren.Models.Base.Modes
{
    public interface ITherapy
    {
        Boolean IsTherapyRunning { get; }
    }
}
