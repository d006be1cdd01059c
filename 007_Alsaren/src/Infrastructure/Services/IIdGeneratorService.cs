/*
 * A single call that returns a new identifier as a string.
 */
namespace Alsaren.Infrastructure.Services
{
    public interface IIdGeneratorService
    {
        string Generate();
    }
}
