/*
 * Exposes the factory default path as a read-only string.
 */
namespace Alsaren.Mode.Interfaces.ProbeAndApplications
{
    public interface IPathManager
    {
        string FactoryDefaultPath { get; }
    }
}
