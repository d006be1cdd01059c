/*
 * Exposes a pair of read-only BoolViewModel items, A and B, for one selector.
 */
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Infrastructure.ViewModels
{
    public interface IDualToggleSelector
    {
        BoolViewModel ItemA { get;}
        BoolViewModel ItemB { get;}
    }
}
