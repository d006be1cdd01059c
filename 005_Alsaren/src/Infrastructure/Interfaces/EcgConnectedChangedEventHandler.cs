/*
 * Event data holding two settable flags, IsResetDevice and IsPcgMode.
 */
using System;

namespace Alsaren.Infrastructure.Interfaces 
{
    public class EcgConnectedChangedEventHandler : EventArgs 
    {

    public Boolean IsResetDevice{get;set;}

    public bool IsPcgMode { get; set; }
    }
}
