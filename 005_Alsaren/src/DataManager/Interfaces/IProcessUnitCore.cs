/*
 * Minimal process unit contract: a name that may be null.
 */
namespace Alsaren.DataManager.Interfaces;

public interface IProcessUnitCore
{
    string? GetName();
}
