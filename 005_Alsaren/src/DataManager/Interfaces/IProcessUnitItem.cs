/*
 * Named item holding a chain of sub units whose entries may be null.
 */
using System.Collections.Generic;
namespace Alsaren.DataManager.Interfaces;

public interface IProcessUnitItem
{
    string? Name { get; }

    IEnumerable<IProcessUnitCore?> SubChain { get; }
}
