/*
 * Cloneable element that also exposes an explicit Free call.
 */
using System;
namespace Alsaren.DataManager.Utilities;

public interface ILargeElement : ICloneable
{
    void Free();
}
